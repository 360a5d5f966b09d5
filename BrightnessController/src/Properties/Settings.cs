/*
 * Exposes two user-scoped brightness profiles through one shared settings instance, reading and
 * writing each value through the base class's indexer keyed by property name. Hot keys are
 * serialized as XML; brightness defaults to 100 for profile 1 and 0 for profile 2.
 */
using System.Configuration;
using HotKeys;

namespace BrightnessController.Properties
{
    /// <summary>
    /// The user's settings: the two brightness profiles, each a hot key and a brightness in percent.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that concurrent reads and writes are serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // The defaults are serialized descriptions, so a profile always has one to edit.
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<HotKeyDescription />")]
        public HotKeyDescription Profile1HotKey
        {
            // The key string must equal the property name, since the base class registers each
            // setting under that name.
            get { return (HotKeyDescription)this["Profile1HotKey"]; }
            set { this["Profile1HotKey"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int Profile1Brightness
        {
            // The unboxing cast needs the stored value to be an int, which the default "100" is
            // converted to.
            get { return (int)this["Profile1Brightness"]; }
            set { this["Profile1Brightness"] = value; }
        }

        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<HotKeyDescription />")]
        public HotKeyDescription Profile2HotKey
        {
            get { return (HotKeyDescription)this["Profile2HotKey"]; }
            set { this["Profile2HotKey"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int Profile2Brightness
        {
            get { return (int)this["Profile2Brightness"]; }
            set { this["Profile2Brightness"] = value; }
        }
    }
}
