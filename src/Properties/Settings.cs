/*
 * Keeps the add-in's per-user settings in the .NET ApplicationSettingsBase store, with each
 * property reading and writing the indexer under its own name. Default is one synchronized
 * instance shared by all callers, and changes stay in memory until Save is called on it.
 */
using System.Configuration;

namespace frsip_plugin_for_2016.Properties
{
    /// <summary>The add-in's user settings: the PBX login, and the options of meetings and contact search.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns ApplicationSettingsBase, so the cast back to Settings is needed;
        /// the wrapper lets several threads use the one instance.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string Server { get { return (string)this["Server"]; } set { this["Server"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Username { get { return (string)this["Username"]; } set { this["Username"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Password { get { return (string)this["Password"]; } set { this["Password"] = value; } }

        /// <summary>
        /// Each property name is also its key in the indexer, which VirtualMeetingMgr.GetBoolOption
        /// reads by name, so renaming a property changes that key.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CacheMeetingRoom { get { return (bool)this["CacheMeetingRoom"]; } set { this["CacheMeetingRoom"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AddressList { get { return (bool)this["AddressList"]; } set { this["AddressList"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool LocalContact { get { return (bool)this["LocalContact"]; } set { this["LocalContact"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool frsipPhonebook { get { return (bool)this["frsipPhonebook"]; } set { this["frsipPhonebook"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DownloadPhoneBook { get { return (bool)this["DownloadPhoneBook"]; } set { this["DownloadPhoneBook"] = value; } }

        /// <summary>
        /// Both limits are stored as strings, with default texts "20" and "1000", so code that uses
        /// them as numbers must parse them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("20")]
        public string FrsipPhoneBookLimit { get { return (string)this["FrsipPhoneBookLimit"]; } set { this["FrsipPhoneBookLimit"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1000")]
        public string DownloadLimit { get { return (string)this["DownloadLimit"]; } set { this["DownloadLimit"] = value; } }
    }
}
