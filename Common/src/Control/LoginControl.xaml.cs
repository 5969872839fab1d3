using System;
using System.Windows;
using System.Windows.Controls;

using Selnevel.Common.NetWork;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The login overlay: host, port, SSL, user and password (and the proxy's user and password in
    /// the proxy-authentication version), filled from the last connection the first time it
    /// opens. OK and Cancel close it and raise Closed. In the audio version (IsAudioControl) it asks
    /// only for the user and the password.
    /// </summary>
    public partial class LoginControl : UserControl
    {
        public delegate void ClosedDelegate(bool isOK, EventArgs e);

        /// <summary>Raised when OK (true) or Cancel (false) closes the overlay.</summary>
        public event ClosedDelegate Closed;

        private bool isConnectionDataLoaded = false;
        private bool isProxyAuthVersion = false;
        private bool isAudioControl = false;

        public LoginControl()
        {
            InitializeComponent();
            SetFieldVisibility();
        }

        public string HostName
        {
            get { return Control_TextBox_HostName.Text; }
            set { Control_TextBox_HostName.Text = value; }
        }

        public string PortNumber
        {
            get { return Control_TextBox_PortNumber.Text; }
            set { Control_TextBox_PortNumber.Text = value; }
        }

        public string UserName
        {
            get { return Control_TextBox_UserName.Text; }
            set { Control_TextBox_UserName.Text = value; }
        }

        public string Password
        {
            get { return Control_PasswordBox_Password.Password; }
            set { Control_PasswordBox_Password.Password = value; }
        }

        public string ProxyUserName
        {
            get { return Control_TextBox_ProxyUserName.Text; }
            set { Control_TextBox_ProxyUserName.Text = value; }
        }

        public string ProxyPassword
        {
            get { return Control_PasswordBox_ProxyPassword.Password; }
            set { Control_PasswordBox_ProxyPassword.Password = value; }
        }

        public bool IsUseSSL
        {
            get { return Control_CheckBox_UseSSL.IsChecked == true; }
            set { Control_CheckBox_UseSSL.IsChecked = value; }
        }

        /// <summary>The version that also asks for the proxy's user and password.</summary>
        public bool IsProxyAuthVersion
        {
            get { return isProxyAuthVersion; }
            set
            {
                isProxyAuthVersion = value;
                SetFieldVisibility();
            }
        }

        /// <summary>The audio version: only the user and the password.</summary>
        public bool IsAudioControl
        {
            set
            {
                isAudioControl = value;
                SetFieldVisibility();
            }
        }

        /// <summary>
        /// Shows the overlay. false clears the password (it was refused or has changed); true and
        /// null keep what was typed.
        /// </summary>
        public void Open(bool? isKeepPassword = null)
        {
            if (!isConnectionDataLoaded)
            {
                LoadConnectionData(new ConnectionData());
                isConnectionDataLoaded = true;
            }
            if (isKeepPassword == false)
            {
                Password = string.Empty;
            }
            Visibility = Visibility.Visible;
            (isAudioControl ? Control_TextBox_UserName : Control_TextBox_HostName).Focus();
        }

        /// <summary>Hides the overlay without raising Closed.</summary>
        public void Close()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fills the fields from the last connection; its "host[:port]" is split into the host and
        /// the port, which defaults to that of HTTP or HTTPS.
        /// </summary>
        private void LoadConnectionData(ConnectionData connectionData)
        {
            string host = connectionData.HostName ?? string.Empty;
            // The port follows the last colon, after the bracket of an IPv6 host ("[::1]:80").
            int portIndex = host.LastIndexOf(':');
            if ((portIndex < 0) || (host.StartsWith("[") ? (host[portIndex - 1] != ']') : (host.IndexOf(':') != portIndex)))
            {
                portIndex = -1;
            }
            IsUseSSL = connectionData.ConnectType == ConnectionData.ConnectionType.HTTPS;
            HostName = (portIndex < 0) ? host : host.Substring(0, portIndex);
            PortNumber = (portIndex < 0) ? (IsUseSSL ? "443" : "80") : host.Substring(portIndex + 1);
            UserName = connectionData.UserName ?? string.Empty;
            Password = connectionData.Password ?? string.Empty;
            ProxyUserName = connectionData.ProxyUserName ?? string.Empty;
            ProxyPassword = connectionData.ProxyPassword ?? string.Empty;
        }

        private void SetFieldVisibility()
        {
            Visibility connection = isAudioControl ? Visibility.Collapsed : Visibility.Visible;
            Visibility proxy = (isProxyAuthVersion && !isAudioControl) ? Visibility.Visible : Visibility.Collapsed;
            foreach (UIElement element in new UIElement[] { Control_Label_HostName, Control_TextBox_HostName, Control_Label_PortNumber, Control_TextBox_PortNumber, Control_CheckBox_UseSSL })
            {
                element.Visibility = connection;
            }
            foreach (UIElement element in new UIElement[] { Control_Label_ProxyUserName, Control_TextBox_ProxyUserName, Control_Label_ProxyPassword, Control_PasswordBox_ProxyPassword })
            {
                element.Visibility = proxy;
            }
        }

        private void Control_Button_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (Closed != null)
            {
                Closed(true, EventArgs.Empty);
            }
        }

        private void Control_Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (Closed != null)
            {
                Closed(false, EventArgs.Empty);
            }
        }
    }
}
