namespace GeoAnalyticsLicenseTool
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.environmentLabel = new System.Windows.Forms.Label();
            this.environmentComboBox = new System.Windows.Forms.ComboBox();
            this.pathLabel = new System.Windows.Forms.Label();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.connectorLabel = new System.Windows.Forms.Label();
            this.connectorTextBox = new System.Windows.Forms.TextBox();
            this.serialLabel = new System.Windows.Forms.Label();
            this.serialTextBox = new System.Windows.Forms.TextBox();
            this.updateButton = new System.Windows.Forms.Button();
            this.outputTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // environmentLabel
            // 
            this.environmentLabel.AutoSize = true;
            this.environmentLabel.Location = new System.Drawing.Point(12, 15);
            this.environmentLabel.Name = "environmentLabel";
            this.environmentLabel.Size = new System.Drawing.Size(66, 13);
            this.environmentLabel.TabIndex = 0;
            this.environmentLabel.Text = "Environment";
            // 
            // environmentComboBox
            // 
            this.environmentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.environmentComboBox.Location = new System.Drawing.Point(120, 12);
            this.environmentComboBox.Name = "environmentComboBox";
            this.environmentComboBox.Size = new System.Drawing.Size(121, 21);
            this.environmentComboBox.TabIndex = 1;
            this.environmentComboBox.SelectedIndexChanged += new System.EventHandler(this.environmentComboBox_SelectedIndexChanged);
            // 
            // pathLabel
            // 
            this.pathLabel.AutoSize = true;
            this.pathLabel.Location = new System.Drawing.Point(12, 42);
            this.pathLabel.Name = "pathLabel";
            this.pathLabel.Size = new System.Drawing.Size(82, 13);
            this.pathLabel.TabIndex = 2;
            this.pathLabel.Text = "Extensions path";
            // 
            // pathTextBox
            // 
            this.pathTextBox.Location = new System.Drawing.Point(120, 39);
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.Size = new System.Drawing.Size(452, 20);
            this.pathTextBox.TabIndex = 3;
            this.pathTextBox.TextChanged += new System.EventHandler(this.pathTextBox_TextChanged);
            // 
            // connectorLabel
            // 
            this.connectorLabel.AutoSize = true;
            this.connectorLabel.Location = new System.Drawing.Point(12, 68);
            this.connectorLabel.Name = "connectorLabel";
            this.connectorLabel.Size = new System.Drawing.Size(88, 13);
            this.connectorLabel.TabIndex = 4;
            this.connectorLabel.Text = "Connector folder";
            // 
            // connectorTextBox
            // 
            this.connectorTextBox.Location = new System.Drawing.Point(120, 65);
            this.connectorTextBox.Name = "connectorTextBox";
            this.connectorTextBox.Size = new System.Drawing.Size(452, 20);
            this.connectorTextBox.TabIndex = 5;
            // 
            // serialLabel
            // 
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new System.Drawing.Point(12, 94);
            this.serialLabel.Name = "serialLabel";
            this.serialLabel.Size = new System.Drawing.Size(33, 13);
            this.serialLabel.TabIndex = 6;
            this.serialLabel.Text = "Serial";
            // 
            // serialTextBox
            // 
            this.serialTextBox.Location = new System.Drawing.Point(120, 91);
            this.serialTextBox.Name = "serialTextBox";
            this.serialTextBox.Size = new System.Drawing.Size(330, 20);
            this.serialTextBox.TabIndex = 7;
            // 
            // updateButton
            // 
            this.updateButton.Location = new System.Drawing.Point(456, 89);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(116, 23);
            this.updateButton.TabIndex = 8;
            this.updateButton.Text = "Update license";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // outputTextBox
            // 
            this.outputTextBox.Location = new System.Drawing.Point(12, 118);
            this.outputTextBox.Multiline = true;
            this.outputTextBox.Name = "outputTextBox";
            this.outputTextBox.ReadOnly = true;
            this.outputTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.outputTextBox.Size = new System.Drawing.Size(560, 131);
            this.outputTextBox.TabIndex = 9;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 261);
            this.Controls.Add(this.environmentLabel);
            this.Controls.Add(this.environmentComboBox);
            this.Controls.Add(this.pathLabel);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(this.connectorLabel);
            this.Controls.Add(this.connectorTextBox);
            this.Controls.Add(this.serialLabel);
            this.Controls.Add(this.serialTextBox);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.outputTextBox);
            this.Name = "MainForm";
            this.Text = "GeoAnalytics License Tool";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label environmentLabel;
        private System.Windows.Forms.ComboBox environmentComboBox;
        private System.Windows.Forms.Label pathLabel;
        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.Label connectorLabel;
        private System.Windows.Forms.TextBox connectorTextBox;
        private System.Windows.Forms.Label serialLabel;
        private System.Windows.Forms.TextBox serialTextBox;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.TextBox outputTextBox;
    }
}
