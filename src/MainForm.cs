/*
 * Lets the user pick an environment, which fills the extensions path, which in turn fills the
 * serial read from that path. The update button passes serial, environment, path and connector
 * folder to the checker and appends its report.
 */
using System;
using System.Windows.Forms;

namespace GeoAnalyticsLicenseTool
{
    public partial class MainForm : Form
    {
        public MainForm(string enviromentHint)
        {
            InitializeComponent();
            environmentComboBox.DataSource = Enum.GetValues(typeof(EnvironmentChecker.Environments));
            // Each selection change raises SelectedIndexChanged, which fills pathTextBox and,
            // through that box's TextChanged, serialTextBox.
            environmentComboBox.SelectedItem = EnvironmentChecker.findInstalledEnviroment(enviromentHint);
        }

        private EnvironmentChecker.Environments getSelectedEnvironment()
        {
            return (EnvironmentChecker.Environments)environmentComboBox.SelectedItem;
        }

        private void environmentComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            pathTextBox.Text = EnvironmentChecker.getPath(getSelectedEnvironment());
        }

        private void pathTextBox_TextChanged(object sender, EventArgs e)
        {
            serialTextBox.Text = EnvironmentChecker.getOldSerial(pathTextBox.Text);
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            // Appending rather than replacing keeps the reports of earlier clicks visible.
            outputTextBox.AppendText(EnvironmentChecker.updateLicense(serialTextBox.Text, getSelectedEnvironment(), pathTextBox.Text, connectorTextBox.Text));
        }
    }
}
