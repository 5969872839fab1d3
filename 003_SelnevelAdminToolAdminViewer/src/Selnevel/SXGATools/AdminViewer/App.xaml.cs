/*
 * A WPF application class that, when launched through ClickOnce network deployment with a
 * "version" query parameter, shows the deployed version in a message box and exits without showing
 * the main window. The constructor reads the activation URI and records the flag, and the startup
 * handler acts on it. The constructor also sets process-wide HTTP settings, and any unhandled
 * UI-thread exception shuts the application down.
 */
using System;
using System.Windows;
using System.Deployment.Application;
using System.Web;
using System.Collections.Specialized;
using System.Net;


namespace Selnevel.SXGATools.AdminViewer
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Set only in the constructor and read at startup; it stays false unless a
        /// network-deployed launch carries the query key.
        /// </summary>
        private bool isShowVersion;

        public App()
        {
            // Any exception while reading the activation URI is swallowed, which leaves the flag
            // false so the app starts normally.
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    string queryString = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;

                    NameValueCollection queryStrings = HttpUtility.ParseQueryString(queryString);
					// Only the key's presence matters: "?version=" yields an empty string, which
					// is not null, so the flag is set.
					isShowVersion = queryStrings.Get("version") != null;
                }
            }
            catch
            {
            }

			// Raises the per-endpoint concurrent connection limit for service points created later
			// in this process.
			System.Net.ServicePointManager.DefaultConnectionLimit = 16;
			System.Net.ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            var asm = System.Reflection.Assembly.GetExecutingAssembly();
			var attribute = (System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(asm, typeof(System.Reflection.AssemblyProductAttribute));
		}

        private void Application_Startup(object sender, StartupEventArgs e)
        {
			if (isShowVersion)
            {
                string installVersion = "";
                // CurrentDeployment is safe to read here because the flag is only set when the app
                // is network deployed.
                Version v = ApplicationDeployment.CurrentDeployment.CurrentVersion;
              
                // Shows the four parts joined with dots, for example 1.2.3.4.
                MessageBox.Show(v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString() + "." + v.Revision.ToString(),"Admin Viewer");
                // Only the version box is wanted, so the main window is not created and the app exits.
                this.StartupUri = null;
                this.Shutdown();
                // A main window that the host has already created is closed as well.
                if (App.Current.MainWindow != null)
                {
                    System.Windows.Interop.WindowInteropHelper h = new System.Windows.Interop.WindowInteropHelper(App.Current.MainWindow);
                    // GA_ROOT walks up to the top-level window, and PostMessage queues WM_CLOSE
                    // instead of closing it synchronously.
                    IntPtr win = GetAncestor(h.Handle, 2/*GA_ROOT*/);
                    PostMessage(win, 0x0010/*WM_CLOSE*/, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            App.Current.Shutdown();
            // Marking the exception handled keeps WPF from treating it as unhandled, so the
            // Shutdown above is the only outcome.
            e.Handled = true;
        }
		private bool OnRemoteCertificateValidationCallback(
			Object sender,
			System.Security.Cryptography.X509Certificates.X509Certificate certificate,
			System.Security.Cryptography.X509Certificates.X509Chain chain,
			System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// A TLS server is accepted only when validation reported no policy errors at all.
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}

		[System.Runtime.InteropServices.DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
		private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
