/*
 * A single message row for the status window's grid, holding its text and timestamp and raising
 * PropertyChanged only when a setter receives a different value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace WeldaNix
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class SyncTrayMessage : INotifyPropertyChanged
    {
        private string message;
        private DateTimeOffset timestamp;

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                // Ordinal comparison, so a change in letter case alone counts as a change.
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;
                message = value;
                RaisePropertyChanged(PropertyChangedArgs.Message);
            }
        }
        public DateTimeOffset Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                // DateTimeOffset.Equals compares instants. The same moment with a different offset
                // counts as unchanged, and the old offset is kept.
                if (DateTimeOffset.Equals(timestamp, value))
                    return;
                timestamp = value;
                RaisePropertyChanged(PropertyChangedArgs.Timestamp);
            }
        }

        public SyncTrayMessage()
        {
        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
