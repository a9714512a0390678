/*
 * Reads and writes per-user registry values: the default and current sound of an application event
 * scheme entry, the Run entry that starts this executable at logon, and the locale name. The sound
 * and Run reads return the sentinel from GetNoKeyString when the value is absent, so callers
 * compare against it. The Run entry's value name is the entry assembly's file name without
 * extension.
 */
using Microsoft.Win32;

namespace ZoomCtrl {
    class MyRegistry
    {
        /// <summary>
        /// Both sound keys are read and written through their unnamed default value.
        /// </summary>
        private const string regDefaultKey = "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\.Default\\.Default\\.Default";
        private const string regCurrentKey = "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\.Default\\.Default\\.Current";
        private const string regStartupKey = "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        /// <summary>
        /// Relative to the current-user hive for OpenSubKey, unlike the full hive-prefixed paths
        /// used with Registry.GetValue and SetValue.
        /// </summary>
        private const string regStartupKeyAt = "SOFTWARE\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\Run";
        /// <summary>
        /// Registry.GetValue returns this when the value is missing, but null when the key itself
        /// does not exist.
        /// </summary>
        private const string strNoKey = "Bogus";
        private const string regLocaleNameKey = "HKEY_CURRENT_USER\\Control Panel\\International";
        private const string regLocaleNameValue = "LocaleName";
        /// <summary>
        /// Returned only when the LocaleName value is missing from an existing key.
        /// </summary>
        private const string strDefLocaleName = "ja-JP";

        public MyRegistry()
        {
        }

        public string GetHotkeyBeepDefault()
        {
            return (string)Registry.GetValue(regDefaultKey, "", strNoKey);
        }

        public string GetHotkeyBeepCurrent()
        {
            return (string)Registry.GetValue(regCurrentKey, "", strNoKey);
        }

        public void SetHotKeyBeepCurrent(string strValue)
        {
            Registry.SetValue(regCurrentKey, "", strValue);
        }

        public string GetNoKeyString()
        {
            return strNoKey;
        }

        /// <summary>
        /// For an entry assembly file named ZoomCtrl.exe the value name read is "ZoomCtrl".
        /// </summary>
        public string GetStartupPathName()
        {
            return (string)Registry.GetValue(regStartupKey, GetExecName(), strNoKey);
        }

        public void SetStartupPathName()
        {
            var strExecPath = GetFullPathName();
            Registry.SetValue(regStartupKey, GetExecName(), strExecPath);
        }

        /// <summary>
        /// Opens the Run key for writing; DeleteValue throws when the named value does not exist.
        /// </summary>
        public void RemoveStartupPathName()
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(regStartupKeyAt, true))
            {
                registryKey.DeleteValue(GetExecName());
            }
        }

        public string GetSystemLocaleName()
        {
            return (string)Registry.GetValue(regLocaleNameKey, regLocaleNameValue, strDefLocaleName);
        }


        private string GetFullPathName()
        {
            return System.Reflection.Assembly.GetEntryAssembly().Location;
        }

        private string GetExecName()
        {
            return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location);
        }
    }
}
