/*
 * A WPF user control made of a button and a hyperlink. Clicking the button raises PreviewClick and
 * then opens the hyperlink's address. The button text goes to the button's Content, while the
 * address and target go to the hyperlink. When the target is "_blank" and the browser setting in
 * the registry asks for tabs, the control first tries to open the address through a script call.
 * If that returns early it skips the hyperlink's own DoClick; otherwise it falls back to DoClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace Selnevel.AdminTool.AdminCommon
{
    /// <summary>
    /// AdminLinkButton.xaml 的交互逻辑
    /// </summary>
    public partial class AdminLinkButton : UserControl
    {
        /// <summary>
        /// 按钮点击前事件
        /// </summary>
        public event RoutedEventHandler PreviewClick;

        /// <summary>
        /// AdminLinkButton构造函数，初始化资源
        /// </summary>
        public AdminLinkButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 按钮本体Click响应
        /// </summary>
        /// <param name="sender">发送源</param>
        /// <param name="e">Route事件数据</param>
        private void Control_Button_Link_Click(object sender, RoutedEventArgs e)
        {
            // With no address set, a click does nothing at all, and PreviewClick is not raised
            // either.
            if (Control_HyperLink_Link.NavigateUri != null)
            {
                if (PreviewClick != null)
                {
                    // Raised with the button's own sender and arguments, before any navigation
                    // starts.
                    PreviewClick(sender, e);
                }

                // The script path is tried only for "_blank" when the popup setting is Tab
                // (registry value 2). Auto, the result when the value is unset, and Window both go
                // straight to DoClick.
                if (TargetName == "_blank" && BrowserSettingStatus.GetPopupsUseNewWindow() == BrowserSettingStatus.WindowPopupType.Tab)
                {
                    // Any exception in here is swallowed and control falls through to DoClick. The
                    // same happens on an older runtime when no host window is found.
                    try
                    {
                        // On runtime major version 4 or higher, OpenWindow is invoked as a static
                        // method with the address string. The return then skips DoClick.
                        if (Selnevel.Common.Tools.CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            Assembly CurrentAssembly = Assembly.GetEntryAssembly();
                            // The folder comes from cutting the entry assembly's Location at its
                            // last backslash, and the file name is appended with a forward slash.
                            Assembly loadAssembly = Assembly.LoadFrom(CurrentAssembly.Location.Substring(0, CurrentAssembly.Location.LastIndexOf('\\')) + "/JsXbapIF40.dll");
                            Type downTest = loadAssembly.GetType("JsXbapIF40.CallJSFunction");
                            downTest.InvokeMember("OpenWindow", System.Reflection.BindingFlags.InvokeMethod,
                                null, null, new object[] { Control_HyperLink_Link.NavigateUri.ToString() });
                            return;
                        }
                        //NOTE:打开新窗口，这里是.Net4以下的处理
                        var host = Selnevel.Common.NetWork.XbapFTHelper.GetHostWindow();
                        // Below version 4, a COM type is obtained by ProgID and used to read the
                        // host's document. Its Script object then gets the OpenWindow call.
                        if (host != null)
                        {
                            //调用JS脚本调用客户端浏览器Window.Open
                            Type type = Type.GetTypeFromProgID("mhtmlfile");
                            var doc = type.InvokeMember("document", System.Reflection.BindingFlags.GetProperty, null, host, null);
                            object script = type.InvokeMember("Script", System.Reflection.BindingFlags.GetProperty, null, doc, null);

                            script.GetType().InvokeMember("OpenWindow", System.Reflection.BindingFlags.InvokeMethod,
                                null, script, new object[] { Control_HyperLink_Link.NavigateUri.ToString() });
                            return;
                        }
                    }
                    catch { }
                }

                //完成
                Control_HyperLink_Link.DoClick();
            }
        }

        /// <summary>
        /// 按钮文字 
        /// </summary>
        public string ButtonText
        {
            // The cast expects Content to be a string or null; any other content assigned
            // elsewhere throws InvalidCastException.
            get { return (string)Control_Button_Link.Content; }
            set { Control_Button_Link.Content = value; }
        }

        /// <summary>
        /// 按钮关联连接地址
        /// </summary>
        public Uri NavigateUri
        {
            get { return Control_HyperLink_Link.NavigateUri; }
            set { Control_HyperLink_Link.NavigateUri = value; }
        }

        /// <summary>
        /// 按钮关联链接地址打开的目标位置
        /// </summary>
        public string TargetName
        {
            get { return Control_HyperLink_Link.TargetName; }
            set { Control_HyperLink_Link.TargetName = value; }
        }
    }
}
