using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using WeldaNix.Extensions;
using Fennotor.Common.Utils.WPF;

namespace WeldaNix.Views
{
    public class StoppingServiceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The spinner cycles through one, two and three dots, one step per timer tick.
        /// </summary>
        private static readonly string[] SpinnerValues = { ".", "..", "..." };

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ServiceStopped;
        public event EventHandler<ErrorEventArgs> Error;
        private readonly DispatcherTimer _dotTimer;

        private int _serviceProcessId;
        private Task _stopServiceTask;
        private int spinnerIndex;
        private int SpinnerIndex
        {
            get
            {
                return spinnerIndex;
            }
            set
            {
                if (spinnerIndex == value)
                    return;
                spinnerIndex = value;
                RaisePropertyChanged(PropertyChangedArgs.Spinner);
                RaisePropertyChanged(PropertyChangedArgs.SpinnerIndex);
            }
        }
        public string Spinner => SpinnerValues[SpinnerIndex];

        public StoppingServiceViewModel()
        {
            KillCommand = new DelegateCommand(Kill, CanKill);
            // A DispatcherTimer ticks on the thread that created it. Background priority lets
            // higher-priority UI work run first.
            _dotTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _dotTimer.Tick += _dotTimer_Tick;
            _dotTimer.Start();
        }


        public ICommand KillCommand { get; }

        public class ErrorEventArgs
        {
            public Exception Exception { get; }
            public string ErrorMessage { get; }
            public ErrorEventArgs(Exception exception, string errorMessage)
            {
                Exception = exception;
                ErrorMessage = errorMessage;
            }
        }

        private bool CanKill(object arg)
        {
            return true;
        }

        public void RequestShutdown(SyncServiceIpcHandler ipcHandler)
        {
            // Only one shutdown runs at a time, and calls made while it runs are ignored.
            if (_stopServiceTask != null)
                return;

            // Kill uses this id, so it only targets the service after RequestShutdown has run.
            _serviceProcessId = ipcHandler.ConnectedProcessId;

            async Task RunShutdownAsync()
            {
                // A failed request goes to Error, and the wait below still tells whether the
                // service has stopped. Kill remains for a service that keeps running.
                try
                {
                    ipcHandler.ShutdownService();
                }
                catch (Exception ex)
                {
                    Error?.Invoke(this, new ErrorEventArgs(ex, "En feil oppstod ved stopping av service!"));
                }
                // Any exception here, such as the process having already exited, ends the task
                // faulted. The continuation still runs and raises ServiceStopped.
                using (var process = Process.GetProcessById(_serviceProcessId))
                {
                    await process.WaitForExitAsync();
                }
            }

            // The continuation is posted to the caller's (UI) thread, so subscribers may touch
            // windows, and it runs only after the task is stored here.
            _stopServiceTask = RunShutdownAsync().ContinueWith(task =>
            {
                _stopServiceTask = null;
                RaiseServiceStopped();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// First asks the process to close, waits up to 5000 ms, then kills it. This blocks the
        /// caller until exit, and failures go to Error instead of propagating.
        /// </summary>
        private void Kill(object obj)
        {
            try
            {
                using (Process process = Process.GetProcessById(_serviceProcessId))
                {
                    process.CloseMainWindow();
                    if (process.WaitForExit(5000) == false)
                        process.Kill();
                    process.WaitForExit();
                }
                RaiseServiceStopped();
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex, "En feil oppstod ved tvangsavslutting av service!"));
            }
        }

        /// <summary>
        /// Raised once, by whichever of the graceful stop and Kill sees the service end first. The
        /// spinner stops with it, so a stopped timer tells that it has been raised.
        /// </summary>
        private void RaiseServiceStopped()
        {
            if (!_dotTimer.IsEnabled)
                return;
            _dotTimer.Stop();
            ServiceStopped?.Invoke(this, EventArgs.Empty);
        }


        private void _dotTimer_Tick(object sender, EventArgs e)
        {
            var nextindex = SpinnerIndex + 1;

            // Wraps the index 0 → 1 → 2 → 0.
            if (nextindex > SpinnerValues.Length - 1)
                nextindex = 0;
            SpinnerIndex = nextindex;
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
