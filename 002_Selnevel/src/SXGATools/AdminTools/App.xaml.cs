/*
 * Starts a network-deployed WPF application that either shows its deployment version and closes
 * its host window, or navigates its main window to the admin tools page. The page hands a
 * COM-visible callback object to page script, through a helper assembly loaded from the
 * application folder on runtime 4 or later, or through the host document's script object
 * otherwise. Script then reads and writes page state through that object: language mode, camera
 * connection data and EULA agreement. A one-second timer owned by the application rechecks a named
 * mutex and pushes the open state back to script, and the application stops it on exit.
 */
using System;
using System.Windows;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using Selnevel.SXGATools.Common.Tools;
using System.Deployment.Application;
using Microsoft.Win32;
using System.Web;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;

namespace Selnevel.SXGATools.AdminTools
{
    public partial class App : System.Windows.Application
    {
        //NetworkDeployでの実行フラグ
        private Boolean isShowVersion = false;

        /// <summary>
        /// mutexチェックタイマー
        /// </summary>
        public DispatcherTimer CheckMutexTimer = new DispatcherTimer();

        /// <summary>
        /// Shared with ApplicationShutdown, which finds the window above the page's own handle.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Reads the deployment activation URI, so the version decision is made before Startup
        /// fires.
        /// </summary>
        public App()
        {
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    string query = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // Only the presence of a "version" key matters: "?version" or "?version=x"
                    // both set the flag, whatever the value.
                    System.Collections.Specialized.NameValueCollection parsedqueryString = HttpUtility.ParseQueryString(query);
                    isShowVersion = !(parsedqueryString.Get("version") == null);
                }
            }
            catch
            {
                // 例外発生はローカルでのテスト起動のみ
            }
        }

        /// <summary>
        /// App起動時
        /// 起動権限チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // In version mode the page is never created, so the mutex timer is never started.
            if (isShowVersion)
            {
                Version dispVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                MessageBoxEx msg = new MessageBoxEx();
                msg.Caption = "AdminTools";
                msg.Show(dispVersion.Major.ToString() + "." + dispVersion.Minor.ToString() + "." + dispVersion.Build.ToString() + "." + dispVersion.Revision.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                // The host is closed only after the message box returns.
                ApplicationShutdown();
            }
            else if (this.MainWindow != null)
            {
                ((NavigationWindow)this.MainWindow).NavigationService.Navigate(new AdminToolsFrame());
            }
            else
            {
                ApplicationShutdown();
            }
        }

        /// <summary>
        /// The timer belongs to the application, but its Tick handler is attached by
        /// AdminToolsFrame, so it has to be stopped here.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            this.CheckMutexTimer.Stop();
        }

        /// <summary>
        /// Closes the host rather than calling Shutdown: it looks up an ancestor of the main
        /// window's handle and posts it a message, so it returns without waiting for the close.
        /// With no main window it does nothing.
        /// </summary>
        public void ApplicationShutdown()
        {
            if (this.MainWindow != null)
            {
                // ブラウザ終了
                WindowInteropHelper i = new WindowInteropHelper(this.MainWindow);
                IntPtr pWnd = GetAncestor(i.Handle, 2);
                PostMessage(pWnd, 0x0010, System.IntPtr.Zero, System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// Any exception that reaches the dispatcher ends the application; marking it handled stops
        /// WPF from rethrowing it.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Shutdown();
            e.Handled = true;
        }
    }
    /// <summary>
    /// Visible to COM so that page script can call its public methods. Getters read page properties
    /// directly, but every write is queued on the page's dispatcher with BeginInvoke, so it runs
    /// later on the page's thread rather than during the script call.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class CallbackFromJS
    {
        /// <summary>
        /// Null only when null is passed in; every method checks it and then does nothing or
        /// returns false, except IsConnectionDataEmpty, which returns true.
        /// </summary>
        private AdminToolsFrame ownerPage;

        public CallbackFromJS(AdminToolsFrame owner)
        {
            ownerPage = owner;
        }

        /// <summary>
        /// 管理ツールの起動状態を取得する
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsOpenAdminTool()
        {
            return ownerPage != null && ownerPage.IsOpenAdminTool;
        }

        /// <summary>
        /// 言語モードを設定する
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        /// <param name="langmode">言語モード(ja|en)</param>
        public void SetLangMode(String langmode)
        {
            // A null code is ignored and nothing is written; any code outside the six accepted
            // ones is stored as "en", e.g. "zh" becomes "en".
            if (langmode != null)
            {
                if (langmode != "ja" && langmode != "en" && langmode != "fr" && langmode != "it" && langmode != "de" && langmode != "es")
                {
                    langmode = "en";
                }
                if (ownerPage != null)
                {
                    // The local langmode is captured by the delegate, so the replacement value is
                    // the one written.
                    ownerPage.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        LanguageModeOnRegistry.SetLanguageData(langmode);
                    }));
                }
            }
        }

        /// <summary>
        /// <para>対象:Ver3.7以降</para>
        /// <para>機能:言語モード値の削除</para>
        /// <para><c>備考:</c> JavaScript Side HTML</para>
        /// <para><c>変数:</c> なし </para>
        /// <returns>void</returns>
        /// </summary>
        public void ClearLangMode()
        {
            if (ownerPage != null)
            {
                // Ver3.7以降で有効
                ownerPage.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    LanguageModeOnRegistry.ClearLanguageData();
                }));
            }
        }

        /// <summary>
        /// 接続対象カメラの情報を設定する
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        /// <param name="hostName">hostName or IP Address</param>
        /// <param name="port">http port</param>
        /// <param name="userName">login user name</param>
        /// <param name="password">login password</param>
        /// <param name="cameraType">0:RS-IP30 1:RS-IP35</param>
        /// <param name="proxyUserName">proxy login user name</param>
        /// <param name="proxyPassword">proxy login password</param>
        /// <param name="isSSL">SSL接続の有無</param>
        public void SetConnectionData(String hostName, String port, String userName, String password, String cameraType, String proxyUserName, String proxyPassword, Boolean isSSL)
        {
            // All arguments are captured as they are now; the ConnectionData object is built later
            // on the page's thread.
            if (ownerPage != null)
            {
                ownerPage.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    Common.NetWork.ConnectionData connectData = new Common.NetWork.ConnectionData()
                    {
                        UserName        = userName,
                        Password        = password,
                        ProxyUserName   = proxyUserName,
                        ProxyPassword   = proxyPassword,
                        ConnectType     = (isSSL ? Common.NetWork.ConnectionData.ConnectionType.HTTPS : Common.NetWork.ConnectionData.ConnectionType.HTTP)
                    };
                    try
                    {
                        // A non-numeric or empty cameraType makes Parse throw and falls back to
                        // RSIP30. A numeric string that matches no enum member is still cast and
                        // stored.
                        connectData.CamType = (Common.NetWork.ConnectionData.CameraType)Int32.Parse(cameraType);
                    }
                    catch
                    {
                        connectData.CamType = Common.NetWork.ConnectionData.CameraType.RSIP30;
                    }
                    // A colon marks an IPv6 literal, which needs brackets before the port can be
                    // added: "::1" with port "80" gives "[::1]:80", while "camera" gives
                    // "camera:80".
                    if (hostName.Contains(":"))
                    {
                        connectData.HostName = "[" + hostName + "]:" + port;
                    }
                    else
                    {
                        connectData.HostName = hostName + ":" + port;
                    }
                    // Called before the object is published, so the page never exposes data whose
                    // SetConnectionData has not run.
                    connectData.SetConnectionData();
                    ownerPage.ConnectData = connectData;
                }));
            }
        }

        /// <summary>
        /// 接続対象カメラの情報がセットされているかチェックする
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsConnectionDataEmpty()
        {
            // Reads a flag that only CheckMutexTimer refreshes, so it can lag a SetConnectionData
            // call by up to one timer tick.
            return ownerPage == null || ownerPage.IsConnectionDataEmpty;
        }

        /// <summary>
        /// 接続対象カメラの情報を削除する
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        public void ClearConnectionData()
        {
            // The delegate reads ownerPage.ConnectData again when it runs, not the object checked
            // here.
            if (ownerPage != null && ownerPage.ConnectData != null)
            {
                ownerPage.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    ownerPage.ConnectData.ClearConnectionData();
                }));
            }
        }

        /// <summary>
        /// <para>対象:Ver3.7以降</para>
        /// <para>機能:EULA同意値取得</para>
        /// <para><c>備考:</c> JavaScript Side HTML</para>
        /// <para><c>変数:</c> なし </para>
        /// <returns>true/false</returns>
        /// </summary>
        public bool isAgreementEULA()
        {
            // Ver3.7以降で有効
            return ownerPage != null && ownerPage.AgreeEula;
        }

        /// <summary>
        /// <para>対象:Ver3.7以降</para>
        /// <para>機能:EULA合意値設定</para>
        /// <para><c>備考:</c> JavaScript Side HTML</para>
        /// <para><c>変数:</c> なし </para>
        /// <returns>true/false</returns>
        /// </summary>
        public bool AgreeEULA()
        {
            // Writes the value 0 that IsAgreement later reads as agreement.
            if (ownerPage == null)
            {
                return false;
            }
            // ret starts true and only the queued delegate can set it false, if WriteRegistryValue
            // throws.
            Boolean ret = true;
            ownerPage.Dispatcher.BeginInvoke(new Action(delegate()
            {
                try
                {
                    RegistryControlForVBAdminTools.WriteRegistryValue(AdminToolsFrame.REGISTRY_KEY_NAME, 0, RegistryValueKind.DWord);
                }
                catch (Exception)
                {
                    ret = false;
                }
            }));
            return ret;
        }
    }

    public partial class AdminToolsFrame : System.Windows.Controls.Page
    {
        [DllImport("user32", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// 管理ツールの起動状態
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        public bool IsOpenAdminTool { get; set; }

        /// <summary>
        /// 接続対象カメラの情報
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        public Common.NetWork.ConnectionData ConnectData { get; set; }

        /// <summary>
        /// 接続対象カメラの情報がセットされているかチェックする
        /// <para><c>備考:</c>JavaScript Side HTML </para>
        /// </summary>
        public bool IsConnectionDataEmpty { get; set; }

        /// <summary>
        /// <para>対象:Ver3.7以降</para>
        /// <para>機能:EULAの同意状態フラグ値</para>
        /// <para><c>備考:</c>JavaScript Side HTML</para>
        /// </summary>
        public bool AgreeEula
        {
            get;
            set;
        }

        public AdminToolsFrame()
        {
            InitializeComponent();
            // The page counts the tool as open when the named mutex cannot be taken right away.
            IsOpenAdminTool = !this.isCreateAdminToolsMutex();
            ConnectData = null;
            // Read once here from the registry; AgreeEULA changes the registry, not this property.
            AgreeEula = IsAgreement();
            try
            {
                // Chooses how the callback object is handed to script. On runtime 4 or later,
                // JsXbapIF40.dll is loaded from the entry assembly's folder and its static
                // CallJSFunction.CallMeBack is invoked. Otherwise the host window's document and
                // its Script object are reached by late-bound COM calls, and the script's own
                // CallMeBack is invoked.
                if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                {
                    Assembly themeAssembly = Assembly.GetEntryAssembly();
                    // The folder comes from cutting the entry assembly's path at its last
                    // backslash, so a path without one makes Substring throw and ends in the catch
                    // below.
                    Assembly assembly = Assembly.LoadFrom(themeAssembly.Location.Substring(0, themeAssembly.Location.LastIndexOf('\\')) + "/" + "JsXbapIF40.dll");
                    Type control = assembly.GetType("JsXbapIF40.CallJSFunction");
                    control.InvokeMember("CallMeBack", BindingFlags.InvokeMethod, null, null, new object[] { new CallbackFromJS(this) });
                }
                else
                {
                    object hostObj = Common.NetWork.XbapFTHelper.GetHostWindow();
                    Type docType = Type.GetTypeFromProgID("mhtmlfile");
                    object doc = docType.InvokeMember("document", BindingFlags.GetProperty, null, hostObj, null);
                    object script = docType.InvokeMember("Script", BindingFlags.GetProperty, null, doc, null);
                    script.GetType().InvokeMember("CallMeBack", BindingFlags.InvokeMethod, null, script, new object[] { new CallbackFromJS(this) });
                }
            }
            catch
            {
                // If the callback cannot be registered, the constructor returns before the timer
                // is set up, so open state and connection state are never refreshed.
                return;
            }
            // The timer is the one on App, which Application_Exit stops; each new page adds
            // another Tick handler to it.
            DispatcherTimer timer = ((App)App.Current).CheckMutexTimer;
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(this.CheckMutexTimer);
            timer.Start();
        }

        /// <summary>
        /// mutexチェックタイマーハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CheckMutexTimer(object sender, EventArgs e)
        {
            // The mutex check and the connection flag are computed at once; only the open-state
            // assignment and the push to script are queued.
            Boolean isOpen = !this.isCreateAdminToolsMutex();
            IsConnectionDataEmpty = ConnectData == null || !ConnectData.IsConnectionData();
            Dispatcher.BeginInvoke(new Action(
                delegate()
                {
                    IsOpenAdminTool = isOpen;
                    try
                    {
                        // Same two routes as the constructor, but invokes ChangeAdminToolsMutex
                        // with the current open state. Failures are dropped, and the next tick
                        // tries again.
                        if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            Assembly themeAssembly = Assembly.GetEntryAssembly();
                            Assembly assembly = Assembly.LoadFrom(themeAssembly.Location.Substring(0, themeAssembly.Location.LastIndexOf('\\')) 
                                                                                    + "/" + "JsXbapIF40.dll");
                            Type control = assembly.GetType("JsXbapIF40.CallJSFunction");
                            control.InvokeMember("ChangeAdminToolsMutex", BindingFlags.InvokeMethod, null, 
                                                                                    null, new object[] { IsOpenAdminTool });
                        }
                        else
                        {
                            object hostObj = Common.NetWork.XbapFTHelper.GetHostWindow();
                            Type docType = Type.GetTypeFromProgID("mhtmlfile");
                            object doc = docType.InvokeMember("document", BindingFlags.GetProperty, null, hostObj, null);
                            object script = docType.InvokeMember("Script", BindingFlags.GetProperty, null, doc, null);
                            script.GetType().InvokeMember("ChangeAdminToolsMutex", BindingFlags.InvokeMethod, null, script, new object[] { IsOpenAdminTool });
                        }
                    }
                    catch
                    {
                    }
                }
            ));
        }

        /// <summary>
        /// 管理ツールの起動状態をチェックする
        /// </summary>
        /// <returns>true/false</returns>
        private Boolean isCreateAdminToolsMutex()
        {
            // Returns true only when this thread can take the named mutex without waiting, i.e. no
            // other holder. A successful wait is released and the handle closed at once, so this
            // call keeps no hold on the mutex.
            Boolean isCreate;
            Mutex mutex = new Mutex(true, "VB Administrator Tools", out isCreate);
            Boolean ret = false;
            if (mutex != null)
            {
                if (mutex.WaitOne(0))
                {
                    ret = true;
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            }
            return ret;
        }

        public bool IsAgreement()
        {
            object eulaData = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_NAME);
            // Only a stored int 0 means agreement; a missing value, a value of another type, or
            // any other number gives false.
            if (eulaData != null && eulaData is int && (int)eulaData == 0)
            {
                return true;
            }
            return false;
        }
    }



    namespace Properties
    {
        // このクラスは StronglyTypedResourceBuilder クラスを使用して
        // ResGen または Visual Studio というツールから自動生成されました。
        // メンバーを追加または削除するには、.ResX ファイルを編集して、次に
        // /str オプションを指定して ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
        /// <summary>
        ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        internal class Resources
        {
            /// <summary>
            /// Filled lazily by the ResourceManager getter and reused afterwards.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;
            /// <summary>
            /// Stays null unless Culture is set, in which case lookups follow the current UI
            /// culture.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Creates the manager on the first read only, bound to the embedded resource name
                // and this assembly.
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnevel.SXGATools.AdminTools.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup  の
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }

  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
  internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
  {

        /// <summary>
        /// Created once as a synchronized wrapper, and Default returns that same instance every
        /// time.
        /// </summary>
        private static Settings defaultInstance = ((Settings) (global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
  }
}
