/*
 * Tests the stop dialog's view model by pumping a WPF Dispatcher by hand with DispatcherFrame,
 * because a test thread has no message loop. Each wait is bounded by a DispatcherTimer that ends
 * the frame. The tests cover the spinner animation, a kill with no service process, and that
 * ServiceStopped arrives once, on the caller's thread, whether the process ends by itself or is
 * killed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using WeldaNix.Views;
using Xunit;

namespace WeldaNix.Tests
{
    public class StoppingServiceViewModelTests
    {
        [Fact]
        public void Spinner_StepsEachTickAndWraps()
        {
            var viewModel = new StoppingServiceViewModel();
            var spinners = new List<string>();
            var frame = new DispatcherFrame();
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != "Spinner")
                    return;
                spinners.Add(viewModel.Spinner);
                // Setting Continue to false makes PushFrame return. For example, after the third
                // change Count is 3, and 3 < 3 is false.
                frame.Continue = spinners.Count < 3;
            };
            // This limits the wait to ten seconds, so a spinner that never ticks fails the
            // assertion instead of hanging.
            var timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            timeout.Tick += (sender, e) => frame.Continue = false;
            timeout.Start();

            Assert.Equal(".", viewModel.Spinner);
            Dispatcher.PushFrame(frame);
            timeout.Stop();

            // It starts at "." and then cycles through "..", "..." and back to ".", so it wraps
            // after three dots.
            Assert.Equal(new[] { "..", "...", "." }, spinners);
        }

        [Fact]
        public void KillCommand_ReportsThroughErrorWhenNoServiceProcessIsFound()
        {
            var viewModel = new StoppingServiceViewModel();
            StoppingServiceViewModel.ErrorEventArgs error = null;
            var stopped = false;
            viewModel.Error += (sender, e) => error = e;
            viewModel.ServiceStopped += (sender, e) => stopped = true;

            // RequestShutdown was never called, so the view model has no process to end.
            viewModel.KillCommand.Execute(null);

            // The ?. makes a missing Error event fail as a mismatch instead of a
            // NullReferenceException.
            Assert.Equal("En feil oppstod ved tvangsavslutting av service!", error?.ErrorMessage);
            Assert.False(stopped);
        }

        [Fact]
        public void ServiceStopped_IsRaisedOnceOnTheCallersThread()
        {
            var previous = SynchronizationContext.Current;
            // This installs a context that posts to this thread's dispatcher, so continuations
            // captured on the caller's context come back to the test thread.
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext());
            try
            {
                // A one-element array matched against the recorded list proves that ServiceStopped
                // was raised exactly once.
                var callersThread = new[] { Thread.CurrentThread.ManagedThreadId };
                // The service ends by itself, as after its shutdown request.
                Assert.Equal(callersThread, StopService(kill: false));
                // Kill while the shutdown still waits for the same end.
                Assert.Equal(callersThread, StopService(kill: true));
            }
            finally
            {
                // This restores the previous context, so later tests on this thread are
                // unaffected.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Stops a process that ends after a second, and gives the dispatcher time to run every
        /// continuation. Returns the threads that ServiceStopped came on.
        /// </summary>
        private static List<int> StopService(bool kill)
        {
            // The sleep command stands in for the service: a real process that exits after one
            // second.
            var service = Process.Start("sleep", "1");
            // Not connected: the shutdown request fails, and the process end still counts.
            var ipcHandler = new SyncServiceIpcHandler();
            // Reflection makes the handler report the sleep process's id as the connected service.
            typeof(SyncServiceIpcHandler).GetProperty("ConnectedProcessId").SetValue(ipcHandler, service.Id);
            var viewModel = new StoppingServiceViewModel();
            var stoppedOnThreads = new List<int>();
            viewModel.ServiceStopped += (sender, e) => stoppedOnThreads.Add(Thread.CurrentThread.ManagedThreadId);

            viewModel.RequestShutdown(ipcHandler);
            // The kill comes at once, while the shutdown request still waits for the same process,
            // so two paths end the same process.
            if (kill)
                viewModel.KillCommand.Execute(null);
            var frame = new DispatcherFrame();
            // Two seconds covers the one-second sleep plus the posted continuations.
            var wait = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            wait.Tick += (sender, e) => frame.Continue = false;
            wait.Start();
            Dispatcher.PushFrame(frame);
            wait.Stop();
            return stoppedOnThreads;
        }

        /// <summary>
        /// Posts to this thread's dispatcher, as the UI thread's context does; Mono's
        /// DispatcherSynchronizationContext is not implemented.
        /// </summary>
        private sealed class DispatcherContext : SynchronizationContext
        {
            /// <summary>
            /// This is captured at construction, so posts go to the dispatcher of the thread that
            /// built the context.
            /// </summary>
            private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

            public override void Post(SendOrPostCallback d, object state)
            {
                // BeginInvoke queues the callback, so it runs only while the test pumps a frame on
                // that thread.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, d, state);
            }
        }
    }
}
