/*
 * A licence-agreement user control. SetDisplayLang fills the text box from a resource, decoded as
 * GB18030 when the UI language matches ViewLanguage.ZH and as UTF-8 otherwise, and falls back to
 * the English resource. Both buttons share one click handler. It writes DWORD 0 (accept) or 1
 * (decline) under REGISTRY_KEY_NAME and then raises Closed. IsAgreement reads that value back, but
 * always reports agreement when the application was launched from a non-file source.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Common.Tools;
using Microsoft.Win32;
using System.Windows.Interop;

namespace Selnevel.AdminTool.AdminCommon
{
    /// <summary>
    /// EULAControl.xaml 的交互逻辑
    /// </summary>
    public partial class EULAControl : UserControl
    {
        /// <summary>
        /// 注册表中保存的Value Name
        /// </summary>
        public const string REGISTRY_KEY_NAME = "ShowEULA";

        /// <summary>
        /// Resource name of the agreement text, passed to ResourceLoader for both the
        /// current-language and English lookups.
        /// </summary>
        public const string VBTOOLS_EULA_FAILENAME = "VBTools.txt";

        /// <summary>
        /// 销毁
        /// </summary>
        /// <param name="isAccept">判断是否同意</param>
        public delegate void ClosedDelegate(bool isAccept);
        /// <summary>
        /// 销毁事件
        /// </summary>
        public event ClosedDelegate Closed;

        /// <summary>
        /// EULAControl构造函数，初始化Foucs
        /// </summary>
        public EULAControl()
        {
            InitializeComponent();
            // Initial keyboard focus goes to the decline button rather than accept.
            Control_Button_NotAccept.Focus();
        }

        /// <summary>
        /// 获取是否已经选择了同意这个协议（且不是在线版）
        /// </summary>
        public bool IsAgreement
        {
            get
            {
                // BrowserInteropHelper.Source holds the launch address. A non-file address returns
                // true without touching the registry.
                if (BrowserInteropHelper.Source != null && !BrowserInteropHelper.Source.IsFile)
                {//表明是在线发布版，直接返回同意状态
                    return true;
                }

                object regValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_NAME);
                // Only a boxed int equal to 0 counts as accepted. A missing value, another type,
                // or the 1 written on decline all give false.
                if (regValue != null && regValue is int)
                {
                    int tempValue = (int)regValue;
                    if (tempValue == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The constructor does not load the text, so this must be called to fill the text box.
        /// </summary>
        public void SetDisplayLang()
        {
            Encoding noticeEncoding = Encoding.UTF8;
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase))
            {
                // The encoding depends only on the UI culture, not on which of the two resources
                // is eventually found.
                noticeEncoding = Encoding.GetEncoding("GB18030");
            }

            object content = ResourceLoader.LoadResource(EULAControl.VBTOOLS_EULA_FAILENAME, string.Empty, true, false);
            // A null or empty byte array triggers the English lookup; the cast assumes the loader
            // returns byte[].
            if (content == null || ((byte[])content).Length == 0)
            {
                content = ResourceLoader.LoadResource(ViewLanguage.EN, EULAControl.VBTOOLS_EULA_FAILENAME, string.Empty, true, false);
            }
            // If both lookups return null, the text box keeps whatever it held before.
            if (content != null)
            {
                Control_TextBox_EULA.Text = noticeEncoding.GetString((byte[])content);
            }
        }

        /// <summary>
        /// 接受或者不接受事件响应
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void Control_Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            // Any sender that is not a Button named like the accept button counts as a decline.
            bool isAccept = (sender is Button) && ((Button)sender).Name == Control_Button_Accept.Name;

            // Written before Closed is raised, so handlers that read IsAgreement already see the
            // new choice.
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_NAME, isAccept ? 0 : 1, RegistryValueKind.DWord);
            if (Closed != null)
            {
                Closed(isAccept);
            }
        }

    }
}
