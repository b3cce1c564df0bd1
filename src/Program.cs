/*
 * Starts the tray once per session: the first launch holds a named mutex and runs Form1, while a
 * later launch finds the mutex taken, calls the running instance over the named pipe and exits.
 */
using Fennotor.Sync;
using WeldaNix.Properties;
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using WpfApplication = System.Windows.Application;
using WpfMessageBox = System.Windows.MessageBox;

namespace WeldaNix
{
    internal static class Program
    {
        /// <summary>
        /// Installs the DataGrid licence before Main runs.
        /// </summary>
        static Program()
        {
            XceedDataGridLicense.Install();
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            bool show = false;
            bool useSystemService = false;
            var os = new Mono.Options.OptionSet();
            // A flag given as -s or --show passes a non-null value, which makes show true.
            os.Add("s|show", v => show = v != null);
            os.Add("system", v => useSystemService = v != null);
            os.Parse(args);

            using (var mutex = new Mutex(false, "WeldaNix"))
            {
                // WaitOne(0) tests without blocking; false means another instance owns the mutex.
                if (!mutex.WaitOne(0))
                {
                    var ipcProvider = new IpcEndpointProvider();
                    var ipcEndpoint = ipcProvider.GetIpcEndpoint();
                    var factory = new ChannelFactory<IWeldaNixIpc>(new NetNamedPipeBinding(), ipcEndpoint);
                    var trayIpc = factory.CreateChannel();
                    // Lets the running tray decide whether to show its status window.
                    trayIpc.StartNewInstance();
                    if (show)
                    {
                        trayIpc.ShowStatusView();
                    }

                    return;
                }

                try
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1(show, useSystemService));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error launching sync tray application: " + ex.ToString(), "Error launching sync tray application", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Reached only on the path that acquired the mutex.
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
