/*
 * Holds application-wide names and a single log that the whole program shares, created on first
 * use.
 */
using System;
using System.IO;

namespace GALDEVIOInternal
{
    public class Globals
    {
        /// <summary>
        /// The application title.
        /// </summary>
        public static string ApplicationTitle = "Belrovel Project Analyzer";

        public static string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Belrovel Software\\" + ApplicationTitle;

        /// <summary>
        /// The organization.
        /// </summary>
        public static string Organization = "Belrovel Software";

        private static SPLog log = null;

        public static SPLog Log
        {
            get
            {
                // The first read builds a folder under the roaming application-data folder, made
                // of Organization and then ApplicationTitle, creating each level if it is missing.
                // It then opens a verbose log there, and every later read returns the same SPLog.
                // This is the same path that AppDataFolder computes, but AppDataFolder only builds
                // the string.
                if (log == null)
                {
                    // Create local folder if it doesn't exist

                    String localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    String companyFolder = localAppDataFolder + "\\" + Organization;

                    if (!Directory.Exists(companyFolder))
                    {
                        Directory.CreateDirectory(companyFolder);
                    }
                    String appDataFolder = companyFolder + "\\" + ApplicationTitle;

                    if (!Directory.Exists(appDataFolder))
                    {
                        Directory.CreateDirectory(appDataFolder);
                    }

                    log = new SPLog(appDataFolder, LogType.Verbose);
                }

                return log;
            }
        }
    }
}
