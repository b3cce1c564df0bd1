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

                ipcHandler.ShutdownService();
                // Any exception here, including the process having already exited, ends the task
                // faulted. The continuation still runs and raises ServiceStopped.
                await Process.GetProcessById(_serviceProcessId).WaitForExitAsync();

            }

            _stopServiceTask = RunShutdownAsync().ContinueWith(task =>
            {
                _stopServiceTask = null;
                ServiceStopped?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// First asks the process to close, waits up to 5000 ms, then kills it. This blocks the
        /// caller until exit, and failures go to Error instead of propagating.
        /// </summary>
        private void Kill(object obj)
        {
            try
            {
                Process process = Process.GetProcessById(_serviceProcessId);
                process.CloseMainWindow();
                if (process.WaitForExit(5000) == false)
                    process.Kill();
                process.WaitForExit();
                ServiceStopped?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex, "En feil oppstod ved tvangsavslutting av service!"));
            }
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
