/*
 * Runs the sync tray: a hidden form that owns the tray icon and menu, connects to the sync service
 * through SyncServiceIpcHandler, and turns its state, status, progress and message events into
 * updates on one ServiceStatusViewModel shared by the popup and status windows. It also hosts a
 * named-pipe endpoint for IWeldaNixIpc so a second launch can ask this instance to show its status
 * window. Three WinForms timers drive the rest: a 5-second check that reconnects or relaunches a
 * local service, a 4-second fade after each sync ends, and a 2-second delay that batches settings
 * saves.
 */
using Fennotor.Sync;
using WeldaNix.Properties;
using WeldaNix.Views;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

namespace WeldaNix
{
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public partial class Form1 : Form, IWeldaNixIpc
    {
        /// <summary>
        /// Created in the constructor, which rethrows if that fails, so the other members use it
        /// without null checks.
        /// </summary>
        private readonly SyncServiceIpcHandler ipcHandler;
        private readonly SyncTraySettings settings = new SyncTraySettings();
        private readonly System.Windows.Forms.Timer saveSettingsTimer = new System.Windows.Forms.Timer { Interval = 2000 };
        /// <summary>
        /// From Form1_Load on, ticks every 5 seconds to verify the connection and call
        /// ConnectService when it is gone.
        /// </summary>
        private readonly System.Windows.Forms.Timer _connectTimer = new System.Windows.Forms.Timer { Interval = 5000 };
        /// <summary>
        /// Started when a sync goes idle; its tick 4 seconds later hides the popup and refreshes
        /// the icon.
        /// </summary>
        private readonly System.Windows.Forms.Timer _fadeTimer = new System.Windows.Forms.Timer { Interval = 4000 };
        private ServiceStatusViewModel ViewModel;
        private bool _isSyncing;
        /// <summary>
        /// Set by every IPC event handler and cleared by _connectTimer_Tick, so a tick that follows
        /// recent traffic skips the VerifyConnection round trip.
        /// </summary>
        private bool _seenConnectionActivitySinceLastCheck = false;
        /// <summary>
        /// From the system option; when true the tray never launches FennotorSyncService.exe
        /// itself.
        /// </summary>
        private bool _useSystemService;
        /// <summary>
        /// True once this form has launched the service process; from then on, failed connects are
        /// logged in local mode too.
        /// </summary>
        private bool _hasStartedService = false;
        /// <summary>
        /// Non-null while a stop request is in progress, so StopSyncService returns early and only
        /// one stop runs at a time.
        /// </summary>
        private StoppingServiceView _stoppingServiceView;
        private bool showStatusWindow;
        private ServiceStatusPopupWindow PopupWindow;
        /// <summary>
        /// UTC time of the last Idle state; UpdateTrayIcon shows green for 3 seconds after it.
        /// </summary>
        private DateTimeOffset _lastSyncCompletedAt;
        /// <summary>
        /// Set by a user stop; blocks StartSyncService, including the relaunch from ConnectService,
        /// until the Start menu item clears it.
        /// </summary>
        private bool _syncServiceStoppedByUser;
        private ServiceStatusWindow StatusWindow;

        /// <summary>
        /// The view model and popup are built before the IPC handlers are attached, since every
        /// handler writes to them; a failure creating the IPC handler or opening the host is shown
        /// and rethrown, so Program reports it and no form runs.
        /// </summary>
        public Form1(bool show, bool useSystemService)
        {
            showStatusWindow = show;
            _useSystemService = useSystemService;
            InitializeComponent();
            ViewModel = new ServiceStatusViewModel(settings);
            PopupWindow = new ServiceStatusPopupWindow(ViewModel);

            // The timer is used to batch up multiple changes to settings and save only the last one.
            saveSettingsTimer.Tick += SaveSettingsTimer_Tick;
            settings.PropertyChanged += Settings_PropertyChanged;

            // Start the connection between this application and the service provider.
            try
            {
                ipcHandler = new SyncServiceIpcHandler();
                // Set before any Connect call, the first of which happens in Form1_Load.
                ipcHandler.UseSystemService = _useSystemService;
                ipcHandler.StateChanged += IpcHandler_StateChanged;
                ipcHandler.StatusChanged += IpcHandler_StatusChanged;
                ipcHandler.Progress += IpcHandler_Progress;
                ipcHandler.MessageReceived += IpcHandler_MessageReceived;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error starting sync service IPC handler: " + ex.ToString(), "Error starting sync service IPC handler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }

            // Start the connection for other instances of this tray application.
            try
            {
                var ipcEndpointProvider = new IpcEndpointProvider();
                var ipcTrayEndpoint = ipcEndpointProvider.GetIpcEndpoint();

                // Hosting the form instance itself needs InstanceContextMode.Single; because the
                // host is opened on the UI thread, WCF by default dispatches incoming calls
                // through that thread's synchronization context.
                ServiceHost sh = new ServiceHost(this);

                // Rejects any caller whose Windows account differs from the one running this
                // process.
                var authorizationManager = new CurrentUserOnlyAuthorizationManager();

                sh.Authorization.ServiceAuthorizationManager = authorizationManager;
                // The address holds user name and session id, matching what Program computes for a
                // second launch in the same session.
                sh.AddServiceEndpoint(typeof(IWeldaNixIpc), new NetNamedPipeBinding(), ipcTrayEndpoint);
                sh.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error starting WeldaNixIpc service host: " + ex.ToString(), "Error starting WeldaNixIpc service host", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
        }

        private void UpdateSeenConnectionActivity()
        {
            _seenConnectionActivitySinceLastCheck = true;
        }

        private void IpcHandler_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            UpdateSeenConnectionActivity();
            AddMessage(e.Message);
        }

        private void IpcHandler_Progress(object sender, ProgressEventArgs e)
        {
            var progress = e.Progress;
            UpdateSeenConnectionActivity();
            SetProgress(progress.GetPercentComplete());
            // CurrentRecord 0 clears the line; otherwise it reads, e.g., "5 av 120: " followed by
            // the record key.
            if (progress.CurrentRecord > 0)
            {
                ViewModel.Record = progress.CurrentRecord + " av " + progress.RecordCount + ": " + progress.CurrentRecordKey;
            }
            else
            {
                ViewModel.Record = "";
            }
        }

        private void IpcHandler_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            var change = e.StatusChange;
            UpdateSeenConnectionActivity();
            var status = change.Status;
            SetStatus(status);
            switch (change.Change)
            {
                case SyncStatusChangeType.StepChange:
                    // Steps without a description add no message; step 2 of 5 described as
                    // "Laster" gives "Step (2 of 5): Laster".
                    if (!string.IsNullOrEmpty(status.StepDescription))
                    {
                        AddMessage(string.Format("Step ({0} of {1}): {2}", status.CurrentStep, status.StepCount, status.StepDescription));
                    }

                    break;
                case SyncStatusChangeType.StepProgress:
                    // The float cast avoids integer division, which would give 0 for every step
                    // below the count. Example: step 3 of 8 gives 37.5, truncated to 37.
                    SetProgress((int)(((float)status.CurrentStep / status.StepCount) * 100));
                    break;
                case SyncStatusChangeType.Complete:
                    SetProgress(100);
                    break;
            }
        }

