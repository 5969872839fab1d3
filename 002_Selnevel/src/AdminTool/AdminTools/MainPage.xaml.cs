/*
 * Drives the admin tool's title page when it is hosted in a browser: it puts the page behind the
 * EULA, takes the login input, checks the camera, and then offers buttons that open each setting
 * page as a separate browser application. When the login control closes with OK, Connect sends a
 * model query. AdminGetCompleted then checks the model against the supported list and requests
 * camera information, and CameraInformationCompletedForPTZ classifies the camera so
 * ConnectCompleted can lay out the buttons and store the connection. Any protocol error ends in a
 * message box and a reopened login control. A one-second App timer keeps probing three mutexes so
 * that each button stays disabled while its page is open, and SetDisplayLang loads the localized
 * resources and builds the navigation links from the page's own URI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Threading;
using System.Reflection;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.AdminTool.AdminCommon;

namespace Selnevel.AdminTool.AdminTools
{
    /// <summary>
    /// AdminToolのタイトル画面
    /// </summary>
    public partial class MainPage
    {
        #region Constants

        /// <summary>
        /// Only this user name gets past Connect; any other name gets the authentication warning
        /// before a request is sent.
        /// </summary>
        private const String ADMINISTRATOR_USER_NAME = "root";
        /// <summary>
        /// Holds no comma, so the Split in Connect yields a one-element array. AdminGetCompleted
        /// compares the joined item names against this same string to recognise the reply to the
        /// model query.
        /// </summary>
        private const String GET_CAMERA_MODEL_PARAM = "ra00";

        #endregion

        #region Private properties

        /// <summary>
        /// Setter-only: assigning it enables or disables the main scroll viewer, and a false value
        /// also collapses the login control. Because there is no getter, callers read the value
        /// from the assignment expression itself, as in if (!(isAgreeEULA = ...)).
        /// </summary>
        private bool isAgreeEULA
        {
            set
            {
                Control_ScrollViewer_Main.IsEnabled = value;
                if (!value)
                {
                    Control_UserControl_LoginControl.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// 対応カメラ
        /// </summary>
        private ReadOnlyCollection<String> SUPPORTED_CAMERAS = 
            Array.AsReadOnly(new String[] { "VB-S30D", "VB-S31D", "VB-S800D", "VB-S900F", "VB-S805D", "VB-S905F" });

        /// <summary>
        /// EULAコントロール
        /// </summary>
        private EULAControl eulaControl = new EULAControl();

        /// <summary>
        /// ウィンドウサーチタイマー（マスク、パノラマ、ビュー制限、プリセット、スマートトラッキング用）
        /// </summary>
        private WindowSearchTimer searchWindowTimer = new WindowSearchTimer();

        /// <summary>
        /// ウィンドウサーチタイマー（ログ用）
        /// </summary>
        private WindowSearchTimer searchWindowTimerForLog = new WindowSearchTimer();

        /// <summary>
        /// ウィンドウサーチタイマー（録画・SD用）
        /// </summary>
        private WindowSearchTimer searchWindowTimerForRecord = new WindowSearchTimer();

        /// <summary>
        /// カメラ情報から取得する値
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's ordinal is an index into cameraInfoParameters and
            /// cameraInfoParametersType. CameraInformationCompletedForPTZ casts the loop index back
            /// to this enum, so these three lists must keep the same order and length.
            /// </summary>
            PanMovableLimitMax,
            TiltMovableLimitMax,
            ZoomDigitalBoundary,
            ZoomMovableLimitMax,
            /// <summary>
            /// FocusList is the only string-typed entry; the other four are read back as int.
            /// </summary>
            FocusList
        }

        /// <summary>
        /// カメラ情報から取得するパラメータ名
        /// </summary>
        private String[] cameraInfoParameters = new String[]
            {
                "c.1.pan.limit.max",
                "c.1.tilt.limit.max",
                "c.1.zoom.d",
                "c.1.zoom.limit.max",
                "c.1.focus.list"
            };

        /// <summary>
        /// カメラ情報のパラメータの型
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]
            {
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(int),
                typeof(String)
            };

        #region カメラ設定ページ起動中か否かのフラグ

        /// <summary>
        /// マスク、パノラマ、ビュー制限、プリセット、スマートトラッキング画面のいずれか起動中なら真
        /// </summary>
        private bool isAdminToolOpening = false;

        /// <summary>
        /// ログ画面起動中なら真
        /// </summary>
        private bool isLogOpening = false;

        /// <summary>
        /// 録画・SD画面起動中なら真
        /// </summary>
        private bool isRecordOpening = false;

        #endregion

        #endregion

        #region Public methods
        /// <summary>
        /// ウィンドウハンドルの親を取得する。
        /// </summary>
        /// <param name="hwnd">ウィンドウハンドル</param>
        /// <param name="flags">親を取得するウィンドウの基準。GA_PARENT=1.GA_ROOT=2.GA_ROOTOWNER=3</param>
        /// <returns>親ウィンドウのハンドル</returns>
        [DllImport("user32", EntryPoint = "GetAncestor", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr GetAncestor(IntPtr hwnd, Int32 flags);
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainPage()
        {
            // Must run first so that the named XAML controls exist before the visibility and
            // language code below uses them.
            this.InitializeComponent();

            // 設定ページ遷移ボタンはローカルでは隠し状態としておく
            if (BrowserInteropHelper.Source != null && !BrowserInteropHelper.Source.IsFile)
            {
                // The settings button stays hidden when the page has no source URI or is loaded
                // from a local file. The settings page link in SetDisplayLang is only built for
                // non-file sources.
                Control_Button_SettingPage.Visibility = Visibility.Visible;
            }

            // Becomes true only when the script-side InitInterface call reports success. Any
            // failure, including an exception swallowed below, leaves it false and sends control
            // to the registry or thread language.
            bool jsSetLangresult = false;

            try
            {
                // ブラウザ属性値を取得するのにリフレクションを利用する。
                // アドレスバーなしでオンライン／オフラインリンクの遷移時
                //（directInternet＜＝リファレンスアセンブリ.xaml＜＝Livescope.html＜＝オンライン／オフラインリンク場所）
                // BrowserInteropHelper.Sourceで
                // ダウンロードキャッシュのuriが取得されるので
                // 正確な情報を取れない。それで動的ライブラリをつかって強制的に遷移したロケーションを取得し言語の属性値を使う。

                if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                {
                    // エントリアセンブリと同じフォルダにあるJsXbapIF40.dllを読み込む
                    Assembly aexe = Assembly.GetEntryAssembly();
                    // Takes the entry assembly's folder by cutting its location at the last
                    // backslash, then appends the DLL name. For a location ending in
                    // \bin\tool.exe, the path up to \bin is kept and /JsXbapIF40.dll is added.
                    Assembly outerDllAssembly = Assembly.LoadFrom(aexe.Location.Substring(0, aexe.Location.LastIndexOf('\\')) + "/JsXbapIF40.dll");
                    Type calljs = outerDllAssembly.GetType("JsXbapIF40.CallJSFunction");
                    // InitInterface is invoked as a static method (null target) with a
                    // CallbackFromJS that wraps this page. Its result is unboxed straight to
                    // Boolean, so a non-Boolean return throws and is caught below.
                    jsSetLangresult = (Boolean)calljs.InvokeMember("InitInterface", BindingFlags.InvokeMethod, null, null, new object[] { new CallbackFromJS(this) });
                }
                else
                {
                    // ホストウィンドウを取得
                    Object window = XbapFTHelper.GetHostWindow();
                    // CallbackFromJSのWindow Objectはページ表示後にならないと取れないので、無理矢理mht経由でScriptオブジェクトのInitInterface関数を呼び出して取る
                    Type wtype = Type.GetTypeFromProgID("mhtmlfile");
                    // The type registered under the mhtmlfile ProgID serves only as a late-binding
                    // dispatcher: the document and Script properties are read from the host window
                    // object, not from an instance of that type.
                    Object windowDocument = wtype.InvokeMember("document", BindingFlags.GetProperty, null, window, null);
                    Object ScriptObject = wtype.InvokeMember("Script", BindingFlags.GetProperty, null, windowDocument, null);
                    // Same InitInterface entry point as the runtime 4 branch, but reached through
                    // the script object of the host document instead of the helper DLL.
                    jsSetLangresult = (Boolean)ScriptObject.GetType().InvokeMember("InitInterface", BindingFlags.InvokeMethod, null, ScriptObject, new object[] { new CallbackFromJS(this) });
                }
            }
            catch
            {
            }
            // Fallback order: the language stored in the registry comes first, then the current UI
            // culture name when the registry value is null or empty. When the script interface
            // succeeded, the constructor sets no display language itself.
            if (!jsSetLangresult)
            {
                // 従来どおり各言語の属性値を使用する。
                String regLang = LanguageModeOnRegistry.GetLanguageData();
                if (!String.IsNullOrEmpty(regLang))
                {
                    SetDisplayLang(regLang);
                }
                else
                {
                    SetDisplayLang(Thread.CurrentThread.CurrentUICulture.Name);
                }
            }

            // Subscribed once per page instance. EULAControl_Closed is what puts the normal
            // content back after the Loaded handler has shown the EULA view.
            eulaControl.Closed += new EULAControl.ClosedDelegate(EULAControl_Closed);
        }

        /// <summary>
        /// Titleのinitializedイベント
        /// </summary>
        private void Page_Title_Main_Initialized(object sender, EventArgs e)
        {
            // CLRが3.5まで
            if (Selnevel.Common.Tools.CLRInfo.GetRuntimeMajorVersion() < 4)
            {
                // Runs only when the runtime major version is below 4; later runtimes skip this
                // extra load entirely.
                LoadCRuntimeDLL.LoadDLL();
            }
        }
        
        #endregion

        #region Events
        /// <summary>
        /// Loadedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Title_Main_Loaded(object sender, RoutedEventArgs e)
        {
            // Control_UserControl_LoginControlを閉じた直後Page_Title_Main_Loadedが再度発火するのを防ぐ。
            if (Application.Current != null)
            {
                // ConnectCompleted starts the App's mutex check timer with CheckMutexTimer as its
                // Tick handler. Stopping it and removing that handler here keeps a repeated Loaded
                // event from leaving the timer polling for the previous connection, and clearing
                // ConnectData forces a new login.
                if (((App)Application.Current).CheckMutexTimer.IsEnabled)
                {
                    // Mutexチェックタイマーを停止する
                    ((App)Application.Current).CheckMutexTimer.Stop();
                    ((App)Application.Current).CheckMutexTimer.Tick -= new EventHandler(CheckMutexTimer);
                }
                ((App)Application.Current).ConnectData = null;
            }
            // サーチウィンドウタイマーを初期化する
            this.searchWindowTimer.Init();
            // Each of the three timers serves a separate page group (setting pages, log,
            // recording), matching the three mutexes probed in SetEnableAdminToolButtons, so all
            // three are reset together.
            this.searchWindowTimerForLog.Init();
            this.searchWindowTimerForRecord.Init();

            // 各ページ開閉状態を初期化する(Loadedイベント毎に初期化されるためLoginControl再表示後も正常に動作する)
            this.isAdminToolOpening = false;
            this.isLogOpening = false;
            this.isRecordOpening = false;
            // ボタン、リンク表示状態を初期化する
            this.SetEnableAdminToolButtons();

            // This assignment both applies the agreement state through the isAgreeEULA setter and
            // tests it. Without agreement, the whole page content is replaced by the EULA control.
            // With agreement, the main panel is hidden until ConnectCompleted makes it visible
            // again.
            if (!(isAgreeEULA = eulaControl.IsAgreement))
            {
                Content = eulaControl;
            }
            else
            {
                Control_StackPanel_Main.Visibility = Visibility.Hidden;
                // Opening the login control starts the flow that continues in LoginWindowClosed
                // and Connect.
                Control_UserControl_LoginControl.Open();
            }
        }

        /// <summary>
        /// LoginControlが閉じたときのデリゲート
        /// </summary>
        /// <param name="isOK"></param>
        /// <param name="e"></param>
        private void LoginWindowClosed(Boolean isOK, EventArgs e)
        {
            // A cancelled login (isOK false) leaves the page as it is, with the main panel still
            // hidden.
            if (isOK)
            {
                Connect();
            }
        }

        /// <summary>
        /// EULAControlが閉じたとき
        /// </summary>
        /// <param name="isAccept"></param>
        private void EULAControl_Closed(bool isAccept)
        {
            // An assignment, not a comparison: the accepted flag is stored through the setter,
            // which disables the scroll viewer and collapses the login control when the EULA was
            // declined.
            if (isAgreeEULA = isAccept)
            {
                Control_UserControl_LoginControl.Open();
            }

            // Restores the normal page content in both cases, so a declined EULA leaves the main
            // view visible but disabled.
            Content = Control_ScrollViewer_Main;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// カメラに対して接続する。
        /// </summary>
        private void Connect()
        {
            // 管理者ユーザー以外はカメラ認証エラーとする
            if (Control_UserControl_LoginControl.UserName.CompareTo(ADMINISTRATOR_USER_NAME) != 0)
            {
                // Dispatcher.Invoke runs the message box and the reopened login control on the
                // page's UI thread and blocks until they finish. Open(false) is used here and for
                // authentication failures elsewhere; other failures call Open without arguments.
                this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        AdminToolsMessageBox.ShowMessage(
                            ((App)Application.Current).MsgBoxEx,
                            AdminToolsMessageBox.MessageCode.Warning_AdminCameraAuthentication);
                        // ログイン画面が閉じられたため、ログイン画面を再度起動する。
                        Control_UserControl_LoginControl.Open(false);
                    }));
                return;
            }

            // Proxy認証の場合、ポート番号が正しくないと面倒なので、
            // ここで1～65535の間であるかチェックする
            if (Control_UserControl_LoginControl.IsProxyAuthVersion)
            {
                int portNum = 0;
                // Accepts only an integer from 1 through 65535: "8080" passes, while "0", "65536"
                // or "abc" fail and show the could-not-connect warning. Only the proxy
                // authentication login variant is checked; the other variant passes on whatever
                // port text was entered.
                if (!Int32.TryParse(Control_UserControl_LoginControl.PortNumber, out portNum)
                    || portNum < 1 || 65535 < portNum)
                {
                    this.Dispatcher.Invoke(new Action(
                        delegate
                        {
                            AdminToolsMessageBox.ShowMessage(
                                ((App)Application.Current).MsgBoxEx,
                                AdminToolsMessageBox.MessageCode.Warning_CouldNotConnect);
                            // ログイン画面が閉じられたため、ログイン画面を再度起動する。
                            Control_UserControl_LoginControl.Open();
                        }));
                    return;
                }
            }
            ((App)Application.Current).SetConnectionData(
                Control_UserControl_LoginControl.HostName,
                Control_UserControl_LoginControl.PortNumber,
                Control_UserControl_LoginControl.IsUseSSL,
                Control_UserControl_LoginControl.UserName,
                Control_UserControl_LoginControl.Password,
                Control_UserControl_LoginControl.ProxyUserName,
                Control_UserControl_LoginControl.ProxyPassword,
                ConnectionData.CameraType.FIX);
            // The connection data was just stored with camera type FIX because the real type is
            // not known yet; ConnectCompleted stores it again with the detected type. The manager
            // is built from that just-stored App.ConnectData.
            AdminSetManager adminSetManager = new AdminSetManager(((App)Application.Current).ConnectData, true);
            adminSetManager.GetCompleted += new AdminSetManager.AdminGetSetCompletedDelegate(AdminGetCompleted);
            adminSetManager.Except += new AdminSetManager.AdminTransactionCompletedDelegate(AdminException);
            // Both the transaction exception and the open exception go to AdminException, so any
            // failure to reach the camera ends in a message box and a reopened login control.
            adminSetManager.OpenExcept += new AdminSetManager.AdminTransactionCompletedDelegate(AdminException);
            // Starts the asynchronous chain; the reply arrives in AdminGetCompleted.
            adminSetManager.Get(GET_CAMERA_MODEL_PARAM.Split(','));
        }

        /// <summary>
        /// カメラへの接続確認完了したときの処理
        /// </summary>
        /// <param name="cameraType">カメラの種類</param>
        private void ConnectCompleted(ConnectionData.CameraType cameraType)
        {
            // ボタン配置変更
            if ((cameraType & ConnectionData.CameraType.PT) == ConnectionData.CameraType.PT)
            {
                // PTはパノラマとビュー制限を表示するのでボタン配置変更
                Control_ContentControl_Panorama.Visibility = Visibility.Visible;
                Control_ContentControl_ViewRestrict.Visibility = Visibility.Visible;

                // ボタンの配置を設定する
                Grid.SetColumn(Control_ContentControl_Mask, 0);
                // Pan/tilt layout: Mask and Panorama in row 0, ViewRestrict and Preset in row 1,
                // Intelligent and Log in row 2, and Record alone in row 3. The bitwise test above
                // sends any camera type that contains every PT bit to this branch.
                Grid.SetRow(Control_ContentControl_Mask, 0);
                Grid.SetColumn(Control_ContentControl_Panorama, 1);
                Grid.SetRow(Control_ContentControl_Panorama, 0);
                Grid.SetColumn(Control_ContentControl_ViewRestrict, 0);
                Grid.SetRow(Control_ContentControl_ViewRestrict, 1);
                Grid.SetColumn(Control_ContentControl_Preset, 1);
                Grid.SetRow(Control_ContentControl_Preset, 1);
                Grid.SetColumn(Control_ContentControl_Intelligent, 0);
                Grid.SetRow(Control_ContentControl_Intelligent, 2);
                Grid.SetColumn(Control_ContentControl_Log, 1);
                Grid.SetRow(Control_ContentControl_Log, 2);
                Grid.SetColumn(Control_ContentControl_Record, 0);
                Grid.SetRow(Control_ContentControl_Record, 3);
            }
            else
            {
                // PTがないのでパノラマとビュー制限を非表示にする
                Control_ContentControl_Panorama.Visibility = Visibility.Collapsed;
                Control_ContentControl_ViewRestrict.Visibility = Visibility.Collapsed;

                // ボタンの配置を設定する
                Grid.SetColumn(Control_ContentControl_Mask, 0);
                // Without pan/tilt, the two hidden buttons give up their cells. Preset moves up
                // beside Mask, each later button moves up one row, and Record ends alone in row 2.
                Grid.SetRow(Control_ContentControl_Mask, 0);
                Grid.SetColumn(Control_ContentControl_Preset, 1);
                Grid.SetRow(Control_ContentControl_Preset, 0);
                Grid.SetColumn(Control_ContentControl_Intelligent, 0);
                Grid.SetRow(Control_ContentControl_Intelligent, 1);
                Grid.SetColumn(Control_ContentControl_Log, 1);
                Grid.SetRow(Control_ContentControl_Log, 1);
                Grid.SetColumn(Control_ContentControl_Record, 0);
                Grid.SetRow(Control_ContentControl_Record, 2);
            }

            // レジストリに登録
            ((App)Application.Current).SetConnectionData(
                Control_UserControl_LoginControl.HostName,
                Control_UserControl_LoginControl.PortNumber,
                Control_UserControl_LoginControl.IsUseSSL,
                Control_UserControl_LoginControl.UserName,
                Control_UserControl_LoginControl.Password,
                Control_UserControl_LoginControl.ProxyUserName,
                Control_UserControl_LoginControl.ProxyPassword,
                cameraType);
            ((App)Application.Current).SetConnectionDataForRegistry();

            // Title表示
            // Get the HostWindow. Do not use window.external* in XBAP.
            Object window = XbapFTHelper.GetHostWindow();
            // The title is set through the script side first. Any failure while loading the helper
            // DLL or making the late-bound calls falls back to setting WindowTitle directly from
            // the application name resource and the host name for the title.
            try
            {
                if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                {
                    // エントリアセンブリと同じフォルダにあるJsXbapIF40.dllを読み込む
                    Assembly aexe = Assembly.GetEntryAssembly();
                    // Same DLL lookup as in the constructor. The static SetWindowTitle receives a
                    // leading true, the host name, the port text and the SSL flag.
                    Assembly outerDllAssembly = Assembly.LoadFrom(aexe.Location.Substring(0, aexe.Location.LastIndexOf('\\')) + "/JsXbapIF40.dll");
                    Type calljs = outerDllAssembly.GetType("JsXbapIF40.CallJSFunction");
                    calljs.InvokeMember("SetWindowTitle", BindingFlags.InvokeMethod, null, null, new object[] { true, Control_UserControl_LoginControl.HostName, Control_UserControl_LoginControl.PortNumber, Control_UserControl_LoginControl.IsUseSSL });
                }
                else
                {
                    Type wtype = Type.GetTypeFromProgID("mhtmlfile");
                    Object windowDocument = wtype.InvokeMember("document", BindingFlags.GetProperty, null, window, null);
                    Object ScriptObject = wtype.InvokeMember("Script", BindingFlags.GetProperty, null, windowDocument, null);
                    // The script-object route calls the function named setWindowTitle with the
                    // same four arguments.
                    ScriptObject.GetType().InvokeMember("setWindowTitle", BindingFlags.InvokeMethod, null, ScriptObject, new object[] { true, Control_UserControl_LoginControl.HostName, Control_UserControl_LoginControl.PortNumber, Control_UserControl_LoginControl.IsUseSSL });
                }
            }
            catch
            {
                // Example: with application name text A and host-for-title text H, the title
                // becomes "A - H".
                this.WindowTitle = (String)AdminToolsResource.GetResource("Other_ApplicationName") + " - " + ((App)Application.Current).ConnectData.HostNameForWindowTitle;
            }
            
            // Evaluates the buttons once right away, before the one-second timer below first
            // ticks. The Loaded handler is what later stops this timer and removes this Tick
            // handler.
            this.SetEnableAdminToolButtons();
            ((App)Application.Current).CheckMutexTimer.Interval = TimeSpan.FromMilliseconds(1000);
            ((App)Application.Current).CheckMutexTimer.Tick += new EventHandler(CheckMutexTimer);
            ((App)Application.Current).CheckMutexTimer.Start();

            // メイン画面を表示する。
            Control_StackPanel_Main.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 直感設定プロトコルの完了デリゲートイベント
        /// </summary>
        /// <param name="code">結果コード</param>
        /// <param name="items">取得項目</param>
        /// <param name="values">取得値</param>
        private void AdminGetCompleted(AdminSetManager.Code code, String[] items, String[] values)
        {
            // エラー
            if (code != AdminSetManager.Code.Complete)
            {
                // AdminException handles any non-Complete code on its own. This return comes
                // before the try below, so the finally block's message is not shown as well.
                AdminException(code);
                return;
            }

            try
            {
                // Only the proxy authentication login variant checks the camera model. The other
                // variant goes straight to the camera information request without reading values.
                if (Control_UserControl_LoginControl.IsProxyAuthVersion)
                {
                    String query = String.Join(",", items);
                    // Continues only when the reply is for exactly the model query and carries a
                    // model value. Otherwise nothing more happens: code is still Complete in the
                    // finally block, so no message is shown and the login control is not reopened.
                    if (query.CompareTo(GET_CAMERA_MODEL_PARAM) == 0 && values[0] != null)
                    {
                        // 対応カメラかチェックする
                        int count = 0;
                        // A linear search using exact, case-sensitive string equality; count ends
                        // equal to the list size only when nothing matched. Example: with six
                        // supported names, a match at the third gives count 2, and no match gives
                        // count 6.
                        for (; count < this.SUPPORTED_CAMERAS.Count; count++)
                        {
                            if (values[0] == this.SUPPORTED_CAMERAS[count])
                            {
                                break;
                            }
                        }

                        // 対応外製品
                        if (count == this.SUPPORTED_CAMERAS.Count)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                                {
                                    AdminToolsMessageBox.ShowMessage(
                                        ((App)Application.Current).MsgBoxEx,
                                        AdminToolsMessageBox.MessageCode.Warning_NotSupport);
                                    // 画面が切り替わらないようにログイン画面へ戻る
                                    Control_UserControl_LoginControl.Open();
                                }));
                            // This return inside the try still runs the finally block, but code is
                            // still Complete there, so only the not-supported message appears.
                            return;
                        }

                        // VBの種類をチェックするためにカメラ情報プロトコルを使う
                        WVHttpManager wvhttpManager = new WVHttpManager(((App)Application.Current).ConnectData, true);
                        // The camera information reply goes to CameraInformationCompletedForPTZ,
                        // and HTTP failures go to CameraInformationExcept.
                        wvhttpManager.GetCameraInformationCompleted += new CameraInformation.InfoCompletedDelegate(this.CameraInformationCompletedForPTZ);
                        wvhttpManager.GetCameraInformationExcept += new HttpProtocol.ExceptionDelegate(this.CameraInformationExcept);
                        wvhttpManager.StartGetCameraInformation(null, CameraInformation.CameraInformationType.UserSetting, -1);
                    }
                }
                else
                {
                    // プロトコルを取得できたのでVBの種類をチェックするためにカメラ情報プロトコルを使う
                    WVHttpManager wvhttpManager = new WVHttpManager(((App)Application.Current).ConnectData, true);
                    wvhttpManager.GetCameraInformationCompleted += new CameraInformation.InfoCompletedDelegate(this.CameraInformationCompletedForPTZ);
                    wvhttpManager.GetCameraInformationExcept += new HttpProtocol.ExceptionDelegate(this.CameraInformationExcept);
                    wvhttpManager.StartGetCameraInformation(null, CameraInformation.CameraInformationType.UserSetting, -1);
                }
            }
            catch
            {
                // 例外が発生した場合はエラーとする
                code = AdminSetManager.Code.OtherPreNormal;
            }
            finally
            {
                // プロトコルで何かしらのエラーが発生した場合
                if (code != AdminSetManager.Code.Complete)
                {
                    // Reached only when an exception in the try changed code to OtherPreNormal,
                    // because the non-Complete case returned earlier. The message here is the
                    // load-settings error, not the connection warnings that AdminException uses.
                    AdminToolsMessageBox.MessageCode msgCode = AdminToolsMessageBox.MessageCode.Error_LoadSettings;
                    this.Dispatcher.Invoke(new Action(
                        delegate
                        {
                            AdminToolsMessageBox.ShowMessage(
                                ((App)Application.Current).MsgBoxEx,
                                msgCode);
                            // ログイン画面が閉じられたため、ログイン画面を再度起動する。
                            Control_UserControl_LoginControl.Open();
                        }));
                }
            }
            return;
        }

        /// <summary>
        /// カメラ情報の完了デリゲートイベント
        /// </summary>
        /// <param name="cameraInfo">カメラ情報の結果</param>
        private void CameraInformationCompletedForPTZ(CameraInformation cameraInfo)
        {
            // カメラ情報取得に成功した場合
            CameraInformation.CameraOperator[] operators;
            // Reads the five parameters named in cameraInfoParameters, converted to the matching
            // types in cameraInfoParametersType; the operators output is not used further here.
            Object[] values = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out operators);
            // Int32.MinValue marks an int value that did not come back, and an empty string does
            // the same for the focus list, so a null entry in values just keeps its default.
            int panMax = Int32.MinValue;
            int tiltMax = Int32.MinValue;
            int zoomDig = Int32.MinValue;
            int zoomMax = Int32.MinValue;
            String focusList = String.Empty;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    // Casting the index to CameraInfoParameter only works because the enum order
                    // matches the parameter array. An index beyond the enum would match no case
                    // and be ignored.
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.PanMovableLimitMax:
                            panMax = (int)values[i];
                            break;
                        case CameraInfoParameter.TiltMovableLimitMax:
                            tiltMax = (int)values[i];
                            break;
                        case CameraInfoParameter.ZoomDigitalBoundary:
                            zoomDig = (int)values[i];
                            break;
                        case CameraInfoParameter.ZoomMovableLimitMax:
                            zoomMax = (int)values[i];
                            break;
                        case CameraInfoParameter.FocusList:
                            focusList = (String)values[i];
                            break;
                    }
                }
            }

            // PTはPanMaxとTiltMaxが取得できる
            if (panMax != Int32.MinValue && tiltMax != Int32.MinValue)
            {
                // PTZの判定条件
                // サポートしていない場合は取得できない可能性があるが、その場合はP/T/ZのIF前提なのでPTZとする
                if ((zoomDig != Int32.MinValue && zoomMax != Int32.MinValue && zoomDig == zoomMax)
                    || (String.IsNullOrEmpty(focusList) || (!String.IsNullOrEmpty(focusList) && focusList == "infinity")))
                {
                    // Trace: with both pan and tilt maxima present, the camera is PT when the
                    // digital zoom boundary equals the zoom maximum (say 100 and 100), or when the
                    // focus list is empty or exactly "infinity". It is PTZ only when the zoom
                    // values differ or are missing and the focus list holds some other text.
                    this.ConnectCompleted(ConnectionData.CameraType.PT);
                }
                else
                {
                    this.ConnectCompleted(ConnectionData.CameraType.PTZ);
                }
            }
            else
            {
                // Reached whenever the pan or the tilt maximum did not come back, whatever the
                // zoom and focus values were.
                this.ConnectCompleted(ConnectionData.CameraType.FIX);
            }
        }

        /// <summary>
        /// 直感設定プロトコルの例外デリゲートイベント
        /// </summary>
        /// <param name="code">結果コード</param>
        private void AdminException(AdminSetManager.Code code)
        {
            bool isErrorCameraAuthentication = false;
            // Nothing is shown once the application has shut down, and a Complete code produces no
            // message at all.
            if (Application.Current != null)
            {
                if (code != AdminSetManager.Code.Complete)
                {
                    // The default message for every code not named below, including
                    // OtherPostNormal, whose case exists only to keep this default.
                    AdminToolsMessageBox.MessageCode msgCode = AdminToolsMessageBox.MessageCode.Warning_CouldNotConnect;
                    switch (code)
                    {
                        case AdminSetManager.Code.OtherErrorPrivilege:
                            msgCode = AdminToolsMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        case AdminSetManager.Code.OtherErrorAuth:
                            msgCode = AdminToolsMessageBox.MessageCode.Warning_AdminCameraAuthentication;
                            // Authentication failures reopen the login control through
                            // Open(false), the same call Connect makes for a non-root user name.
                            isErrorCameraAuthentication = true;
                            break;
                        case AdminSetManager.Code.OtherPostNormal:
                            // 通信が途中で失敗した場合の文言にする
                            break;
                    }
                    this.Dispatcher.Invoke(new Action(
                        delegate
                        {
                            AdminToolsMessageBox.ShowMessage(
                                ((App)Application.Current).MsgBoxEx,
                                msgCode);
                            // ログイン画面が閉じられたため、ログイン画面を再度起動する。
                            if(isErrorCameraAuthentication)
                            {
                                Control_UserControl_LoginControl.Open(false);
                            }
                            else
                            {
                                Control_UserControl_LoginControl.Open();
                            }
                        }));
                }
            }
        }

        /// <summary>
        /// カメラ情報の取得で例外が発生したときの処理
        /// </summary>
        /// <param name="exception">発生した例外</param>
        private void CameraInformationExcept(Exception exception)
        {
            // Starts from the generic could-not-connect message and narrows it only when the
            // exception is a WebException that carries an HTTP response. Any other exception, or a
            // WebException with no response, keeps the default.
            AdminToolsMessageBox.MessageCode msgCode = AdminToolsMessageBox.MessageCode.Warning_CouldNotConnect;
            bool isErrorCameraAuthentication = false;
            WebException sendEx = exception as WebException;
            if (sendEx != null)
            {
                HttpWebResponse httpResponse = sendEx.Response as HttpWebResponse;
                if (httpResponse != null)
                {
                    switch (httpResponse.StatusCode)
                    {
                        // 認証エラー
                        case HttpStatusCode.Unauthorized:
                            // プロキシエラー
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            // Both 401 and 407 count as a camera authentication error, and the
                            // login control is later reopened with Open(false).
                            msgCode = AdminToolsMessageBox.MessageCode.Warning_AdminCameraAuthentication;
                            isErrorCameraAuthentication = true;
                            break;
                        // ユーザ権限不足エラー
                        case HttpStatusCode.Forbidden:
                            msgCode = AdminToolsMessageBox.MessageCode.Warning_InsifficientPrivilege;
                            break;
                        // Multipartのプロトコルで何らかのエラーが返って来た場合、
                        // ステータスコードがOKまたはPaymentRequiredになっているので、
                        // そのまま汎用ダイアログを表示する。
                        case HttpStatusCode.OK:
                        // For a 200 or 402 response, the real result is in the exception message.
                        // The three characters right after the status prefix are read as the error
                        // status: 507 gives the insufficient-privilege warning, and any other
                        // status keeps the generic one.
                        case HttpStatusCode.PaymentRequired:
                            // LivescopeStatusが返って来た場合
                            if(((WebException)exception).Message.StartsWith("Livescope-Status:"))
                            {
                                // エラーステータス
                                string errorStatus = ((WebException)exception).Message.Substring("Livescope-Status:".Length, 3);
                                switch(errorStatus)
                                {
                                    // ユーザ権限不足エラー
                                    case "507":
                                        msgCode = AdminToolsMessageBox.MessageCode.Warning_InsifficientPrivilege;
                                        break;
                                }
                            }
                            break;
                    }
                }
            }

            // アプリケーションが終了していない場合
            if (System.Windows.Application.Current != null)
            {
                // Same message-and-reopen pattern as AdminException, run on the UI thread and
                // skipped once the application has ended.
                this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        AdminToolsMessageBox.ShowMessage(
                            ((App)Application.Current).MsgBoxEx,
                            msgCode);
                        // ログイン画面が閉じられたため、ログイン画面を再度起動する。
                        if (isErrorCameraAuthentication)
                        {
                            Control_UserControl_LoginControl.Open(false);
                        }
                        else
                        {
                            Control_UserControl_LoginControl.Open();
                        }
                    }));
            }
        }

        /// <summary>
        /// 各設定ページのタブを開いた時にMutexの判定を取る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckMutexTimer(object sender, EventArgs e)
        {
            // Called every second while the timer started in ConnectCompleted runs. This is how
            // buttons become enabled again once a page elsewhere releases its mutex.
            this.SetEnableAdminToolButtons();
        }

        /// <summary>
        /// カメラ設定ページのMutex作成を試みる.
        /// </summary>
        /// <param name="tool">カメラ設定ページの種別.</param>
        /// <returns>true:作成に成功した(未使用中だった)false:それ以外の場合.</returns>
        private bool isCreateAdminToolsMutex(ExclusiveStartControl.AdminToolsNames tool)
        {
            // Creates a new ExclusiveStartControl for each call and returns its CheckConflict
            // result unchanged; SetEnableAdminToolButtons treats true as meaning the page group is
            // free.
            ExclusiveStartControl exCon = new ExclusiveStartControl();
            return exCon.CheckConflict(tool);
        }

        /// <summary>
        /// 各設定ページボタンのEnable状態を設定する。
        /// </summary>
        private void SetEnableAdminToolButtons()
        {
            // Probes all three page groups on every call, each through its own mutex: the five
            // camera setting pages share one, and the log page and the recording page each have
            // their own.
            bool adminToolNotUsed = isCreateAdminToolsMutex(ExclusiveStartControl.AdminToolsNames.AdminTool);
            bool logNotUsed = isCreateAdminToolsMutex(ExclusiveStartControl.AdminToolsNames.Log);
            bool recordNotUsed = isCreateAdminToolsMutex(ExclusiveStartControl.AdminToolsNames.Record);

            // 起動中のページのMutexが取得できる(ページが閉じられた)場合は起動中フラグを解除する
            if (this.isAdminToolOpening)
            {
                // An opening flag is only ever cleared here, never set. It stays true while the
                // mutex is taken and drops to false once the mutex is free. Example: after a Log
                // click, isLogOpening is true; while the log page holds its mutex, logNotUsed is
                // false and the flag stays; once the page closes, the flag clears.
                this.isAdminToolOpening = adminToolNotUsed;
            }
            if (this.isLogOpening)
            {
                this.isLogOpening = logNotUsed;
            }
            if (this.isRecordOpening)
            {
                this.isRecordOpening = recordNotUsed;
            }

            // カメラ設定ページへ遷移可能となる条件
            if (adminToolNotUsed && !this.isAdminToolOpening)
            {
                // When a disabled content control's button still has keyboard focus, the control
                // is enabled before Focus is called, so the button keeps focus as its group
                // becomes usable. Only the first matching button in this chain is handled.
                if (!Control_ContentControl_Mask.IsEnabled && Control_Button_Mask.IsFocused)
                {
                    Control_ContentControl_Mask.IsEnabled = true;
                    Control_Button_Mask.Focus();
                }
                else if (!Control_ContentControl_Panorama.IsEnabled && Control_Button_Panorama.IsFocused)
                {
                    Control_ContentControl_Panorama.IsEnabled = true;
                    Control_Button_Panorama.Focus();
                }
                else if (!Control_ContentControl_ViewRestrict.IsEnabled && Control_Button_ViewRestrict.IsFocused)
                {
                    Control_ContentControl_ViewRestrict.IsEnabled = true;
                    Control_Button_ViewRestrict.Focus();
                }
                else if (!Control_ContentControl_Preset.IsEnabled && Control_Button_Preset.IsFocused)
                {
                    Control_ContentControl_Preset.IsEnabled = true;
                    Control_Button_Preset.Focus();
                }
                else if (!Control_ContentControl_Intelligent.IsEnabled && Control_Button_Intelligent.IsFocused)
                {
                    Control_ContentControl_Intelligent.IsEnabled = true;
                    Control_Button_Intelligent.Focus();
                }
            }
            // ログ表示ページへ遷移可能となる条件
            if (logNotUsed && !this.isLogOpening && !Control_ContentControl_Log.IsEnabled && Control_Button_Log.IsFocused)
            {
                // Same focus handling for the log and recording buttons, each gated by its own
                // mutex and opening flag.
                Control_ContentControl_Log.IsEnabled = true;
                Control_Button_Log.Focus();
            }
            // 録画・SD管理表示ページへ遷移可能となる条件
            if (recordNotUsed && !this.isRecordOpening && !Control_ContentControl_Record.IsEnabled && Control_Button_Record.IsFocused)
            {
                Control_ContentControl_Record.IsEnabled = true;
                Control_Button_Record.Focus();
            }

            // Final state for each group: enabled only when its mutex is free and no page of that
            // group opened from here is still marked as opening. The five setting buttons always
            // share one state.
            Control_ContentControl_Mask.IsEnabled = 
                Control_ContentControl_Panorama.IsEnabled = 
                Control_ContentControl_ViewRestrict.IsEnabled = 
                Control_ContentControl_Preset.IsEnabled =
                Control_ContentControl_Intelligent.IsEnabled = adminToolNotUsed && !this.isAdminToolOpening;
            Control_ContentControl_Log.IsEnabled = logNotUsed && !this.isLogOpening;
            Control_ContentControl_Record.IsEnabled = recordNotUsed && !this.isRecordOpening;
        }

        /// <summary>
        /// 管理ツールの言語表示を保持するために設定を保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_AdminViewer_PreviewClick(object sender, RoutedEventArgs e)
        {
            // Runs before the viewer link navigates, so the connection data and the display
            // language are written to the registry first.
            if (Application.Current != null)
            {
                if (((App)Application.Current).ConnectData != null)
                {
                    ConnectionData regConnectionData = ((App)Application.Current).ConnectData;
                    // Any credential that is non-empty in a newly constructed ConnectionData and
                    // differs from the current value overwrites it; empty values never clear
                    // current data. Example: a different stored user name replaces the current
                    // one, while an empty stored password leaves the current password alone.
                    ConnectionData loadConnectionData = new ConnectionData();
                    if (!String.IsNullOrEmpty(loadConnectionData.UserName) && loadConnectionData.UserName.CompareTo(regConnectionData.UserName) != 0)
                    {
                        ((App)Application.Current).ConnectData.UserName = loadConnectionData.UserName;
                    }
                    if (!String.IsNullOrEmpty(loadConnectionData.Password) && loadConnectionData.Password.CompareTo(regConnectionData.Password) != 0)
                    {
                        ((App)Application.Current).ConnectData.Password = loadConnectionData.Password;
                    }
                    if (!String.IsNullOrEmpty(loadConnectionData.ProxyUserName) && loadConnectionData.ProxyUserName.CompareTo(regConnectionData.ProxyUserName) != 0)
                    {
                        ((App)Application.Current).ConnectData.ProxyUserName = loadConnectionData.ProxyUserName;
                    }
                    if (!String.IsNullOrEmpty(loadConnectionData.ProxyPassword) && loadConnectionData.ProxyPassword.CompareTo(regConnectionData.ProxyPassword) != 0)
                    {
                        ((App)Application.Current).ConnectData.ProxyPassword = loadConnectionData.ProxyPassword;
                    }
                }
                ((App)Application.Current).SetConnectionDataForRegistry();
                // Stores the display culture so the next page opened can start in the same
                // language.
                LanguageModeOnRegistry.SetLanguageData(((App)Application.Current).DisplayCulture);
            }
        }

        /// <summary>
        /// マスク・パノラマ・ビュー制限・プリセット・設定共通・録画・SD管理・プライバシーゾーンマスク設定ボタンが押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the sender is a Button, the application is running and the page
            // has a source URI. That last condition also covers every later use of
            // BrowserInteropHelper.Source in this handler.
            Button clickButton = sender as Button;
            if (Application.Current != null && BrowserInteropHelper.Source != null && clickButton != null)
            {
                ConnectionData regConnectionData = ((App)Application.Current).ConnectData;
                ConnectionData loadConnectionData = new ConnectionData();
                // Same credential refresh as in the admin viewer click handler, done before the
                // data is written to the registry below.
                if (!String.IsNullOrEmpty(loadConnectionData.UserName) && loadConnectionData.UserName.CompareTo(regConnectionData.UserName) != 0)
                {
                    ((App)Application.Current).ConnectData.UserName = loadConnectionData.UserName;
                }
                if (!String.IsNullOrEmpty(loadConnectionData.Password) && loadConnectionData.Password.CompareTo(regConnectionData.Password) != 0)
                {
                    ((App)Application.Current).ConnectData.Password = loadConnectionData.Password;
                }
                if (!String.IsNullOrEmpty(loadConnectionData.ProxyUserName) && loadConnectionData.ProxyUserName.CompareTo(regConnectionData.ProxyUserName) != 0)
                {
                    ((App)Application.Current).ConnectData.ProxyUserName = loadConnectionData.ProxyUserName;
                }
                if (!String.IsNullOrEmpty(loadConnectionData.ProxyPassword) && loadConnectionData.ProxyPassword.CompareTo(regConnectionData.ProxyPassword) != 0)
                {
                    ((App)Application.Current).ConnectData.ProxyPassword = loadConnectionData.ProxyPassword;
                }

                // クリック対象によって処理を変更するために、
                // 起動するxbapファイル名とボタンのハイパーリンクを変数に格納しておく
                String launchXbapFileName = String.Empty;
                Hyperlink targetHyperLink = null;
                WindowSearchTimer sw = null;
                // The default label is listed first but is still taken only for names that match
                // no case, and such a click returns before e.Handled is set. Each known button
                // picks its page file, its hyperlink and its group's search timer, and sets that
                // group's opening flag.
                switch(clickButton.Name)
                {
                    default:
                        return;
                    case "Control_Button_Mask":
                        launchXbapFileName = "mask.xbap";
                        targetHyperLink = Control_Hyperlink_Mask;
                        sw = this.searchWindowTimer;
                        this.isAdminToolOpening = true;
                        break;

                    case "Control_Button_Panorama":
                        launchXbapFileName = "panorama.xbap";
                        targetHyperLink = Control_Hyperlink_Panorama;
                        sw = this.searchWindowTimer;
                        this.isAdminToolOpening = true;
                        break;

                    case "Control_Button_ViewRestrict":
                        launchXbapFileName = "viewrestrict.xbap";
                        targetHyperLink = Control_Hyperlink_ViewRestrict;
                        sw = this.searchWindowTimer;
                        this.isAdminToolOpening = true;
                        break;
                    
                    case "Control_Button_Preset":
                        launchXbapFileName = "preset.xbap";
                        targetHyperLink = Control_Hyperlink_Preset;
                        sw = this.searchWindowTimer;
                        this.isAdminToolOpening = true;
                        break;

                    case "Control_Button_Intelligent":
                        launchXbapFileName = "intelligent.xbap";
                        targetHyperLink = Control_Hyperlink_Intelligent;
                        sw = this.searchWindowTimer;
                        this.isAdminToolOpening = true;
                        break;

                    case "Control_Button_Log":
                        launchXbapFileName = "log.xbap";
                        targetHyperLink = Control_Hyperlink_Log;
                        sw = this.searchWindowTimerForLog;
                        this.isLogOpening = true;
                        break;

                    case "Control_Button_Record":
                        launchXbapFileName = "record.xbap";
                        targetHyperLink = Control_Hyperlink_Record;
                        sw = this.searchWindowTimerForRecord;
                        this.isRecordOpening = true;
                        break;
                }

                // 遷移先が存在する場合のみ。
                if (!String.IsNullOrEmpty(launchXbapFileName))
                {
                    // netframework4.0はadmintools*40.xbap開く。
                    if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                    {
                        // Example: mask.xbap becomes mask40.xbap on runtime 4 or later.
                        launchXbapFileName = launchXbapFileName.Replace(".xbap", "40.xbap");
                    }
                    // Re-evaluates the buttons right after the opening flag was set, so the
                    // clicked group's state follows its mutex and flag.
                    this.SetEnableAdminToolButtons();

                    ((App)Application.Current).SetConnectionDataForRegistry();
                    // The connection data and the language are stored before the new page is
                    // opened.
                    LanguageModeOnRegistry.SetLanguageData(((App)Application.Current).DisplayCulture);

                    // ツールウィンドウで開くかどうか
                    Boolean isTool = false;

                    //IE8かどうか
                    Boolean isIE8 = true;

                    object window = XbapFTHelper.GetHostWindow();
                    // Chooses between a tool window and a normal link. On runtime 4 or later, only
                    // a Tool popup setting opens a tool window. Older runtimes do the same when
                    // there is a host window; without one, any setting other than NewTab opens a
                    // tool window.
                    BrowserSettingStatus.WindowPopupType windowPopupType = BrowserSettingStatus.GetPopupsUseNewWindow();
                    String uri = String.Empty;
                    if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                    {
                        if (windowPopupType == BrowserSettingStatus.WindowPopupType.Tool)
                        {
                            // ツールウィンドウで開く
                            isTool = true;
                        }

                        // 起動するxbapのURIを作成する
                        uri = BrowserInteropHelper.Source.AbsoluteUri.Replace("admintools40.xbap", launchXbapFileName);
                    }
                    else
                    {
                        // ホストウィンドウがある場合
                        if (window != null)
                        {
                            if (windowPopupType == BrowserSettingStatus.WindowPopupType.Tool)
                            {
                                isTool = true;
                            }
                        }
                        else
                        {
                            if (windowPopupType != BrowserSettingStatus.WindowPopupType.NewTab)
                            {
                                isTool = true;
                            }
                        }
                        // The launched page's URI is the current one with the title page's file
                        // name swapped, for example …/application/admintools.xbap becomes
                        // …/application/mask.xbap. The runtime 4 branch does the same starting
                        // from admintools40.xbap.
                        uri = BrowserInteropHelper.Source.AbsoluteUri.Replace("admintools.xbap", launchXbapFileName);
                    }
                    if (!BrowserInteropHelper.Source.IsFile)
                    {
                        // Only non-file sources get the lang query, which is why the pid parameter
                        // below starts with ? for file sources and with & otherwise.
                        uri += "?lang=" + ((App)Application.Current).DisplayCulture;
                    }
                    object ver = RegistryControlForVBAdminTools.ReadRegistryValue(@"Software\Microsoft\Internet Explorer\Main", "FullScreen");
                    // A registry value of yes, compared without regard to case, turns off the
                    // window-search setup below; the link is still followed.
                    if (ver is String && ((String)ver).Equals("yes",StringComparison.OrdinalIgnoreCase))
                    {
                        isIE8 = false;
                    }
                    if (isTool)
                    {
                        // ページが開くときの処理
                        try
                        {
                            // netframework4.0は別も呼び出し関数呼ぶ。
                            if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                            {
                                // エントリアセンブリと同じフォルダにあるJsXbapIF40.dllを読み込む
                                Assembly aexe = Assembly.GetEntryAssembly();
                                Assembly outerDllAssembly = Assembly.LoadFrom(aexe.Location.Substring(0, aexe.Location.LastIndexOf('\\')) + "/JsXbapIF40.dll");
                                Type calljs = outerDllAssembly.GetType("JsXbapIF40.CallJSFunction");
                                // The tool-window route opens the page through the script side and
                                // neither starts a search timer nor clicks the hyperlink. Any
                                // exception is swallowed, so the click then changes only the
                                // opening flag and the registry data.
                                calljs.InvokeMember("OpenToolWindow", BindingFlags.InvokeMethod, null, null, new object[] { uri });
                            }
                            else
                            {
                                // CallbackFromJSのWindow Objectはページ表示後にならないと取れないので、
                                // 無理矢理mht経由でScriptオブジェクトのOpenToolWindow関数を呼び出す
                                Type wtype = Type.GetTypeFromProgID("mhtmlfile");
                                Object windowDocument = wtype.InvokeMember("document", BindingFlags.GetProperty, null, window, null);
                                Object ScriptObject = wtype.InvokeMember("Script", BindingFlags.GetProperty, null, windowDocument, null);
                                ScriptObject.GetType().InvokeMember("OpenToolWindow", BindingFlags.InvokeMethod, null, ScriptObject, new object[] { uri });
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        if (isIE8)
                        {
                            // 開くウィンドウのタイトル
                            String windowTitle = String.Empty;

                            // プロセスID
                            String processId = String.Empty;

                            // 開くウィンドウの名前キー
                            String openWindowNameKey = String.Empty;

                            // ウィンドウサイズ
                            Int32 width, height;
                            int pid = Process.GetCurrentProcess().Id;
                            processId = pid.ToString();
                            if (((App)Application.Current).ConnectData != null)
                            {
                                // Builds the window title from the host name. A host ending in ]
                                // is kept whole; any other host containing a colon loses
                                // everything from its last colon. Example: camhost:8080 becomes
                                // camhost, and camhost stays camhost.
                                if (!((App)Application.Current).ConnectData.HostName.EndsWith("]"))
                                {
                                    if (((App)Application.Current).ConnectData.HostName.Split(':').Length >= 2)
                                    {
                                        windowTitle = ((App)Application.Current).ConnectData.HostName.Remove(((App)Application.Current).ConnectData.HostName.LastIndexOf(':'));
                                    }
                                    else
                                    {
                                        windowTitle = ((App)Application.Current).ConnectData.HostName;
                                    }
                                }
                                else
                                {
                                    windowTitle = ((App)Application.Current).ConnectData.HostName;
                                }
                            }
                            // Example for a non-file source:
                            // …/mask40.xbap?lang=<culture>&pid=1234; for a file source:
                            // …/mask40.xbap?pid=1234.
                            uri += BrowserInteropHelper.Source.IsFile ? "?pid=" : "&pid=";
                            uri += processId;

                            // The button name without its Control_Button prefix, such as _Preset,
                            // keys both the window size resources and the application name
                            // resource below.
                            openWindowNameKey = clickButton.Name.Replace("Control_Button", String.Empty);
                            String widthKey = "Other_Width" + openWindowNameKey;
                            String heightKey = "Other_Height" + openWindowNameKey;

                            // プリセット情報ページはカメラの種類により画面サイズを変更する
                            if(openWindowNameKey == "_Preset")
                            {
                                // Preset windows have a size for each camera type: _PTZ, _FIX or
                                // _PT is appended, and a type that matches none of these leaves
                                // the key unchanged.
                                if(((App)Application.Current).ConnectData.CamType == ConnectionData.CameraType.PTZ)
                                {
                                    widthKey += "_PTZ";
                                    heightKey += "_PTZ";
                                }
                                else if(((App)Application.Current).ConnectData.CamType == ConnectionData.CameraType.FIX)
                                {
                                    widthKey += "_FIX";
                                    heightKey += "_FIX";
                                }
                                else if (((App)Application.Current).ConnectData.CamType == ConnectionData.CameraType.PT)
                                {
                                    widthKey += "_PT";
                                    heightKey += "_PT";
                                }
                            }

                            if(openWindowNameKey == "_Mask" || openWindowNameKey == "_ViewRestrict")
                            {
                                // Mask and view restriction windows only tell PTZ apart from
                                // everything else, and everything else gets _PTFIX.
                                if(((App)Application.Current).ConnectData.CamType == ConnectionData.CameraType.PTZ)
                                {
                                    widthKey += "_PTZ";
                                    heightKey += "_PTZ";
                                }
                                else
                                {
                                    widthKey += "_PTFIX";
                                    heightKey += "_PTFIX";
                                }
                            }

                            if(openWindowNameKey == "_Preset" || openWindowNameKey == "_Mask" || openWindowNameKey == "_ViewRestrict" || openWindowNameKey == "_Intelligent")
                            {
                                Size size = ImageSizeForVBAdminTools.GetDisplayImageSize();
                                // _Large is appended only when the width differs from 480 and the
                                // height also differs from 270. Example: a 640 by 360 image gives
                                // Other_Width_Preset_PTZ_Large; 480 by 360 keeps the key without
                                // _Large.
                                if((int)size.Width != 480 && (int)size.Height != 270)
                                {
                                    widthKey += "_Large";
                                    heightKey += "_Large";
                                }
                            }
                            
                            // リソースからウィンドウサイズを取得する
                            width = (int)AdminToolsResource.GetResource(widthKey);
                            // Each resource value is cast straight to int, so every composed key
                            // must exist and hold an int.
                            height = (int)AdminToolsResource.GetResource(heightKey);
                            // 120DPI以上の場合はウィンドウサイズを拡大する
                            if (XbapFTHelper.IsBrowserTypeIE())
                            {
                                Single firstDpiDScaleX = (Single)96.0;
                                Single firstDpiDScaleY = (Single)96.0;
                                // Both scales start at 96 and are replaced by GetDpi through the
                                // ref arguments.
                                XbapFTHelper.GetDpi(((App)Application.Current).MainWindow, ref firstDpiDScaleX, ref firstDpiDScaleY);
                                if (firstDpiDScaleX >= 120 && firstDpiDScaleY >= 120)
                                {
                                    // At 120 DPI or more on both axes, the size is scaled by 1.25
                                    // and padded. Example: 800 by 600 becomes 1000 + 3 = 1003 by
                                    // 750 + 8 = 758. Ceiling only changes the result for sizes not
                                    // divisible by 4, such as 801 giving 1002 before padding.
                                    width = (int)Math.Ceiling((Double)width * 1.25) + 3;
                                    height = (int)Math.Ceiling((Double)height * 1.25) + 8;
                                }
                            }

                            // 管理メニューを閉じれないようにウィンドウサーチタイマーのTagに情報を保持
                            sw.Tag = new Object[] { launchXbapFileName, 
                                                    processId,
                                                    (String)AdminToolsResource.GetResource("Other" + openWindowNameKey + "ApplicationName"),
                                                    windowTitle,
                                                    width,
                                                    height};
                            // ウィンドウサーチタイマーの監視を開始
                            sw.Start();
                        }
                        // Reached whether or not the full-screen check passed; only the
                        // window-search setup above depends on it.
                        targetHyperLink.NavigateUri = new Uri(uri);

                        // 各ページを開く
                        targetHyperLink.DoClick();
                    }
                }
            }
            // Marks the routed event handled on every path that did not return at the default
            // switch label, including clicks from senders that are not buttons.
            e.Handled = true;
        }

        /// <summary>
        /// JScriptからカメラ表示言語を設定する
        /// </summary>
        /// <param name="langMode">言語モード文字列</param>
        public void SetDisplayLang(String langMode)
        {
            // Called from the constructor's fallback path. A non-empty langMode is used as given,
            // and an empty one falls back to the current UI culture name.
            if (Application.Current != null)
            {
                // 表示言語を設定する
                ((App)Application.Current).DisplayCulture = this.GetModeInSupportedLanguage(langMode);
                // NumericUpDownControlなどのベース言語を設定する。
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(((App)Application.Current).DisplayCulture == ViewLanguage.ZH ? ViewLanguage.ZH_HANS : ((App)Application.Current).DisplayCulture);
                // Each of the three dictionaries is loaded from a satellite resource DLL first, or
                // from the built-in pack URI otherwise, and appended to the App's merged
                // dictionaries. Repeated calls keep appending, and in WPF resource lookup the
                // dictionary added last wins.
                ResourceDictionary resource = ResourceLoader.LoadResource("AdminToolsResources.resources.dll", "AdminToolsResources.baml");
                if (resource != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(resource);
                }
                else
                {
                    // 対応言語でなければ英語にする。
                    if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                    {
                        ((App)Application.Current).DisplayCulture = ViewLanguage.EN;
                        // Falls back to English only when the satellite load failed and the UI
                        // culture's two-letter code is not in the global model list, so the
                        // built-in resources are then paired with an English culture.
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                    }
                    // 読み込めなかった場合は既定のリソースを使用する
                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminToolsResources;component/AdminToolsResources.xaml") });
                }

                resource = ResourceLoader.LoadResource("AdminCommonResources.resources.dll", "AdminCommonResources.baml");
                if (resource != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(resource);
                }
                else
                {
                    // 読み込めなかった場合は既定のリソースを使用する
                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminCommonResources;component/AdminCommonResources.xaml") });
                }

                resource = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
                if (resource != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(resource);
                }
                else
                {
                    // 読み込めなかった場合は既定のリソースを使用する
                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
                }

                TextFormattingModeSetup.SetTextFormattingMode(this);

                // ローカライズ
                WindowTitle = (String)AdminToolsResource.GetResource("Other_ApplicationName");
                // These captions are read after the merged dictionaries change, so they come from
                // the newly loaded language.
                Control_Button_AdminViewer.ButtonText = (String)AdminToolsResource.GetResource("Other_AdminViewerButton");
                Control_Button_SettingPage.ButtonText = (String)AdminToolsResource.GetResource("Other_SettingPageButton");
                Control_Button_TopPage.ButtonText = (String)AdminToolsResource.GetResource("Other_TopPageButton");

                // EULA
                eulaControl.SetDisplayLang();

                if (BrowserInteropHelper.Source != null)
                {
                    // 各設定ページへ遷移するリンク
                    if (BrowserInteropHelper.Source.IsFile)
                    {
                        // オフライン
                        if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            // Offline admin viewer link: the title page path is replaced by a
                            // folder named after the display culture, so
                            // …/application/admintools40.xbap becomes
                            // …/viewer/admin/<culture>/admin.html.
                            Control_Button_AdminViewer.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools40.xbap",
                            "/viewer/admin/" + ((App)Application.Current).DisplayCulture + "/admin.html"));
                        }
                        else
                        {
                            Control_Button_AdminViewer.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools.xbap",
                            "/viewer/admin/" + ((App)Application.Current).DisplayCulture + "/admin.html"));
                        }
                    }
                    else
                    {
                        // オンライン
                        if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            // Online link: the same path swap, but the language goes in a query,
                            // giving …/viewer/admin/index.html?lang= followed by the display
                            // culture.
                            Control_Button_AdminViewer.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools40.xbap",
                            "/viewer/admin/index.html?lang=" + ((App)Application.Current).DisplayCulture));
                        }
                        else
                        {
                            Control_Button_AdminViewer.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools.xbap",
                            "/viewer/admin/index.html?lang=" + ((App)Application.Current).DisplayCulture));
                        }
                    }

                    // ライブ画面に戻る
                    // 共通
                    String topUriQuery = String.Empty;
                    if (BrowserInteropHelper.Source.IsFile)
                    {
                        // オフライン
                        if (((App)Application.Current).DisplayCulture.Equals(ViewLanguage.EN, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Offline top page: English uses index.html, and any other culture
                            // uses index- plus its lower-cased name, so a culture named Xy gives
                            // /index-xy.html.
                            topUriQuery = "/index.html";
                        }
                        else
                        {
                            topUriQuery = "/index-" + ((App)Application.Current).DisplayCulture.ToLower() + ".html";
                        }
                    }
                    else
                    {
                        // オンライン
                        topUriQuery = "/?lang=" + ((App)Application.Current).DisplayCulture;
                    }

                    // ライブ画面への遷移
                    if (BrowserInteropHelper.Source.IsFile)
                    {
                        // オフライン
                        if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            Control_Button_TopPage.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools40.xbap",
                            topUriQuery));
                        }
                        else
                        {
                            Control_Button_TopPage.NavigateUri = new Uri(
                            BrowserInteropHelper.Source.AbsoluteUri.Replace(
                            "/application/admintools.xbap",
                            topUriQuery));
                        }
                    }
                    else
                    {
                        // オンライン
                        Control_Button_SettingPage.NavigateUri = new Uri(
                        BrowserInteropHelper.Source.GetLeftPart(UriPartial.Authority) +
                        "/admin/index.html?lang=" + ((App)Application.Current).DisplayCulture);
                        // Online links are rebuilt from the source's scheme, host and port only,
                        // dropping its path. The settings page link is set only here, matching the
                        // constructor, which shows that button only for non-file sources.
                        Control_Button_TopPage.NavigateUri = new Uri(
                        BrowserInteropHelper.Source.GetLeftPart(UriPartial.Authority) +
                        topUriQuery);
                    }
                }

                // リソース読み込み成功
                Control_ScrollViewer_Main.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 言語モードをキープする。
        /// </summary>
        /// <param name="langMode"></param>
        public void KeepLangMode(String langMode)
        {
            if (Application.Current != null)
            {
                // BackForwardバグに対応
                ((App)Application.Current).IsKeepLangMode = true;
                // Stores the language in the registry and sets the App's keep flag without
                // changing DisplayCulture or the loaded resources; an empty langMode stores the
                // current UI culture name.
                LanguageModeOnRegistry.SetLanguageData(this.GetModeInSupportedLanguage(langMode));
            }
        }

        /// <summary>
        /// Windowタイトルに言語バージョンを入れるためにJScriptから呼ばれる。
        /// </summary>
        /// <param name="langMode">言語モード文字列</param>
        public void SetWindowTitle(String langMode)
        {
            if (Application.Current != null)
            {
                // 表示言語を設定してタイトルを更新する
                ((App)Application.Current).DisplayCulture = this.GetModeInSupportedLanguage(langMode);
                // Only DisplayCulture and the title change here; unlike SetDisplayLang, the merged
                // dictionaries are not reloaded.
                this.WindowTitle = (String)AdminToolsResource.GetResource("Other_ApplicationName");
            }
        }

        /// <summary>
        /// Returns a non-empty langMode unchanged, without checking it against any list of
        /// languages, and returns the current UI culture name for null or empty input.
        /// </summary>
        private String GetModeInSupportedLanguage(String langMode)
        {
            if (String.IsNullOrEmpty(langMode))
            {
                return Thread.CurrentThread.CurrentUICulture.Name;
            }
            else
            {
                return langMode;
            }
        }

        #endregion
    }
}
