using System;
using System.Collections.Generic;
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
                frame.Continue = spinners.Count < 3;
            };
            var timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            timeout.Tick += (sender, e) => frame.Continue = false;
            timeout.Start();

            Assert.Equal(".", viewModel.Spinner);
            Dispatcher.PushFrame(frame);
            timeout.Stop();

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

            viewModel.KillCommand.Execute(null);

            Assert.Equal("En feil oppstod ved tvangsavslutting av service!", error?.ErrorMessage);
            Assert.False(stopped);
        }
    }
}
