using System;

using System.Windows.Media;          //SolidColorBrush Color

namespace Selnevel.Intelligent.View
{
    /// <summary>
    /// リストボックス内の登録データ
    /// </summary>
    public class ListViewData
    {
        /// <summary>
        /// 管理番号
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// 領域個定タイプ
        /// </summary>
        public string Type { get; set; }
        
        /// <summary>
        /// 状態
        /// </summary>
        public string Active { get; set; }

        /// <summary>
        /// 色
        /// </summary>
        public SolidColorBrush Color { get; set; }

    }
}
