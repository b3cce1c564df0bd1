/*
 * Holds two tray options. They are loaded from the registry at construction, with a per-user value
 * overriding the machine-wide value and the machine-wide value overriding a built-in default.
 * Saving writes only to the current user's key. Each setter raises PropertyChanged only when the
 * value really changes.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace WeldaNix
{
    public class SyncTraySettings : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        private const string RegistryKeyPath = @"SOFTWARE\Fennotor AS\SyncTray";
        private const string AutoShowStatusWindowValueName = "AutoShowStatusWindow";
        private const string EnablePopupNotificationsValueName = "EnablePopupNotifications";
        private bool autoShowStatusWindow;
        private bool isPopupNotificationEnabled;

        public bool AutoShowStatusWindow
        {
            get
            {
                return autoShowStatusWindow;
            }
            set
            {
                if (autoShowStatusWindow == value)
                    return;
                autoShowStatusWindow = value;
                RaisePropertyChanged(PropertyChangedArgs.AutoShowStatusWindow);
            }
        }

        public bool IsPopupNotificationEnabled
        {
            get
            {
                return isPopupNotificationEnabled;
            }
            set
            {
                if (isPopupNotificationEnabled == value)
                    return;
                isPopupNotificationEnabled = value;
                RaisePropertyChanged(PropertyChangedArgs.IsPopupNotificationEnabled);
            }
        }

        public SyncTraySettings()
        {
            LoadSettings();
        }

        /// <summary>
        /// A missing value gives defaultValue. Any stored value other than a boxed integer 0 reads
        /// as true: DWORD 0 gives false, DWORD 2 gives true, and a string "0" is not an int, so it
        /// also gives true.
        /// </summary>
        bool GetBoolValue(RegistryKey registryKey, string valueName, bool defaultValue)
        {
            var value = registryKey.GetValue(valueName);

            if (value == null)
                return defaultValue;

            return !value.Equals(0);
        }
        public void LoadSettings()
        {
            // OpenSubKey returns null when the key does not exist, which is why each read below is
            // guarded.
            using (var machineRegistryKey = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            using (var userRegistryKey = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
            {
                // The default is false, then the machine value, then the user value. For example,
                // machine 1 and user 0 end as false, and machine 1 with no user value ends as
                // true.
                AutoShowStatusWindow = false;
                if (machineRegistryKey != null)
                    AutoShowStatusWindow = GetBoolValue(machineRegistryKey, AutoShowStatusWindowValueName, AutoShowStatusWindow);

                if (userRegistryKey != null)
                    AutoShowStatusWindow = GetBoolValue(userRegistryKey, AutoShowStatusWindowValueName, AutoShowStatusWindow);


                // The default is true, overridden in the same machine-then-user order.
                IsPopupNotificationEnabled = true;
                if (machineRegistryKey != null)
                    IsPopupNotificationEnabled = GetBoolValue(machineRegistryKey, EnablePopupNotificationsValueName, IsPopupNotificationEnabled);

                if (userRegistryKey != null)
                    IsPopupNotificationEnabled = GetBoolValue(userRegistryKey, EnablePopupNotificationsValueName, IsPopupNotificationEnabled);
            }
        }

        public void SaveSettings()
        {
            // CreateSubKey opens the user key or creates it. The int values are stored as DWORD 1
            // or 0, which GetBoolValue reads back. The machine key is never written.
            using (var userRegistryKey = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
            {
                userRegistryKey?.SetValue(AutoShowStatusWindowValueName, AutoShowStatusWindow ? 1 : 0);
                userRegistryKey?.SetValue(EnablePopupNotificationsValueName, IsPopupNotificationEnabled ? 1 : 0);
            }
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

    }
}
