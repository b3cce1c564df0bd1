// Stand-in for the maker's Fennotor sync service, which can't be had: it hosts
// IFennotorSyncControl where the tray looks for it, and runs a sync for each line typed into its
// console instead of syncing anything.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using Fennotor.Sync;

namespace FennotorSyncService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class SyncService : IFennotorSyncControl
    {
        private const string Usage = "Usage: CAPTION CLIENTNO YEAR KEY... (for example: Lønn 12 2026 A1 A2 A3)";
        private readonly List<IFennotorSyncEvents> subscribers = new List<IFennotorSyncEvents>();
        private ServiceHost host;
        private SyncStatus status = new SyncStatus(SyncState.Idle, 0, 0, "");
        private SyncProgress progress = new SyncProgress();

        /// <summary>
        /// Listens on the same pipe that the tray computes: per user and session, or the system
        /// service's fixed pipe with --system.
        /// </summary>
        private static void Main(string[] args)
        {
            var address = "net.pipe://localhost/FennotorSyncControl";
            if (Array.IndexOf(args, "--system") < 0)
                address += $"_{Environment.UserName}_{Process.GetCurrentProcess().SessionId}";

            var service = new SyncService();
            service.host = new ServiceHost(service);
            service.host.AddServiceEndpoint(typeof(IFennotorSyncControl), new NetNamedPipeBinding(), address);
            service.host.Open();
            Console.WriteLine("Listening on " + address);
            Console.WriteLine(Usage);

            string line;
            while ((line = Console.ReadLine()) != null)
                service.RunSync(line);
            service.host.Close();
        }

        /// <summary>
        /// "Lønn 12 2026 A1 A2" runs a sync of the records A1 and A2 for client 12, year 2026, one
        /// record a second. Any other line is answered with the usage line.
        /// </summary>
        private void RunSync(string line)
        {
            var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int clientNo, clientYear;
            if (parts.Length < 4 || !int.TryParse(parts[1], out clientNo) || !int.TryParse(parts[2], out clientYear))
            {
                Console.WriteLine(Usage);
                return;
            }

            var stateInfo = new SyncStateInfo { State = SyncState.Running, SyncTrayWinCaption = parts[0], ClientNo = clientNo, ClientYear = clientYear };
            Send(events => events.StateChanged(stateInfo));
            SetStatus(SyncStatusChangeType.StepChange, new SyncStatus(SyncState.Running, 1, 1, "Synkroniserer poster"));

            var recordCount = parts.Length - 3;
            for (var record = 1; record <= recordCount; record++)
            {
                Thread.Sleep(1000);
                var key = parts[record + 2];
                var recordProgress = new SyncProgress { CurrentRecord = record, RecordCount = recordCount, CurrentRecordKey = key };
                progress = recordProgress;
                Send(events => events.Progress(recordProgress));
                Send(events => events.Message("Post " + key + " synkronisert."));
            }

            SetStatus(SyncStatusChangeType.Complete, new SyncStatus(SyncState.Idle, 1, 1, "Fullført."));
            stateInfo.State = SyncState.Idle;
            Send(events => events.StateChanged(stateInfo));
        }

        private void SetStatus(SyncStatusChangeType change, SyncStatus newStatus)
        {
            status = newStatus;
            Send(events => events.StatusChanged(new SyncStatusChange(change, newStatus)));
        }

        /// <summary>
        /// Sends to every subscriber; one whose channel fails is dropped.
        /// </summary>
        private void Send(Action<IFennotorSyncEvents> send)
        {
            lock (subscribers)
            {
                foreach (var subscriber in subscribers.ToArray())
                {
                    try
                    {
                        send(subscriber);
                    }
                    catch (Exception)
                    {
                        subscribers.Remove(subscriber);
                    }
                }
            }
        }

        public string Ping(string text)
        {
            return text;
        }

        public int GetProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        public SyncStatus GetSyncStatus()
        {
            return status;
        }

        public SyncProgress GetSyncProgress()
        {
            return progress;
        }

        public void SubscribeEvents()
        {
            var callback = OperationContext.Current.GetCallbackChannel<IFennotorSyncEvents>();
            lock (subscribers)
            {
                subscribers.Add(callback);
            }
        }

        /// <summary>
        /// Ends the process once the answer has gone out, so the tray's wait for it completes.
        /// </summary>
        public void StopTheService()
        {
            OperationContext.Current.OperationCompleted += (sender, args) =>
            {
                host.Abort();
                Environment.Exit(0);
            };
        }
    }
}