        private void IpcHandler_StateChanged(object sender, StateChangedEventArgs e)
        {
            UpdateSeenConnectionActivity();
            var syncStateInfo = e.StateInfo;
            var newState = syncStateInfo.State;
            // Only Running and Idle change state here; any other state just refreshes the icon
            // below.
            switch (newState)
            {
                case SyncState.Running:
                    _isSyncing = true;
                    AddMessage(syncStateInfo.SyncTrayWinCaption + " synk startet. Klient " + syncStateInfo.ClientNo + " år " + syncStateInfo.ClientYear + ".");
                    PopupWindow.ChangeBgImage(syncStateInfo.SyncTrayBgImagePath);
                    ViewModel.Type = syncStateInfo.SyncTrayWinCaption;
                    ViewModel.Client = "Klient " + syncStateInfo.ClientNo + " år " + syncStateInfo.ClientYear;
                    if (settings.IsPopupNotificationEnabled)
                    {
                        ShowPopupWindow();
                    }

                    break;
                case SyncState.Idle:
                    _isSyncing = false;
                    // Stamped before UpdateTrayIcon runs at the end, so the icon turns green; the
                    // fade tick 4 seconds later falls outside the 3-second window and switches it
                    // to neutral.
                    _lastSyncCompletedAt = DateTimeOffset.UtcNow;
                    SetStatus(new SyncStatus(newState, 0, 0, "Fullført."));
                    _fadeTimer.Start();
                    ViewModel.Type = "";
                    ViewModel.Client = "";
                    ViewModel.Status = "";
                    ViewModel.Record = "";
                    AddMessage(syncStateInfo.SyncTrayWinCaption + " synk ferdig.");
                    break;
            }

            UpdateTrayIcon();
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            // Restarting on each change delays the save until 2 seconds after the last one;
            // changes at 0 s and 1.5 s give a single save at 3.5 s.
            saveSettingsTimer.Stop();
            saveSettingsTimer.Start();
        }

