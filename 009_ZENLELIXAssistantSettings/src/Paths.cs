/*
 * Finds the per-user application data folder plus a fixed subfolder once, creates that folder if
 * it is missing, and exposes the result read-only.
 */
using System;
using System.IO;

namespace ZENLELIX.Assistant.Settings
{
    public static class Paths
    {
        /// <summary>
        /// Runs before BasePath is first read, and a failure here makes every later access to this
        /// class throw.
        /// </summary>
        static Paths()
        {
            BASE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenleLixAssistant");
            if (!Directory.Exists(BASE_PATH))
            {
                Directory.CreateDirectory(BASE_PATH);
            }
        }

        private static string BASE_PATH;
        public static string BasePath => BASE_PATH;
    }
}
