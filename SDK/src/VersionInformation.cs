using System.Reflection;

namespace SDK
{
    public static class VersionInformation
    {
        /// <summary>
        /// The caption followed by the program's version, for example "Folder Agent 1.0.0".
        /// </summary>
        public static string GetDisplayedVersion(string text)
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            return string.Format("{0} {1}.{2}.{3}", text, version.Major, version.Minor, version.Build);
        }
    }
}
