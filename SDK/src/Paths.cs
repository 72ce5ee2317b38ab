using System;
using System.IO;

namespace SDK
{
    /// <summary>
    /// The one folder that the user interface and the background programs share: the config file,
    /// the log and the monitors' databases.
    /// </summary>
    public static class Paths
    {
        public static string ConfigDirectoryPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Folder Agent");

        public static string GetConfigFilePath()
        {
            return Path.Combine(ConfigDirectoryPath, "config.xml");
        }

        public static void CreateConfigDirectoryPathIfDoesntExist()
        {
            Directory.CreateDirectory(ConfigDirectoryPath);
        }
    }
}
