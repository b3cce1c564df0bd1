/*
 * Event argument classes that SyncServiceIpcHandler uses to re-raise the sync service's state,
 * status, progress and message callbacks as .NET events, each carrying one payload property.
 */
using System;
using Fennotor.Sync;

namespace WeldaNix
{
    public class StateChangedEventArgs : EventArgs
    {
        public SyncStateInfo StateInfo { get; set; }
    }
    public class StatusChangedEventArgs : EventArgs
    {
        public SyncStatusChange StatusChange { get; set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public SyncProgress Progress { get; set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
