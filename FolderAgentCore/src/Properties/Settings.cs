using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace FolderAgentCore.Properties
{
    /// <summary>
    /// The configuration window's bounds and state, kept per user between runs. A zero Size means
    /// nothing has been saved yet.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point Location
        {
            get { return (Point)this["Location"]; }
            set { this["Location"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size Size
        {
            get { return (Size)this["Size"]; }
            set { this["Size"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState WindowState
        {
            get { return (FormWindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }
    }
}
