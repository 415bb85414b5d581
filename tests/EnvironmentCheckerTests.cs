/*
 * Runs the checker against real files in a throwaway temp tree: helpers create fresh folders and a
 * license.js under ideviomap, then each test calls findInstalledEnviroment, getOldSerial or
 * updateLicense and reads the files and report text back. Together they pin down environment
 * preference, serial parsing, the exact report lines and which config settings an update changes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace GeoAnalyticsLicenseTool.Tests
{
    public class EnvironmentCheckerTests
    {
        /// <summary>
        /// A new Guid per run keeps leftovers from earlier runs apart; every test folder sits
        /// beneath it.
        /// </summary>
        private static readonly string TEMP_FOLDER = Path.Combine(Path.GetTempPath(), "GeoAnalyticsLicenseToolTests-" + Guid.NewGuid());
        private const string CONFIG_NAME = "LanvozaGeoAnalyticsConnector.exe.config";
        /// <summary>
        /// Holds licenseKey plus one unrelated setting, so the update tests can show that only
        /// licenseKey's value changes.
        /// </summary>
        private const string CONFIG_TEXT = "<configuration><appSettings><add key=\"licenseKey\" value=\"OLD\" /><add key=\"logLevel\" value=\"Info\" /></appSettings></configuration>";

        /// <summary>
        /// Each call gives a new empty folder, so tests sharing TEMP_FOLDER do not see each other's
        /// files.
        /// </summary>
        private static string newFolder()
        {
            string folder = Path.Combine(TEMP_FOLDER, Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string writeLicense(string path, string licenseText)
        {
            Directory.CreateDirectory(path + "/ideviomap");
            File.WriteAllText(path + "/ideviomap/license.js", licenseText);
            return path;
        }

        [Fact]
        public void FindInstalledEnviromentPrefersQlikViewUnlessHintedQlik()
        {
            string qvdPath = EnvironmentChecker.getPath(EnvironmentChecker.Environments.QVD);
            string qsdPath = EnvironmentChecker.getPath(EnvironmentChecker.Environments.QSD);
            // Mono reads HOME once, at its start: the test command points it into a temporary folder
            Assert.StartsWith(Path.GetTempPath(), qvdPath);
            // With no license file under either environment's path, nothing counts as installed.
            Assert.Equal(EnvironmentChecker.Environments.NONE, EnvironmentChecker.findInstalledEnviroment(""));

            writeLicense(qsdPath, "var license = 'SENSE:1';");
            Assert.Equal(EnvironmentChecker.Environments.QSD, EnvironmentChecker.findInstalledEnviroment(""));

            writeLicense(qvdPath, "var license = 'VIEW:1';");
            // Once both paths hold a license, QVD wins with an empty hint, while the hint "Qlik"
            // switches the choice to QSD.
            Assert.Equal(EnvironmentChecker.Environments.QVD, EnvironmentChecker.findInstalledEnviroment(""));
            Assert.Equal(EnvironmentChecker.Environments.QSD, EnvironmentChecker.findInstalledEnviroment("Qlik"));
        }

        [Theory]
        [InlineData("var license = 'ABC-123:1700000000000';", "ABC-123")]
        [InlineData("var license = 'ABC-123';", "ABC-123")]
        [InlineData("var license = 'ABC-123', owner = 'someone';", "")]
        public void GetOldSerialReadsTheSerialOfTheOneQuotedValue(string licenseText, string serial)
        {
            // Traced: 'ABC-123:1700000000000' yields the text before the colon, 'ABC-123' yields
            // it whole, and two quoted values yield an empty serial.
            Assert.Equal(serial, EnvironmentChecker.getOldSerial(writeLicense(newFolder(), licenseText)));
        }

        [Fact]
        public void GetOldSerialIsEmptyForAnEmptyPathOrNoLicenseFile()
        {
            Assert.Equal("", EnvironmentChecker.getOldSerial(""));
            Assert.Equal("", EnvironmentChecker.getOldSerial(newFolder()));
        }

        [Fact]
        public void UpdateLicenseWritesSerialAndTimestampIntoLicenseAndConnectorConfig()
        {
            string path = writeLicense(newFolder(), "define([], function () { return 'OLD:1'; });");
            string connectorFolder = newFolder();
            string configFile = connectorFolder + "\\" + CONFIG_NAME;
            File.WriteAllText(configFile, CONFIG_TEXT);
            // Milliseconds since the Unix epoch taken before the call; the written timestamp must
            // fall between this and one minute later.
            long before = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Given a connector folder, even NONE updates the config there and reports it as a
            // custom installation.
            string msg = EnvironmentChecker.updateLicense("NEW-42", EnvironmentChecker.Environments.NONE, path, connectorFolder);

            Assert.Equal("Updated license for GeoAnalytics Map usage" + Environment.NewLine + "Updated GeoAnalytics connector Licences for custom installation." + Environment.NewLine, msg);
            // The whole file must match: only the quoted value changes, to serial, colon and
            // timestamp.
            Match license = Regex.Match(File.ReadAllText(path + "/ideviomap/license.js"), "^define\\(\\[\\], function \\(\\) \\{ return 'NEW-42:(\\d+)'; \\}\\);$");
            Assert.True(license.Success);
            Assert.InRange(long.Parse(license.Groups[1].Value), before, before + 60000);
            XElement settings = XDocument.Parse(File.ReadAllText(configFile)).Root.Element("appSettings");
            // licenseKey carries the same serial and timestamp as license.js, and logLevel is kept
            // as it was.
            Assert.Equal("<add key=\"licenseKey\" value=\"NEW-42:" + license.Groups[1].Value + "\" /><add key=\"logLevel\" value=\"Info\" />", string.Concat(settings.Elements()));
            Assert.Equal("NEW-42", EnvironmentChecker.getOldSerial(path));
        }

        [Fact]
        public void UpdateLicenseWithoutConnectorFolderUsesTheConnectorOfTheEnvironment()
        {
            string workingFolder = newFolder();
            // Both configs go beneath the working folder, which becomes the current directory
            // below, so with an empty connector folder the lookup for each environment lands on
            // one of them.
            string qvConfig = workingFolder + "/\\Common Files\\QlikTech\\Custom Data\\QvLanvozaConnector\\" + CONFIG_NAME;
            string qsConfig = workingFolder + "/\\Common Files\\Qlik\\Custom Data\\QvLanvozaConnector\\" + CONFIG_NAME;
            File.WriteAllText(qvConfig, CONFIG_TEXT);
            File.WriteAllText(qsConfig, CONFIG_TEXT);
            // The current directory is process-wide, so it is restored in finally even when an
            // assertion fails.
            string previousFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(workingFolder);
            try
            {
                string msg = EnvironmentChecker.updateLicense("NEW-43", EnvironmentChecker.Environments.QSD, writeLicense(newFolder(), "'OLD'"), "");
                Assert.EndsWith("Updated GeoAnalytics connector Licences for QSD." + Environment.NewLine, msg);
            }
            finally
            {
                Directory.SetCurrentDirectory(previousFolder);
            }
            Assert.Contains("value=\"NEW-43:", File.ReadAllText(qsConfig));
            // Only the QSD config gets the new key; the other one stays exactly as written.
            Assert.Equal(CONFIG_TEXT, File.ReadAllText(qvConfig));
        }

        [Fact]
        public void UpdateLicenseReportsWhatItCouldNotUpdate()
        {
            string noLicense = newFolder();
            // A missing license file is reported and is not created by the update.
            Assert.StartsWith("!!! Could not update the license file.", EnvironmentChecker.updateLicense("NEW", EnvironmentChecker.Environments.QVD, noLicense, noLicense));
            Assert.False(File.Exists(noLicense + "/ideviomap/license.js"));

            string invalidLicense = writeLicense(newFolder(), "var license = ABC;");
            // A license with no quoted value is reported as invalid and left untouched.
            Assert.StartsWith("!!! Not a valid license file.", EnvironmentChecker.updateLicense("NEW", EnvironmentChecker.Environments.QVD, invalidLicense, invalidLicense));
            Assert.Equal("var license = ABC;", File.ReadAllText(invalidLicense + "/ideviomap/license.js"));

            string path = writeLicense(newFolder(), "'OLD'");
            // The license is still written when no connector config exists for QSD, and the
            // missing connector is reported as possibly fine rather than with the error prefix.
            Assert.Equal("Updated license for GeoAnalytics Map usage" + Environment.NewLine + "No installed GeoAnalytics connector found for QSD. This might be OK depending on what you have installed" + Environment.NewLine,
                EnvironmentChecker.updateLicense("NEW", EnvironmentChecker.Environments.QSD, path, newFolder()));
            Assert.Equal("NEW", EnvironmentChecker.getOldSerial(path));
        }

        [Fact]
        public void UpdateLicenseReportsAnInvalidConnectorConfigInBothCheckers()
        {
            string path = writeLicense(newFolder(), "'OLD'");
            string connectorFolder = newFolder();
            File.WriteAllText(connectorFolder + "\\" + CONFIG_NAME, "<configuration><appSettings>");

            Assert.Equal("Updated license for GeoAnalytics Map usage" + Environment.NewLine + "!!! Could not update the GeoAnalytics connector Licences for QSD. Its config is not valid." + Environment.NewLine,
                EnvironmentChecker.updateLicense("NEW", EnvironmentChecker.Environments.QSD, path, connectorFolder));
            // The second checker gives the same report but names the connector folder path where
            // the first names the environment.
            Assert.Equal("Updated license for GeoAnalytics Map usage" + Environment.NewLine + "!!! Could not update the GeoAnalytics connector Licences for " + connectorFolder + ". Its config is not valid." + Environment.NewLine,
                EnviromentChecker.updateLicense("NEW", EnviromentChecker.Enviroments.QSD, path, connectorFolder));
        }
    }
}
