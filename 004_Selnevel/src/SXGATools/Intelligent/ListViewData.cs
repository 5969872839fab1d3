/*
 * Holds one row of the action setting list: a number, type and active texts, and a brush for its
 * color. The properties only wrap their fields and raise no change notification, so a bound list
 * view only sees changes when its rows are replaced or refreshed.
 */
using System.Windows.Media;

namespace Selnevel.SXGATools.Intelligent
{
    /// <summary>
    /// アクション設定リストデータクラス
    /// </summary>
    public class ListViewData
    {
        private int _no;
        /// <summary>
        /// No取得を行う
        /// </summary>
        public int No
        {
            get { return _no; }
            set { _no = value; }
        }
        private string _type;
        /// <summary>
        /// Type取得を行う
        /// </summary>
        public string Type 
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _active;
        /// <summary>
        /// Active取得を行う
        /// </summary>
        public string Active
        {
            get { return _active; }
            set { _active = value; }
        }
        /// <summary>
        /// Null unless set; the row's display depends on whatever brush the caller assigns.
        /// </summary>
        private SolidColorBrush _color;
        /// <summary>
        /// Color取得を行う
        /// </summary>
        public SolidColorBrush Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
