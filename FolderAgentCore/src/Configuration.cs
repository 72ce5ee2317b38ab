using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Cane;
using SDK;

namespace FolderAgentCore
{
    /// <summary>
    /// What the main window saves and the background programs run: the monitors and the options,
    /// in the config file.
    /// </summary>
    public class Configuration
    {
        public List<ProxyTreeObject> Monitors { get; set; } = new List<ProxyTreeObject>();

        public Options Options { get; set; } = new Options();

        /// <summary>
        /// An empty configuration when nothing has been saved yet.
        /// </summary>
        public static Configuration Load()
        {
            var path = Paths.GetConfigFilePath();
            if (!File.Exists(path))
                return new Configuration();
            using (var reader = File.OpenRead(path))
                return (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
        }

        public void Save()
        {
            Paths.CreateConfigDirectoryPathIfDoesntExist();
            var path = Paths.GetConfigFilePath();
            using (var writer = new StreamWriter(path + ".new"))
                new XmlSerializer(typeof(Configuration)).Serialize(writer, this);
            File.Copy(path + ".new", path, true);
            File.Delete(path + ".new");
        }
    }

    /// <summary>
    /// Values that actions read from the root context, under the names of these properties.
    /// </summary>
    public class Options
    {
        [Category("Mail"), Description("The SMTP server that Send Mail uses.")]
        public string SMTPHost { get; set; }

        [Category("Mail"), DefaultValue(25)]
        public int SMTPPort { get; set; } = 25;

        [Category("Mail"), DisplayName("SMTPSecure (SSL)"), DefaultValue(false)]
        public bool SMTPSecure { get; set; }

        [Category("Mail"), DefaultValue(false)]
        public bool SMTPUseAuthentication { get; set; }

        [Category("Mail")]
        public string SMTPUserName { get; set; }

        [Category("Mail"), PasswordPropertyText(true)]
        public string SMTPPassword { get; set; }

        [Category("Mail"), DefaultValue(false)]
        public bool SMTPIgnoreSSLErrors { get; set; }

        [Category("Ghostscript"), Description("The Ghostscript program (gs, or gswin64c.exe on Windows).")]
        public string GhostscriptPath { get; set; }

        public void AddTo(IContext scope)
        {
            foreach (var property in GetType().GetProperties())
                scope.SetValue(property.Name, property.GetValue(this, null));
        }
    }
}
