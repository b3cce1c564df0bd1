/*
 * WPF window that shows one SyncTrayMessage, binding its controls to that object through the
 * DataContext set after InitializeComponent.
 */
using System.Windows;

namespace WeldaNix
{
    /// <summary>
    /// Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : Window
    {
        private readonly SyncTrayMessage _viewModel;

        public MessageView(SyncTrayMessage viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            DataContext = _viewModel;
        }
    }
}
