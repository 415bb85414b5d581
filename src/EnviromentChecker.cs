/*
 * Finds a license script under one of four fixed extension folders, reads the serial stored in it,
 * and rewrites it with a new serial plus a millisecond timestamp. The same stamped value is then
 * written into the licenseKey entries of a connector XML config. findInstalledEnviroment picks the
 * first folder that holds the script, and getPath maps an Enviroments value to its folder.
 * getOldSerial reads back the current serial, and updateLicense writes the new one and then calls
 * fixConnectorConfigs. The handled file and parse failures come back as empty strings or message
 * text rather than as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace GeoAnalyticsLicenseTool
{
    class EnviromentChecker
    {
        /// <summary>
        /// Each folder is built once, when the type initializes, from the current user's special
        /// folders. Callers append "/ideviomap/license.js", which mixes separators in a way Windows
        /// paths accept.
        /// </summary>
        private static string QVD_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + @"\AppData\Local\QlikTech\QlikView\Extensions\Objects\";
        private static string QVS_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\QlikTech\QlikViewServer\Extensions\Objects\";
        private static string QSS_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Qlik\Sense\Repository\Extensions\";
        private static string QSD_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\Qlik\Sense\Extensions\";
        /// <summary>
        /// getPath returns this text for NONE and for any value outside the four listed members.
        /// </summary>
        private static string NONE_PATH = "<insert path>";

        private static string QV_CONNECTOR_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Common Files\\QlikTech\\Custom Data\\QvLanvozaConnector\\LanvozaGeoAnalyticsConnector.exe.config";
        private static string QS_CONNECTOR_PATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Common Files\\Qlik\\Custom Data\\QvLanvozaConnector\\LanvozaGeoAnalyticsConnector.exe.config";
        /// <summary>
        /// Reference point for getTimestamp; the subtraction uses ticks only, so the Unspecified
        /// kind of this value does not shift the result.
        /// </summary>
        private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1);
        public enum Enviroments
        {
            NONE = 0, QVD, QVS, QSS, QSD
        }

        /// <summary>
        /// Returns the serial without its timestamp suffix, or "" when the script is missing,
        /// unreadable or not in the expected shape.
        /// </summary>
        public static string getOldSerial(string path)
        {
            // An empty path returns at once, without touching the disk.
            if (path == "")
            {
                return "";
            }
            try
            {
                string javascriptText = File.ReadAllText(path + "/ideviomap/license.js");
                string[] codeSplit = javascriptText.Split(new[] { '\'' });
                // Exactly three parts means the script holds exactly two single quotes, and the
                // middle part is the quoted literal. For example, "var k = 'ABC:1500';" yields
                // "ABC:1500".
                if (codeSplit.Length == 3)
                {
                    string oldText = codeSplit[1];
                    // updateLicense joins the serial and the timestamp with a colon, so cutting at
                    // the first colon turns "ABC:1500" back into "ABC". A literal with no colon is
                    // returned whole.
                    int splitPos = oldText.IndexOf(":");
                    if (splitPos > -1)
                    {
                        return oldText.Substring(0, splitPos);
                    }
                    else
                    {
                        return oldText;
                    }
                }
            }
            catch(IOException e)
            {
                return "";
            }
            catch(ArgumentException e)
            {
                return "";
            }
            // This is reached when the quote count is anything other than two.
            return "";
        }
        public static string getPath(Enviroments enviroment)
        {
            switch (enviroment)
            {
                case Enviroments.QVD:
                    return QVD_PATH;
                case Enviroments.QVS:
                    return QVS_PATH;
                case Enviroments.QSS:
                    return QSS_PATH;
                case Enviroments.QSD:
                    return QSD_PATH;
               default:
                    return NONE_PATH;
            }
        }

        /// <summary>
        /// Returns the first folder in the fixed order that contains the script. The hint "Qlik"
        /// (exact, case-sensitive match) checks QSS, QSD, QVD, QVS in that order; any other hint
        /// checks QVD, QVS, QSS, QSD.
        /// </summary>
        public static Enviroments findInstalledEnviroment(string enviromentHint)
        {
            if (enviromentHint.Equals("Qlik"))
            {
                if (File.Exists(QSS_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QSS;
                }
                if (File.Exists(QSD_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QSD;
                }
                if (File.Exists(QVD_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QVD;
                }
                if (File.Exists(QVS_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QVS;
                }
            }
            else
            {
                if (File.Exists(QVD_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QVD;
                }
                if (File.Exists(QVS_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QVS;
                }
                if (File.Exists(QSS_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QSS;
                }
                if (File.Exists(QSD_PATH + "/ideviomap/license.js"))
                {
                    return Enviroments.QSD;
                }
            }
            return Enviroments.NONE;
        }

        /// <summary>
        /// Rewrites the quoted literal in the script at path, then updates the connector config. It
        /// returns the combined status text for display.
        /// </summary>
        internal static string updateLicense(string serial, Enviroments enviroment, string path, string connectorPath)
        {
            // The timestamp is appended before anything is written, so both the script and the
            // config get the same value, e.g. "ABC" becomes "ABC:1500".
            serial = serial + ":" + getTimestamp();
            try
            {
                string javascriptText = File.ReadAllText(path + "/ideviomap/license.js");
                string[] codeSplit = javascriptText.Split(new[] { '\'' });
                if (codeSplit.Length == 3)
                {
                    // Only the text between the two quotes changes; everything before and after is
                    // kept. A serial that contains a single quote would leave the file with more
                    // than two quotes, so later reads would reject it.
                    string newText = codeSplit[0] + "'" + serial + "'" + codeSplit[2];
                    File.WriteAllText(path + "/ideviomap/license.js",newText);
                    string updatedText = "Updated license for GeoAnalytics Map usage" + Environment.NewLine;
                    updatedText += fixConnectorConfigs(serial, connectorPath, connectorPath);
                    return updatedText;
                }
                else
                {
                    return "!!! Not a valid license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
                }
            }
            catch (IOException e)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }
            catch (ArgumentException e)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }
            catch (UnauthorizedAccessException e)
            {
                return "!!! Could not update the license file. Please make sure that the GeoAnalytics Extensions are installed at the selected path. If needed you can change the path above." + Environment.NewLine;
            }
        }

        private static string getTimestamp()
        {
            // Whole milliseconds since the epoch, truncated by the cast; 1.5 seconds after the
            // epoch gives "1500".
            return ((long)DateTime.UtcNow.Subtract(UNIX_EPOCH).TotalMilliseconds).ToString();
        }

        private static string fixConnectorConfigs(string serial, string path, string enviroment)
        {
            string updatedText;
            try
            {
                // path is treated as a folder, and the config file name is appended with exactly
                // one backslash between them.
                if(!path.EndsWith("\\"))
                {
                    path += "\\LanvozaGeoAnalyticsConnector.exe.config";
                }
                else
                {
                    path += "LanvozaGeoAnalyticsConnector.exe.config";
                }
                XDocument config = XDocument.Parse(File.ReadAllText(path));
                // The query matches every add element whose key attribute equals licenseKey, at
                // any depth in the document.
                var configSettings = from settings in config.Descendants("add")
                      where settings.Attribute("key") != null && settings.Attribute("key").Value == "licenseKey"
                              select settings;

                foreach (var setting in configSettings)
                {
                    setting.Attribute("value").Value = serial;
                }
                // The file is saved, and success is reported, even when no element matched.
                config.Save(path);
                updatedText = "Updated GeoAnalytics connector Licences for " + enviroment + "." + Environment.NewLine;
            }
            catch (IOException e)
            {
                // A missing file or folder throws an IOException subtype, which is why this branch
                // reports that no connector was found rather than reporting an error.
                updatedText = "No installed GeoAnalytics connector found for " + enviroment + ". This might be OK depending on what you have installed" + Environment.NewLine;
            }
            catch (UnauthorizedAccessException e)
            {
                updatedText = "!!! Could not update the GeoAnalytics connector Licences for " + enviroment + ". Please make sure that you may change its config, or run this tool as administrator." + Environment.NewLine;
            }
            catch (XmlException e)
            {
                updatedText = "!!! Could not update the GeoAnalytics connector Licences for " + enviroment + ". Its config is not valid." + Environment.NewLine;
            }

            return updatedText;
        }
    }
}
