using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Registry
{
    /// <summary>
    /// Groups settings stored under one subkey of HKEY_CURRENT_USER and keeps every group in a
    /// static table by name.
    /// </summary>
    public class SettingsDisposer
    {
        /// <summary>
        /// Internal dict with all settings of this disposer
        /// </summary>
        Dictionary<string, Setting> Settings = new Dictionary<string, Setting>();

        /// <summary>
        /// Name of the reg key (key is privat to the current User)
        /// </summary>
        public string RegistryKeyName { get; private set; }


        /// <summary>
        /// Ctor to creat settings disposer
        /// </summary>
        private SettingsDisposer(string regKey, List<Setting> settings)
        {
            RegistryKeyName = regKey;
            // Reading each setting here writes its standard value when missing, so after
            // construction every setting exists in the registry. A duplicate setting name throws
            // from Add.
            foreach (var setting in settings) {
                this.Settings.Add(setting.Name, setting);
                ReadValue(setting);
            }
        }

        /// <summary>
        /// Get the registry key
        /// </summary>
        private Microsoft.Win32.RegistryKey getRegKey(bool writable = false)
        {
            // Opening with writable false gives a read-only handle, and SetValue needs the
            // writable one.
            var retVal = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryKeyName, writable);
            if (retVal == null) {
                // CreateSubKey builds the missing path; the key is then reopened so the requested
                // access mode applies.
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryKeyName);
                retVal = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryKeyName, writable);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the current value of the setting
        /// </summary>
        internal object ReadValue(Setting set)
        {
            object retVal = null;
            using (var curKey = getRegKey()) {
                retVal = curKey.GetValue(set.RegKey);
                // A missing value is written with the standard value and the standard value is
                // returned, so a first read never gives null for a registered setting.
                if (retVal == null) {
                    WriteValue(set);
                    retVal = set.StandardValue;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sets the value of the setting 
        /// </summary>
        internal void WriteValue(Setting set, object value = null)
        {
            using (var curKey = getRegKey(true)) {
                // Passing no value writes the standard value; the object must match RegValueKind
                // or SetValue throws.
                curKey.SetValue(set.RegKey, (value != null) ? value : set.StandardValue, set.RegValueKind); // Will create the key if not existing (Standardvalue)
            };
        }


        /// <summary>
        /// All disposer
        /// </summary>
        static Dictionary<string, SettingsDisposer> DisposerCollection = new Dictionary<string, SettingsDisposer>();

        /// <summary>
        /// Creats and adds a new disposer to the internal dictionary
        /// </summary>
        public static void AddDisposer(string disposerName, string registryKey, List<Setting> settings)
        {
            // A duplicate disposer name throws from Add, and the registry is read and filled
            // before the disposer is stored.
            DisposerCollection.Add(disposerName, new SettingsDisposer(registryKey, settings));
        }

        /// <summary>
        /// private method to get the internal stored value
        /// </summary>
        private static object ReadSetting(string disposerName, string settingName, out SettingsDisposer disposer, out Setting set)
        {
            object retVal = null;
            disposer = null;
            set = null;
            // An unknown disposer or setting name returns null with set left null instead of
            // throwing.
            if (DisposerCollection.TryGetValue(disposerName, out disposer) && disposer.Settings.TryGetValue(settingName, out set)) {
                retVal = disposer.ReadValue(set);
            }
            return retVal;
        }


        /// <summary>
        /// Read typed value
        /// </summary>
        public static object ReadSetting(string disposerName, string settingName, out Setting setting)
        {
            return ReadSetting(disposerName, settingName, out SettingsDisposer disposer, out setting);
        }

        /// <summary>
        /// Read typed value
        /// </summary>
        public static object ReadSetting(string disposerName, string settingName)
        {
            return ReadSetting(disposerName, settingName, out Setting disposer);
        }

        /// <summary>
        /// Read typed as string
        /// </summary>
        public static string ReadSettingString(string disposerName, string settingName, out Setting setting)
        {
            string retVal = null;
            object val = ReadSetting(disposerName, settingName, out SettingsDisposer disposer, out setting);
            // The cast matches the registry kind: a DWord value comes back as int and a QWord as
            // long.
            switch (setting.RegType) {
                case SettingsTypeEnum.String:
                    retVal = (string)val;
                    break;
                case SettingsTypeEnum.DWord:
                    retVal = ((int)val).ToString();
                    break;
                case SettingsTypeEnum.QWord:
                    retVal = ((long)val).ToString();
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// read type as string
        /// </summary>
        public static string ReadSettingString(string disposerName, string settingName)
        {
            return ReadSettingString(disposerName, settingName, out Setting disposer);
        }

        /// <summary>
        /// read the value as int
        /// </summary>
        public static long ReadSettingInt(string disposerName, string settingName, out Setting setting)
        {
            long retVal = 0;
            object val = ReadSetting(disposerName, settingName, out SettingsDisposer disposer, out setting);
            // String settings fall to the default case and give 0.
            switch (setting.RegType) {
                case SettingsTypeEnum.DWord:
                    retVal = (int)val;
                    break;
                case SettingsTypeEnum.QWord:
                    retVal = (long)val;
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Read value as int
        /// </summary>
        public static long ReadSettingInt(string disposerName, string settingName)
        {
            return ReadSettingInt(disposerName, settingName, out Setting disposer);
        }


        /// <summary>
        /// Write settingvalue to registry. (object conform to regKey type)
        /// </summary>
        public static void WriteSetting(string disposerName, string settingName, object value = null)
        {
            if (DisposerCollection.TryGetValue(disposerName, out SettingsDisposer disposer) && disposer.Settings.TryGetValue(settingName, out Setting set)) {
                disposer.WriteValue(set, value);
            }
        }


        /// <summary>
        /// Write setting to registry. You have to know the type of the setting
        /// </summary>
        public static void WriteSetting(string disposerName, string settingName, string value)
        {
            WriteSetting(disposerName, settingName, (object)value);
        }

        /// <summary>
        /// Write setting to registry. You have to know the type of the setting
        /// </summary>
        public static void WriteSetting(string disposerName, string settingName, long value)
        {
            // A long is written as is; for a DWord setting SetValue is handed a long, not an int.
            WriteSetting(disposerName, settingName, (object)value);
        }
    }
}