        private void SaveSettingsTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as System.Windows.Forms.Timer;
            // Stopping makes each burst save once instead of every 2 seconds.
            timer.Stop();
            settings.SaveSettings();
        }

        private void StatusClosedEvent(object sender, EventArgs e)
        {
            Close();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Set first, so the tray shows red until a connect succeeds.
            UpdateTrayIcon();
            _fadeTimer.Tick += _fadeTimer_Tick;

            if (showStatusWindow || settings.AutoShowStatusWindow)
            {
                ShowStatusWindow();
            }

            // One immediate attempt; the 5-second timer retries after that.
            ConnectService();
            _connectTimer.Tick += _connectTimer_Tick;
            _connectTimer.Start();
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Hiding on Shown keeps this borderless form off screen, since Application.Run shows
            // its main form.
            this.Hide();
        }

        /// <summary>
        /// Returns true after a successful Connect. On failure, the message is logged only in
        /// system mode or after this form has launched the service, and in local mode
        /// StartSyncService is tried, which does nothing after a user stop.
        /// </summary>
        private bool ConnectService()
        {
            try
            {
                ipcHandler.Connect();
                AddMessage("Connected to service.");
                UpdateTrayIcon();
            }
            catch
            {
                if (_useSystemService || _hasStartedService)
                {
                    AddMessage("Could not connect to service.");
                }

                if (!_useSystemService)
                {
                    StartSyncService();
                }

                return false;
            }

            return true;
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsmiStopService_Click(object sender, EventArgs e)
        {
            StopSyncService();
        }

        private void tsmiStatus_Click(object sender, EventArgs e)
        {
            ShowStatusWindow();
        }

        private void ShowStatusWindow()
        {

            // One window at a time: the Closed handler clears the field, so the next call builds a
            // fresh window on the same view model.
            if (StatusWindow is null)
            {
                StatusWindow = new ServiceStatusWindow
                {
                    ViewModel = ViewModel,
                };

                StatusWindow.Closed += (sender, args) => StatusWindow = null;
            }

            StatusWindow.Show();
            // A minimized window is restored before Activate so it actually comes to the front.
            if (StatusWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                StatusWindow.WindowState = System.Windows.WindowState.Normal;
            }

            StatusWindow.Activate();
        }

        private void SetStatus(SyncStatus status)
        {
            ViewModel.Status = status.StepDescription;
        }

        private void SetProgress(int percentComplete)
        {
            ViewModel.PercentComplete = percentComplete;
        }

        private void AddMessage(string message)
        {
            // Drops the oldest entry once 10,000 are held, so the 10,001st message evicts the
            // first.
            if (ViewModel.Messages.Count >= 10000)
            {
                ViewModel.Messages.RemoveAt(0);
            }

            ViewModel.Messages.Add(new SyncTrayMessage
            {
                Message = message,
                Timestamp = DateTimeOffset.Now,
            });
        }

        /// <summary>
        /// If events arrived since the last tick, only the flag is cleared. If connected but quiet,
        /// VerifyConnection probes; failing that, the loss is logged and the icon turns red. A
        /// handler that was not connected goes straight to ConnectService.
        /// </summary>
        private void _connectTimer_Tick(object sender, EventArgs e)
        {
            if (ipcHandler.IsConnected)
            {
                if (_seenConnectionActivitySinceLastCheck)
                {
                    _seenConnectionActivitySinceLastCheck = false;
                    return;
                }

                if (ipcHandler.VerifyConnection())
                {
                    return;
                }

                AddMessage("Lost connection with the service. Trying to reconnect.");
                UpdateTrayIcon();
            }

            ConnectService();
        }

        private void ShowPopupWindow()
        {
            PopupWindow.FancyShow();
            // Placed after FancyShow at the bottom-right of the primary screen's working area; a
            // 1920x1040 area and a 300x100 popup give Left 1620, Top 940.
            PopupWindow.Left = Screen.PrimaryScreen.WorkingArea.Width - PopupWindow.Width;
            PopupWindow.Top = Screen.PrimaryScreen.WorkingArea.Height - PopupWindow.Height;
        }

        private void HidePopupWindow()
        {
            PopupWindow.FancyHide();
        }

        private void testToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowPopupWindow();
        }

        private void NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // Left mouse button only.
            if (e.Button == MouseButtons.Left)
            {
                // Toggles the popup; right clicks are left to the context menu.
                if (PopupWindow.IsVisible)
                {
                    HidePopupWindow();
                }
                else
                {
                    ShowPopupWindow();
                }
            }
        }

        private void _fadeTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each Idle state produce one fade.
            _fadeTimer.Stop();
            UpdateTrayIcon();
            HidePopupWindow();
        }

        private void tsmiServiceStart_Click(object sender, EventArgs e)
        {
            _syncServiceStoppedByUser = false;
            StartSyncService();
        }

        private void tsmiServiceStop_Click(object sender, EventArgs e)
        {
            StopSyncService();
        }

        /// <summary>
        /// Launches FennotorSyncService.exe from this assembly's folder unless a user stop holds;
        /// on success it swaps the Start and Stop items and marks the service as launched. Errors
        /// are logged, not rethrown, so later ticks keep retrying.
        /// </summary>
        private void StartSyncService()
        {
            if (_syncServiceStoppedByUser)
            {
                return;
            }

            try
            {
                var currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var exePath = Path.Combine(currentFolder, "FennotorSyncService.exe");
                System.Diagnostics.Process.Start(exePath);
                AddMessage("Sync service started. No problems detected.");
                tsmiServiceStart.Visible = false;
                tsmiServiceStop.Visible = true;
                _syncServiceStoppedByUser = false;
                _hasStartedService = true;
            }
            catch (Exception ex)
            {
                AddMessage("Sync service start failed with error:");
                AddMessage(ex.ToString());
            }
        }

        private void StopSyncService()
        {
            if (_stoppingServiceView != null)
            {
                return;
            }

            // Set before the connection check, so even when no service answers, automatic
            // relaunches stay off until Start is chosen.
            _syncServiceStoppedByUser = true;

            if (!ipcHandler.VerifyConnection())
            {
                AddMessage("Not connected to a service. Cannot send shutdown request.");
                return;
            }

            _stoppingServiceView = new StoppingServiceView();
            _stoppingServiceView.ServiceStopped += _stoppingServiceView_ServiceStopped;

            _stoppingServiceView.Show();
            // Completion comes back through ServiceStopped, whose handler finishes the cleanup.
            _stoppingServiceView.StopService(ipcHandler);
        }

        private void _stoppingServiceView_ServiceStopped(object sender, EventArgs e)
        {
            // Invoke runs the cleanup on the UI thread, which owns the window, the menu items and
            // the view model.
            Invoke(new Action(() =>
            {
                _stoppingServiceView.Close();
                _stoppingServiceView = null;
                // A later connect attempt in local mode does not relaunch the service while the
                // user-stop flag is set.
                ipcHandler.Disconnect();
                AddMessage("Service stopped.");
                tsmiServiceStart.Visible = true;
                tsmiServiceStop.Visible = false;
            }));
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Picks the icon by priority: red when disconnected, blue while syncing, green within 3
        /// seconds of the last Idle, neutral otherwise; connected, idle and 1 second after a sync
        /// gives green.
        /// </summary>
        private void UpdateTrayIcon()
        {
            var previousIcon = NotifyIcon.Icon;
            if (!ipcHandler.IsConnected)
            {
                NotifyIcon.Icon = System.Drawing.Icon.FromHandle(Resources.sync_sys_tray_red.GetHicon());
            }
            else if (_isSyncing)
            {
                NotifyIcon.Icon = System.Drawing.Icon.FromHandle(Resources.sync_sys_tray_blue.GetHicon());
            }
            else if ((DateTimeOffset.UtcNow - _lastSyncCompletedAt) < TimeSpan.FromSeconds(3))
            {
                NotifyIcon.Icon = System.Drawing.Icon.FromHandle(Resources.sync_sys_tray_green.GetHicon());
            }
            else
            {
                NotifyIcon.Icon = System.Drawing.Icon.FromHandle(Resources.sync_sys_tray_neutral.GetHicon());
            }

            // An icon from FromHandle does not own the handle that GetHicon made, so the replaced
            // one's handle is destroyed here.
            if (previousIcon != null)
            {
                DestroyIcon(previousIcon.Handle);
            }
        }

        /// <summary>
        /// Called over the pipe by a second launch; shows the status window only when
        /// AutoShowStatusWindow is set.
        /// </summary>
        void IWeldaNixIpc.StartNewInstance()
        {
            if (settings.AutoShowStatusWindow)
            {
                ShowStatusWindow();
            }
        }

        /// <summary>
        /// Called by a second launch run with the show option.
        /// </summary>
        void IWeldaNixIpc.ShowStatusView()
        {
            ShowStatusWindow();
        }
    }
}
