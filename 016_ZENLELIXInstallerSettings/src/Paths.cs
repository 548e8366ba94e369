/*
 * Resolves the installer's data folder under the user's roaming application data directory and
 * creates it if absent. The static constructor runs once, before BasePath is first read.
 */
using System;
using System.IO;

namespace ZENLELIX.Installer.Settings
{
    public static class Paths
    {
        private static string BASE_PATH;
        public static string BasePath
        {
            get { return BASE_PATH; }
        }

        static Paths()
        {
            BASE_PATH = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ZenleLixInstaller"
            );

            if (!Directory.Exists(BASE_PATH))
            {
                Directory.CreateDirectory(BASE_PATH);
            }
        }
    }
}
