using System.Windows;
using System.Windows.Controls;
using Selnevel.SXGATools.Common.Tools;

namespace Selnevel.SXGATools.AdminTools
{
    /// <summary>
    /// AdminTools用起動フレーム
    /// </summary>
    public partial class AdminToolsFrame : Page
    {
        /// <summary>
        /// EULA表示に関わるレジストリキー名
        /// </summary>
        public const string REGISTRY_KEY_NAME = "ShowEULA";

    }
}
