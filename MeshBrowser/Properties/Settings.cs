/*
 * The user's settings of the viewer, kept between runs.
 */
using System.Configuration;

namespace MeshBrowser.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Whether the welcome wizard is shown.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowWizard
        {
            get { return (bool)this["ShowWizard"]; }
            set { this["ShowWizard"] = value; }
        }
    }
}
