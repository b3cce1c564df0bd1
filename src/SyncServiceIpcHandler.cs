/*
 * Manages the WCF named-pipe connection to the sync service. Connect first drops any earlier
 * factory and builds a duplex channel. It checks the channel with a ping, then reads the service's
 * process id, status and progress, raises these as StatusChanged and Progress, and only then
 * subscribes to callbacks. Listeners therefore get a starting snapshot before live events arrive.
 * Any failure in Connect disconnects and rethrows. ShutdownService and VerifyConnection use the
 * channel that Connect creates.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using Fennotor.Sync;

namespace WeldaNix
{
    /// <summary>
    /// Duplex named-pipe client. It is also the callback object, so service events arrive on the
    /// IFennotorSyncEvents methods and are re-raised as .NET events.
    /// </summary>
    public class SyncServiceIpcHandler : IFennotorSyncEvents
    {
        /// <summary>
        /// The factory that the channel below is created from. Disconnect closes it and clears it.
        /// </summary>
        private ChannelFactory<IFennotorSyncControl> _channelFactory;
        private IFennotorSyncControl _serviceControlChannel;
        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;


        /// <summary>
        /// Process id reported by the service during Connect. StoppingServiceViewModel uses it to
        /// wait for the service to exit or to kill it.
        /// </summary>
        public int ConnectedProcessId { get; private set; }
        /// <summary>
        /// Read when Connect builds the factory, so changing it has an effect only on the next
        /// Connect.
        /// </summary>
        public bool UseSystemService { get; set; }
        /// <summary>
        /// Reports only whether a factory exists, not whether the pipe is still alive.
        /// </summary>
        public bool IsConnected => _channelFactory != null;

        public SyncServiceIpcHandler()
        {
            UseSystemService = false;
        }

        private ChannelFactory<IFennotorSyncControl> CreateChannelFactory()
        {
            // The system service listens on one fixed pipe. Otherwise the pipe name carries user
            // and session, e.g. user X in session 2 gives FennotorSyncControl_X_2.
            if (UseSystemService)
                return new DuplexChannelFactory<IFennotorSyncControl>(
                    new InstanceContext(this),
                    new NetNamedPipeBinding(),
                    "net.pipe://localhost/FennotorSyncControl"
                    );


            // The user name and session id come from this process and must match the values the
            // per-user service uses to name its pipe.
            var username = Environment.UserName;
            var sessionId = Process.GetCurrentProcess().SessionId;

            return new DuplexChannelFactory<IFennotorSyncControl>(
                new InstanceContext(this),
                new NetNamedPipeBinding(),
                $"net.pipe://localhost/FennotorSyncControl_{username}_{sessionId}"
                );
        }

        public void Connect()
        {
            // Calling Disconnect first lets a repeated Connect replace the old factory instead of
            // leaking it.
            Disconnect();
            try
            {
                _channelFactory = CreateChannelFactory();
                _serviceControlChannel = _channelFactory.CreateChannel();
                ((IContextChannel)_serviceControlChannel).OperationTimeout = TimeSpan.FromMinutes(10);

                // The ping runs before any other call, and its recorded exception text goes into
                // the thrown message.
                if (!VerifyConnection())
                {
                    throw new Exception("Error connecting to sync service: " + verifyConnectionError);
                }

                ConnectedProcessId = _serviceControlChannel.GetProcessId();
                var status = _serviceControlChannel.GetSyncStatus();
                var progress = _serviceControlChannel.GetSyncProgress();
                // These events are raised synchronously on the thread that called Connect, before
                // SubscribeEvents, so the snapshot comes ahead of the service's own callbacks.
                StatusChanged?.Invoke(this, new StatusChangedEventArgs { StatusChange = new SyncStatusChange(SyncStatusChangeType.OverallStatus, status) });
                Progress?.Invoke(this, new ProgressEventArgs { Progress = progress });

                _serviceControlChannel.SubscribeEvents();
            }
            catch
            {
                // Clearing the factory before rethrowing leaves IsConnected false after a failed
                // Connect.
                Disconnect();
                throw;
            }
        }

        public void Disconnect()
        {
            try
            {
                // Closing a faulted factory throws CommunicationObjectFaultedException. Swallowing
                // it lets Disconnect still clear the factory.
                _channelFactory?.Close();
            }
            catch (CommunicationObjectFaultedException)
            {
                // No worries
            }
            _channelFactory = null;
        }

        /// <summary>
        /// The callbacks are implemented explicitly because public events of the same names exist
        /// on this class. Each callback only wraps its argument and re-raises it.
        /// </summary>
        void IFennotorSyncEvents.StateChanged(SyncStateInfo stateInfo)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs { StateInfo = stateInfo });
        }

        void IFennotorSyncEvents.StatusChanged(SyncStatusChange statusChange)
        {
            StatusChanged?.Invoke(this, new StatusChangedEventArgs { StatusChange = statusChange });
        }

        void IFennotorSyncEvents.Progress(SyncProgress progress)
        {
            Progress?.Invoke(this, new ProgressEventArgs { Progress = progress });
        }

        void IFennotorSyncEvents.Message(string message)
        {
            MessageReceived?.Invoke(this, new MessageReceivedEventArgs() { Message = message });
        }


        /// <summary>
        /// Holds the exception text from the last failed ping. A successful ping resets it to
        /// empty.
        /// </summary>
        private string verifyConnectionError = string.Empty;

        /// <summary>
        /// Returns true only when the service echoes the exact string sent. An exception is
        /// recorded and gives false. A different reply also gives false but leaves the recorded
        /// text as it was.
        /// </summary>
        public bool VerifyConnection()
        {
            try
            {
                if (_serviceControlChannel.Ping("Yo!") == "Yo!")
                {
                    verifyConnectionError = string.Empty;
                    return true;
                }
            }
            catch (Exception ex)
            {
                verifyConnectionError = ex.ToString();
            }
            return false;
        }

        /// <summary>
        /// Uses the channel from Connect, so Connect must have succeeded first.
        /// </summary>
        public void ShutdownService()
        {
            _serviceControlChannel.StopTheService();
        }
    }
}
