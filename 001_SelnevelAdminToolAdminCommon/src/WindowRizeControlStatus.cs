/*
 * BrowserSettingStatus reads the Internet Explorer tabbed-browsing popup setting from the registry
 * and maps it to WindowPopupType. WindowSearchTimer is a dispatcher timer that polls every 300 ms
 * for an iexplore process whose main window title matches either of two substring pairs. When it
 * finds one, it resizes that window. The caller sets Tag to a six-element array (four title parts,
 * then width and height), calls Init, then Start. Retries continue until a match or roughly ten
 * minutes of accumulated intervals.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Selnevel.Common.Tools;
using System.Windows.Threading;

namespace Selnevel.AdminTool.AdminCommon
{
    /// <summary>
    /// 表示浏览器的设置状态
    /// </summary>
    public class BrowserSettingStatus
    {
        /// <summary>
        /// 窗口弹出类型
        /// </summary>
        public enum WindowPopupType
        {
            /// <summary>
            /// 自动
            /// </summary>
            Auto = 0,
            /// <summary>
            /// 窗口
            /// </summary>
            Window = 1,
            /// <summary>
            /// 标签页
            /// </summary>
            Tab = 2,
            /// <summary>
            /// 工具窗口（新窗口）
            /// </summary>
            Tool = Window,
            /// <summary>
            /// 新窗口
            /// </summary>
            New = Window,
            /// <summary>
            /// 新标签页
            /// </summary>
            NewTab = Tab
        }

        /// <summary>
        /// Subkey read together with the value name below; both go to
        /// RegistryControlForVBAdminTools.
        /// </summary>
        private const string REGISTRY_SUB_KEY_NAME_TABBROWSING = @"SOFTWARE\Microsoft\Internet Explorer\TabbedBrowsing";

        private const string REGISTRY_KEY_NAME_POPUPWINDOW = @"PopupsUseNewWindow";

        /// <summary>
        /// 获取窗口弹出方式，若未在注册表中设置此值，则弹出方式为自动的
        /// </summary>
        /// <returns>弹出方式</returns>
        public static WindowPopupType GetPopupsUseNewWindow()
        {
            // The "as int?" conversion yields null for a missing or non-int value, which maps to
            // Auto. Any int is cast unchecked, e.g. 2 becomes Tab, and 5 becomes an unnamed enum
            // value.
            int? value = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_SUB_KEY_NAME_TABBROWSING, REGISTRY_KEY_NAME_POPUPWINDOW) as int?;
            if (value != null)
            {
                return (WindowPopupType)value.Value;
            }
            return WindowPopupType.Auto;
        }
    }

    /// <summary>
    /// 窗口大小控制计时器
    /// </summary>
    public class WindowSearchTimer : DispatcherTimer
    {
        /// <summary>
        /// Accumulated retry time in minutes. Each failed tick adds 300 ms, i.e. 0.005.
        /// </summary>
        private double totalTimeSpan = 0;

        /// <summary>
        /// 构造窗口大小控制计时器
        /// </summary>
        public WindowSearchTimer()
        {
            Interval = TimeSpan.FromMilliseconds(300);
            Tick += new EventHandler(WindowSearchTimer_Tick);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Stops the timer and clears the retry total but does not start it; the caller must
            // call Start.
            if (IsEnabled)
            {
                Stop();
            }
            totalTimeSpan = 0;
        }

        /// <summary>
        /// 计时器终止运行，相当于处理完成
        /// </summary>
        /// <param name="sender">触发sender</param>
        /// <param name="e">参数</param>
        void WindowSearchTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means each tick makes one attempt, and the timer runs again only
            // through the retry branch.
            Stop();

            // A Tag that is not an object[] throws here. A null Tag or a length other than 6
            // simply leaves the timer stopped.
            object[] tag = (object[])Tag;
            if (tag != null && tag.Length == 6)
            {
                bool isSuccess = false;
                string str1 = tag[0].ToString();
                string str2 = tag[1].ToString();
                string str3 = tag[2].ToString();
                string str4 = tag[3].ToString();
                // Width and height are parsed from their string forms; non-numeric values throw
                // FormatException out of the handler.
                int width = int.Parse(tag[4].ToString());
                int height = int.Parse(tag[5].ToString());

                Process[] ps = Process.GetProcessesByName("iexplore");
                foreach (Process p in ps)
                {
                    // The first pair matches without checking the window handle; the second pair
                    // also requires a non-zero handle.
                    if ((p.MainWindowTitle.Contains(str1) && p.MainWindowTitle.Contains(str2))
                        || (p.MainWindowTitle.Contains(str3) && p.MainWindowTitle.Contains(str4) && p.MainWindowHandle != IntPtr.Zero))
                    {
                        // Only the first matching process is resized.
                        WindowLayout.SetWindowSize(p.MainWindowHandle, width, height);
                        isSuccess = true;
                        break;
                    }
                }

                if (!isSuccess)
                {
                    // Starting from 0 and adding 0.005 per failed tick, the check still passes at
                    // exactly 10, giving about 2001 retries. After that the timer stays stopped,
                    // and the total keeps its value until Init.
                    if (totalTimeSpan <= 10)//大于10分钟，马上终止查找
                    {
                        totalTimeSpan += Interval.TotalMinutes;
                        Start();
                    }
                }
                else
                {
                    // A success clears the total, so a later Start gets the full retry span again.
                    totalTimeSpan = 0;
                }
            }
        }
    }
}
