/*
 * Code-behind that creates a StoppingServiceViewModel as its data context and passes on its
 * outcome. StopService hands the IPC handler to the view model to request a graceful shutdown. The
 * view model's ServiceStopped is re-raised with this view as sender, and its errors are shown in a
 * message box together with the exception text.
 */
using System;
using System.Windows;

namespace WeldaNix.Views
{
    public partial class StoppingServiceView 
    {
        private readonly StoppingServiceViewModel _viewModel;

        public event EventHandler ServiceStopped;

        public StoppingServiceView()
        {
            InitializeComponent();
            _viewModel = new StoppingServiceViewModel();
            _viewModel.ServiceStopped += _viewModel_ServiceStopped;
            _viewModel.Error += _viewModel_Error;
            DataContext = _viewModel;
        }

        public void StopService(SyncServiceIpcHandler ipcHandler)
        {
            _viewModel.RequestShutdown(ipcHandler);
        }

        private void _viewModel_ServiceStopped(object sender, EventArgs e)
        {
            ServiceStopped?.Invoke(this, e);
        }

        private void _viewModel_Error(object sender, StoppingServiceViewModel.ErrorEventArgs e)
        {
            MessageBox.Show(e.ErrorMessage + "\n" + e.Exception, 
                "Noe gikk galt", 
                MessageBoxButton.OK, 
                MessageBoxImage.Error);
        }
    }
}
