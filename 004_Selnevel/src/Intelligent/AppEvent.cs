using System;
using System.Windows;
using System.Windows.Controls;
using Selnevel.Intelligent.Control;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.NetWork.AdminSet;

namespace Selnevel.Intelligent
{
    #region Event
    /// <summary>
    /// SelectedRule is not set by the constructor and stays null unless the sender assigns it.
    /// </summary>
    public class ScreenLockEventArgs : EventArgs
    {
        /// <summary>
        /// 応答操作権限状態 （true = 起動完了、false = 未起動を示す)
        /// </summary>
        public bool IsLock { get; set; }
        /// <summary>
        /// 応答操作権限状態 （true = 権限あり、false = 権限無しを示す)
        /// </summary>
        public bool ControlRight { get; set; }

        /// <summary>
        /// 応答操作権限クリア時用、選択されているルール : FocusRuleNo 選択された権限クリア時に、ルール番号を取得する。
        /// （選択ルールを保ちます)
        /// </summary>
        public IntelligentRuleParameter SelectedRule { get; set; }
        /// <summary>
        /// 応答操作権限状態を取得する
        /// </summary>
        /// <param name="isLock">ロック状態</param>
        /// <param name="controlRight">応答操作権限状態</param>
        public ScreenLockEventArgs(bool isLock, bool controlRight)
        {
            this.IsLock = isLock;
            this.ControlRight = controlRight;
        }
    }

    /// <summary>
    /// 設置設定ダイアログサブメニューのイベントに対する処理
    /// </summary>
    public class CameraFixEventArgs : EventArgs
    {
        /// <summary>
        /// IsFix carries the fix state chosen in the installation settings submenu.
        /// </summary>
        public bool IsFix { get; set; }
        public CameraFixEventArgs(bool fix)
        {
            this.IsFix = fix;
        }
    }
    #endregion
}
