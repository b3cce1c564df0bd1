// Stand-in for the maker's Fennotor.Sync library, which no package registry serves: the WCF
// contracts between the sync service and the tray, with only the members the tray calls.
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Fennotor.Sync
{
    [ServiceContract(CallbackContract = typeof(IFennotorSyncEvents))]
    public interface IFennotorSyncControl
    {
        /// <summary>
        /// Answers with the text it was sent.
        /// </summary>
        [OperationContract]
        string Ping(string text);

        [OperationContract]
        int GetProcessId();

        [OperationContract]
        SyncStatus GetSyncStatus();

        [OperationContract]
        SyncProgress GetSyncProgress();

        /// <summary>
        /// Sends the service's events to the caller's callback channel from now on.
        /// </summary>
        [OperationContract]
        void SubscribeEvents();

        [OperationContract]
        void StopTheService();
    }

    public interface IFennotorSyncEvents
    {
        [OperationContract(IsOneWay = true)]
        void StateChanged(SyncStateInfo stateInfo);

        [OperationContract(IsOneWay = true)]
        void StatusChanged(SyncStatusChange statusChange);

        [OperationContract(IsOneWay = true)]
        void Progress(SyncProgress progress);

        [OperationContract(IsOneWay = true)]
        void Message(string message);
    }

    public enum SyncState
    {
        Idle,
        Running,
    }

    [DataContract]
    public class SyncStateInfo
    {
        [DataMember]
        public SyncState State { get; set; }
        [DataMember]
        public string SyncTrayWinCaption { get; set; }
        [DataMember]
        public int ClientNo { get; set; }
        [DataMember]
        public int ClientYear { get; set; }
        [DataMember]
        public string SyncTrayBgImagePath { get; set; }
    }

    [DataContract]
    public class SyncStatus
    {
        [DataMember]
        public SyncState State { get; set; }
        [DataMember]
        public int CurrentStep { get; set; }
        [DataMember]
        public int StepCount { get; set; }
        [DataMember]
        public string StepDescription { get; set; }

        public SyncStatus(SyncState state, int currentStep, int stepCount, string stepDescription)
        {
            State = state;
            CurrentStep = currentStep;
            StepCount = stepCount;
            StepDescription = stepDescription;
        }
    }

    public enum SyncStatusChangeType
    {
        OverallStatus,
        StepChange,
        StepProgress,
        Complete,
    }

    [DataContract]
    public class SyncStatusChange
    {
        [DataMember]
        public SyncStatusChangeType Change { get; set; }
        [DataMember]
        public SyncStatus Status { get; set; }

        public SyncStatusChange(SyncStatusChangeType change, SyncStatus status)
        {
            Change = change;
            Status = status;
        }
    }

    [DataContract]
    public class SyncProgress
    {
        [DataMember]
        public int CurrentRecord { get; set; }
        [DataMember]
        public int RecordCount { get; set; }
        [DataMember]
        public string CurrentRecordKey { get; set; }

        /// <summary>
        /// Whole percent of the records done; 0 when there are no records.
        /// </summary>
        public int GetPercentComplete()
        {
            if (RecordCount <= 0)
                return 0;
            return CurrentRecord * 100 / RecordCount;
        }
    }
}
