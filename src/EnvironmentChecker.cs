/*
 * Finds a mapping extension's license.js under one of four Qlik install folders, reads the serial
 * stored in it, and rewrites that serial in the file and in a connector's XML config.
 * findInstalledEnviroment checks the four folders for license.js in an order chosen by a hint, and
 * getPath turns the chosen enum value back into a folder. updateLicense adds a millisecond UTC
 * timestamp to the serial and writes it between the single quotes of license.js. It then resolves
 * a connector folder, unless the caller passes one, and replaces every licenseKey value in that
 * folder's config. The exception types it catches come back as message text, with "!!!" marking
 * errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace GeoAnalyticsLicenseTool
{
    class EnvironmentChecker
    {
        
        /// <summary>
        /// Built once when the class loads, from the current user's special folders; each ends with
        /// a backslash, and callers append "/ideviomap/license.js" to it.
        /// </summary>
        private static string QVD_PATH = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\AppData\\Local\\QlikTech\\QlikView\\Extensions\\Objects\\";
        private static string QVS_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\QlikTech\\QlikViewServer\\Extensions\\Objects\\";
        private static string QSS_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Qlik\\Sense\\Repository\\Extensions\\";
        private static string QSD_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Qlik\\Sense\\Extensions\\";
        /// <summary>
        /// Placeholder text that getPath returns for NONE; it is not a real folder.
        /// </summary>
        private static string NONE_PATH = "<insert path>";

        /// <summary>
        /// Appended to both Program Files and Program Files (x86), giving two candidate folders per
        /// product family; all four end with a backslash.
        /// </summary>
        private static string QV_CONNECTOR_FOLDER_RELATIVE = "\\Common Files\\QlikTech\\Custom Data\\QvLanvozaConnector\\";
        private static string QS_CONNECTOR_FOLDER_RELATIVE = "\\Common Files\\Qlik\\Custom Data\\QvLanvozaConnector\\";
        private static string QV_CONNECTOR_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + QV_CONNECTOR_FOLDER_RELATIVE;
        private static string QV_CONNECTOR_FOLDER_X86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + QV_CONNECTOR_FOLDER_RELATIVE;
        private static string QS_CONNECTOR_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + QS_CONNECTOR_FOLDER_RELATIVE;
        private static string QS_CONNECTOR_FOLDER_X86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + QS_CONNECTOR_FOLDER_RELATIVE;

        /// <summary>
        /// Expects license.js to hold exactly two single quotes, so Split gives three parts, and
        /// returns the quoted text up to its first colon. That drops the timestamp updateLicense
        /// appends: 'ABC:123' gives "ABC", and 'ABC' gives "ABC". An empty path returns "" without
        /// touching the disk. Any other quote count, a missing file or a malformed path also
        /// returns "".
        /// </summary>
        public static String getOldSerial(string path)
        {
            if (path == "")
            {
                return "";
            }
            try
            {
                string licenseText = File.ReadAllText(path + "/ideviomap/license.js");

                string[] split = licenseText.Split('\'');
                if (split.Length == 3)
                {
                    string inner = split[1];
                    int colon = inner.IndexOf(":");
                    if (colon > -1)
                    {
                        return inner.Substring(0, colon);
                    }
                    else
                    {
                        return inner;
                    }
                }

            }
            catch (IOException)
            {
                return "";
            }
            catch (ArgumentException)
            {
                return "";
            }
            return "";
        }

        public enum Environments { NONE, QVD, QVS, QSS, QSD };

        /// <summary>
        /// NONE and any value outside the four named cases map to the placeholder text, not to a
        /// usable folder.
        /// </summary>
        public static String getPath(Environments enviroment)
        {
            switch (enviroment)
            {
                case Environments.QVD:
                    return QVD_PATH;
                case Environments.QVS:
                    return QVS_PATH;
                case Environments.QSS:
                    return QSS_PATH;
                case Environments.QSD:
                    return QSD_PATH;
                default:
                    return NONE_PATH;
            }
        }

        /// <summary>
        /// The comparison with "Qlik" is exact and case-sensitive. That hint checks the Sense
        /// server folder, then Sense desktop, then QlikView desktop, then QlikView server. Any
        /// other hint checks QlikView desktop, QlikView server, Sense server, then Sense desktop.
        /// The first folder containing license.js wins, and NONE means none matched. A null hint
        /// throws before any check.
        /// </summary>
        public static Environments findInstalledEnviroment(String enviromentHint)
        {
            if (enviromentHint.Equals("Qlik"))
            {
                if (File.Exists(QSS_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QSS;
                }
                else if (File.Exists(QSD_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QSD;
                }
                else if (File.Exists(QVD_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QVD;
                }
                else if (File.Exists(QVS_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QVS;
                }
            }
            else
            {
                if (File.Exists(QVD_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QVD;
                }
                else if (File.Exists(QVS_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QVS;
                }
                else if (File.Exists(QSS_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QSS;
                }
                else if (File.Exists(QSD_PATH + "/ideviomap/license.js"))
                {
                    return Environments.QSD;
                }
            }

            return Environments.NONE;
        }

        /// <summary>
        /// Subtracted from DateTime.UtcNow to count milliseconds since the Unix epoch.
        /// </summary>
        private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1);
        /// <summary>
        /// The serial becomes "serial:timestamp" before anything is read, and the same combined
        /// value goes to both license.js and the connector config. Text before the first quote and
        /// after the second is kept unchanged. The connector is only touched after license.js has
        /// been written. A failure there is added to the message and does not undo the license
        /// write.
        /// </summary>
        internal static String updateLicense(string serial, Environments enviroment, string path, string connectorPath)
        {
            serial = serial + ":" + getTimestamp();
            try
            {
                string licenseText = File.ReadAllText(path + "/ideviomap/license.js");

                string[] split = licenseText.Split('\'');
                if (split.Length == 3)
                {
                    string newLicenseText = split[0] + "'" + serial + "'" + split[2];
                    File.WriteAllText(path + "/ideviomap/license.js", newLicenseText);
                    string msg = "Updated license for GeoAnalytics Map usage" + Environment.NewLine;
                    // A null or empty connector path falls back to the default folder for the
                    // environment; for NONE the installed folders decide.
                    if (connectorPath == null || connectorPath.Length == 0)
                    {
                        connectorPath = getConnectorPath(enviroment);
                    }
                    msg += fixConnectorConfigs(serial, connectorPath, enviroment);
                    return msg;
                }
                else
                {
                    return "!!! Not a valid license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
                }

            }
            catch (IOException)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }
            catch (ArgumentException)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }
            catch (UnauthorizedAccessException)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }

        }

        /// <summary>
        /// Whole milliseconds since the epoch; the cast to long truncates the fraction.
        /// </summary>
        private static string getTimestamp()
        {
            return ((long)DateTime.UtcNow.Subtract(UNIX_EPOCH).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// Reports NONE as "custom installation" and every other environment by its enum name, such
        /// as "QSS". Every add element whose key attribute is "licenseKey" gets the timestamped
        /// serial. An IOException covers a missing folder or file and is reported as no connector
        /// installed, which is not treated as an error.
        /// </summary>
        private static string fixConnectorConfigs(string serial, string path, Environments enviroment)
        {
            string environmentString = enviroment == Environments.NONE ? "custom installation" : enviroment.ToString();
            try
            {
                // Makes sure exactly one backslash separates the folder from the config file name.
                // The built-in connector folders already end with one, so for them the else branch
                // runs.
                if (!path.EndsWith("\\"))
                {
                    path += "\\LanvozaGeoAnalyticsConnector.exe.config";
                }
                else
                {
                    path += "LanvozaGeoAnalyticsConnector.exe.config";
                }

                XDocument doc = XDocument.Parse(File.ReadAllText(path));
                IEnumerable<XElement> configs =
                    from settings in doc.Descendants("add")
                    where settings.Attribute("key") != null && settings.Attribute("key").Value == "licenseKey"
                    select settings;

                foreach (XElement setting in configs)
                {
                    setting.Attribute("value").Value = serial;
                }
                // The document is saved even when no licenseKey element matched, so the file is
                // rewritten unchanged in that case.
                doc.Save(path);

                return "Updated GeoAnalytics connector Licences for " + environmentString + "." + Environment.NewLine;
            }
            catch (IOException)
            {
                return "No installed GeoAnalytics connector found for " + environmentString + ". This might be OK depending on what you have installed" + Environment.NewLine;
            }
            catch (UnauthorizedAccessException)
            {
                return "!!! Could not update the GeoAnalytics connector Licences for " + environmentString + ". Please make sure that you may change its config, or run this tool as administrator." + Environment.NewLine;
            }
            catch (XmlException)
            {
                return "!!! Could not update the GeoAnalytics connector Licences for " + environmentString + ". Its config is not valid." + Environment.NewLine;
            }
        }

        /// <summary>
        /// QlikView environments use the QlikView connector folder and Sense environments use the
        /// Sense one. For NONE, the QlikView folder is chosen only when it exists and the Sense
        /// folder does not. In every other case the Sense folder is used, even if it is missing;
        /// reading from a missing folder then ends in the "no connector found" message.
        /// </summary>
        private static string getConnectorPath(Environments enviroment)
        {
            switch (enviroment)
            {
                case Environments.QVD:
                case Environments.QVS:
                    return getConnectorQvPath();
                case Environments.QSS:
                case Environments.QSD:
                    return getConnectorQsPath();
                default:
                    string qsConnector = getConnectorQsPath();
                    string qvConnector = getConnectorQvPath();

                    //in case of only QV connectors being present - use it
                    if (Directory.Exists(qvConnector) && !Directory.Exists(qsConnector))
                    {
                        return qvConnector;
                    }
                    else
                    {
                        //otherwise assume Qlik Sense
                        return qsConnector;
                    }
            }
        }

        /// <summary>
        /// Prefers the x86 folder when it exists and otherwise returns the Program Files folder
        /// without checking that it exists; getConnectorQsPath below follows the same rule.
        /// </summary>
        private static string getConnectorQvPath()
        {
            if (Directory.Exists(QV_CONNECTOR_FOLDER_X86))
            {
                return QV_CONNECTOR_FOLDER_X86;
            }
            else
            {
                return QV_CONNECTOR_FOLDER;
            }
        }

        private static string getConnectorQsPath()
        {
            if (Directory.Exists(QS_CONNECTOR_FOLDER_X86))
            {
                return QS_CONNECTOR_FOLDER_X86;
            }
            else
            {
                return QS_CONNECTOR_FOLDER;
            }
        }
    }
}
