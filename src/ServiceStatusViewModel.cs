/*
 * Holds the state the status window binds to: the current sync type, client, status, record,
 * progress percentage, the message list and the selected message. Each setter compares with the
 * stored value and raises PropertyChanged only on a real change, passing a shared event-args
 * instance from PropertyChangedArgs. AutoStart mirrors a value under the current user's Run
 * registry key: the constructor reads it once, and setting the property writes or deletes that
 * value after raising the change. AutoShowStatusWindow and IsPopupNotificationEnabled keep no
 * field of their own and read and write the SyncTraySettings instance given to the constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using System.Diagnostics;
using System;

namespace WeldaNix
{
    public class ServiceStatusViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string type;
        private string client;
        private string status;
        private string record;
        private int percentComplete;
        private ObservableCollection<SyncTrayMessage> messages;
        private SyncTrayMessage selectedMessage;
        private bool _autoStart;
        private readonly SyncTraySettings settings;
        /// <summary>
        /// Full path of the running process's main module. It is the value written under Run and
        /// the value an existing entry must match.
        /// </summary>
        private static readonly string MyExecutablePath = Process.GetCurrentProcess().MainModule.FileName;
        /// <summary>
        /// Returns true only when the Run value exists and equals this executable's path. The
        /// comparison is ordinal and case-sensitive, so an entry that points at another copy or
        /// differs only in letter case counts as disabled.
        /// </summary>
        private bool IsAutoStartEnabled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                var value = key.GetValue(RunValueName);

                return value != null && value.Equals(MyExecutablePath);
            }
        }
        /// <summary>
        /// Value name under the Run key, shared by the read, the write and the delete.
        /// </summary>
        private const string RunValueName = "WeldaNix";


        /// <summary>
        /// True writes this executable's path, replacing any path already stored under the same
        /// name. False removes the value.
        /// </summary>
        private void SetAutoStart(bool state)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run",true))
            {
                if (state)
                    key.SetValue(RunValueName, MyExecutablePath);
                else
                {
                    // DeleteValue throws ArgumentException when the value does not exist. Catching
                    // it makes disabling an already-absent entry a no-op.
                    try
                    {
                        key.DeleteValue(RunValueName);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }
        public ServiceStatusViewModel(SyncTraySettings settings)
        {
            this.settings = settings;
            // The collection has to exist before ServiceStatusWindow.ViewModel is assigned,
            // because that setter subscribes to Messages.CollectionChanged straight away.
            Messages = new ObservableCollection<SyncTrayMessage>();
            // The registry is read only here. Later outside changes to the Run entry are not
            // picked up by the property.
            _autoStart = IsAutoStartEnabled();
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                // Ordinal comparison, so a change in letter case alone counts as a change and
                // raises the event.
                if (string.Equals(type, value, StringComparison.Ordinal))
                    return;
                type = value;
                RaisePropertyChanged(PropertyChangedArgs.Type);
            }
        }
        public string Client
        {
            get
            {
                return client;
            }
            set
            {
                if (string.Equals(client, value, StringComparison.Ordinal))
                    return;
                client = value;
                RaisePropertyChanged(PropertyChangedArgs.Client);
            }
        }
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                if (string.Equals(status, value, StringComparison.Ordinal))
                    return;
                status = value;
                RaisePropertyChanged(PropertyChangedArgs.Status);
            }
        }
        public string Record
        {
            get { return record; }
            set
            {
                if (string.Equals(record, value, StringComparison.Ordinal))
                    return;
                record = value;
                RaisePropertyChanged(PropertyChangedArgs.Record);
            }
        }
        public int PercentComplete
        {
            get { return percentComplete; }
            set
            {
                if (percentComplete == value)
                    return;
                percentComplete = value;
                RaisePropertyChanged(PropertyChangedArgs.PercentComplete);
            }
        }
        public ObservableCollection<SyncTrayMessage> Messages
        {
            get { return messages; }
            set
            {
                // This is a reference comparison, and it raises the event only for a different
                // collection instance. ServiceStatusWindow hooks CollectionChanged only on the
                // collection present when its ViewModel property is set.
                if (Equals(Messages, value))
                    return;
                messages = value;
                RaisePropertyChanged(PropertyChangedArgs.Messages);
            }
        }
        public SyncTrayMessage SelectedMessage
        {
            get { return selectedMessage; }
            set
            {
                if (Equals(selectedMessage, value))
                    return;
                selectedMessage = value;
                RaisePropertyChanged(PropertyChangedArgs.SelectedMessage);
            }
        }
        public bool AutoStart
        {
            get
            {
                return _autoStart;
            }
            set
            {
                // The field changes and the notification goes out before the registry write. If
                // SetAutoStart throws, _autoStart already holds the new value.
                if (value == _autoStart) return;
                _autoStart = value;
                RaisePropertyChanged(PropertyChangedArgs.AutoStart);
                SetAutoStart(_autoStart);
            }
        }

        public bool AutoShowStatusWindow
        {
            get
            {
                return settings.AutoShowStatusWindow;
            }
            set
            {
                // The comparison goes through the getter, so it is made against the value
                // currently held in settings. The settings object also raises its own
                // PropertyChanged when it is assigned.
                if (AutoShowStatusWindow == value)
                    return;
                settings.AutoShowStatusWindow = value;
                RaisePropertyChanged(PropertyChangedArgs.AutoShowStatusWindow);
            }
        }

        public bool IsPopupNotificationEnabled
        {
            get
            {
                return settings.IsPopupNotificationEnabled;
            }
            set
            {
                if (IsPopupNotificationEnabled == value)
                    return;
                settings.IsPopupNotificationEnabled = value;
                RaisePropertyChanged(PropertyChangedArgs.IsPopupNotificationEnabled);
            }
        }

        /// <summary>
        /// The null-conditional invoke makes raising safe while nothing is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
