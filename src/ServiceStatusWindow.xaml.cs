/*
 * Code-behind for the status window. It binds the window to a ServiceStatusViewModel, keeps the
 * message grid on the newest message while the user stays on the latest one, and handles the
 * clear, copy and double-click actions.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;

namespace WeldaNix
{
    public partial class ServiceStatusWindow
    {
        public ServiceStatusViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
                DataContext = _viewModel;
                // Messages must be non-null here. Only the collection present at this moment is
                // watched.
                _viewModel.Messages.CollectionChanged += Messages_CollectionChanged;
            }
        }
        private ServiceStatusViewModel _viewModel;
        
        private object _currentItem;

        /// <summary>
        /// When a message is appended, the grid moves to it only if nothing was current or the
        /// current item was the previous last one, at index Count-2. For example, after a fifth
        /// message is added, the grid follows it only when the user was on the fourth; otherwise
        /// their row stays current. The first message returns early because Count is below 2.
        /// </summary>
        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (_viewModel.Messages.Count < 2)
                return;


            // Keeps the last known current item when the grid reports none, so the follow check
            // still has a reference to compare.
            _currentItem = MessagesGrid.CurrentItem ?? _currentItem;

            // Treats the first item of the change as the new message, which assumes items are
            // appended one at a time at the end.
            var newMessageItem = e.NewItems[0];

            if (_currentItem == null || _currentItem == _viewModel.Messages[_viewModel.Messages.Count - 2])
            {
                MessagesGrid.CurrentItem = newMessageItem;
                _currentItem = newMessageItem;
            }
        }

        public ServiceStatusWindow()
        {
            InitializeComponent();
        }

        private void MenuItemClean_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Messages.Clear();
            // Resetting the remembered item lets the grid follow new messages again after the list
            // is cleared.
            _currentItem = null;
        }

        private void MenuItemCopy_OnClick(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedMessage == null)
                return;
            Clipboard.SetText(_viewModel.SelectedMessage.Message);
        }

        private void MessagesGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var view = new MessageView(MessagesGrid.CurrentItem as SyncTrayMessage);
            view.ShowDialog();
        }
    }
}
