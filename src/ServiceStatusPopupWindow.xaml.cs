/*
 * Popup toast for the tray: it binds to the shared status view model, fades in and out by
 * animating Opacity, and lets the tray swap its caption and background image per sync type. A
 * click anywhere hides it, and hyperlinks open through Process.Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WpfMessageBox = System.Windows.MessageBox;

namespace WeldaNix
{
    /// <summary>
    /// Interaction logic for ServiceStatusPopupWindow.xaml
    /// </summary>
    public partial class ServiceStatusPopupWindow : Window
    {
        /// <summary>
        /// Captures the XAML image the first time a custom one replaces it, so null or empty names
        /// can restore it.
        /// </summary>
        private ImageSource objDefaultImageSource;
        /// <summary>
        /// XAML caption, restored when ChangeWinCaption gets null, empty or whitespace.
        /// </summary>
        private string defaultWinCaption;
        private ServiceStatusViewModel _viewModel;

        public ServiceStatusPopupWindow(ServiceStatusViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            // Read after InitializeComponent, once textBlock2 holds its XAML text.
            defaultWinCaption = textBlock2.Text;
        }

        /// <summary>
        /// Setting the model also sets DataContext, so bindings follow a replaced model.
        /// </summary>
        public ServiceStatusViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = _viewModel;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FancyHide();
        }

        public void FancyHide()
        {
            var animation = new DoubleAnimation(0, TimeSpan.FromSeconds(0.5));
            // Hide runs only when the fade ends; Opacity stays at 0 afterwards, which FancyShow
            // animates back to 1.
            animation.Completed += (s, _) => this.Hide();
            this.BeginAnimation(OpacityProperty, animation);
        }

        public void FancyShow()
        {
            // Show comes first so the 0.2-second rise to opacity 1 is visible.
            this.Show();
            var animation = new DoubleAnimation(1, TimeSpan.FromSeconds(0.2));
            this.BeginAnimation(OpacityProperty, animation);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public void ChangeWinCaption(string inNewCaption)
        {
            if (inNewCaption != null)
            {
                // Only a caption with non-whitespace text replaces the default; "  " restores it.
                if (inNewCaption.Trim() != "")
                    textBlock2.Text = inNewCaption;
                    
                    else
                    
                    textBlock2.Text = defaultWinCaption;
            }
            else
                textBlock2.Text = defaultWinCaption;
        }

        /// <summary>
        /// "{AlriDorRoot}" becomes the parent of the entry assembly's folder; an exe in C:\A\bin
        /// gives C:\A. Null or empty restores the first image. A missing file, including a
        /// whitespace-only name, leaves the current image unchanged.
        /// </summary>
        public void  ChangeBgImage(string inBgFileName)
        {
            // Records the last step reached; it is appended to any error box below.
            string tmpPosition = "0";
            string alriDorRoot = (new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)).Parent).FullName;
            tmpPosition = "1";
            string tmpFullFileName = "";
            try
            {
                tmpPosition = "2";
                if (inBgFileName != null)
                {

                    if (inBgFileName != "")
                    {
                        tmpPosition = "3; " + inBgFileName.Trim();
                        // With root C:\A, "{AlriDorRoot}\img\bg.png" becomes C:\A\img\bg.png.
                        tmpFullFileName = inBgFileName.Replace("{AlriDorRoot}", alriDorRoot);
                        if (File.Exists(tmpFullFileName))
                        {
                            // Saved only before the first swap, so it keeps the XAML image.
                            if (objDefaultImageSource == null)
                                objDefaultImageSource = bg_Image.Source;
                            
                            tmpPosition = "4; " + tmpFullFileName.Trim();
                            // Exceptions thrown here reach the catch below with the step marker.
                            bg_Image.Source = new BitmapImage(new Uri(tmpFullFileName));
                        }
                    }
                    else
                    {
                        if (objDefaultImageSource != null)
                        {
                            bg_Image.Source = objDefaultImageSource;
                        }
                    }
                }
                else
                {
                    if (objDefaultImageSource != null)
                    {
                        bg_Image.Source = objDefaultImageSource;
                    }
                }
            }
            catch (Exception ex)
            {
                WpfMessageBox.Show(ex.ToString() + "\nPosition: " + tmpPosition, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
