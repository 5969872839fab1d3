/*
 * Lets the user pick a rule number and a rule type and passes them to the host, which supplies the
 * three delegates. InitDialog fills the number list from the rule manager before the dialog is
 * shown. On OK, SetRuleControlAddRuleList receives the number and a 1-based type code. The dialog
 * closes only if that call returns true and CloseAddDialog is set, and then shows an area or line
 * setup message according to the new rule's drawing mode. Cancel calls CancelBtnClick and then
 * CloseAddDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Intelligent.Model;

namespace Selnevel.Intelligent
{
    public partial class AddRuleDialogControl : UserControl
    {
        #region DelegateFunction
        /// <summary>
        /// AddRuleDialogで編集された条件をルール設定画面のStackPanelに差し込む処理を実行するデリゲート
        /// </summary>
        /// <param name="ruleNo">ルール番号</param>
        /// <param name="ruleType">ルール条件</param>
        /// <returns>処理の成功/失敗 失敗した場合はfalse</returns>        
        public Func<int, int, bool> SetRuleControlAddRuleList;
        #endregion

        #region Delegate
        /// <summary>
        /// Set by the host to close the dialog. OK calls it only after a successful insert. Cancel
        /// calls it whenever it is set.
        /// </summary>
        public Action CloseAddDialog;
        public Action CancelBtnClick;
        #endregion

        #region constructor
        public AddRuleDialogControl()
        {
            InitializeComponent();
        }
        #endregion

        #region public method

        public void InitDialog()
        {
            Control_ComboBox_No.Visibility = Visibility.Visible;
            // The OK handler casts the selected item to string and parses it as an int, so these
            // items are expected to be numeric strings.
            Control_ComboBox_No.ItemsSource =
                ((App)Application.Current).AllParameters.RuleManager.GetRuleTypeNoneArray();
            // Preselecting the first entry gives OK an item to parse without the user choosing
            // one.
            Control_ComboBox_No.SelectedIndex = 0;
            Control_ComboBox_No.ReleaseMouseCapture();
        }

        #endregion

        #region eventhandle

        /// <summary>
        /// OKボタンクリック処理
        /// ルール設定のStackpanelにダイアログ設定値であるルールを追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Hidden while the insert runs. It is made visible again in the else branch when the
            // dialog stays open.
            Control_ComboBox_No.Visibility = Visibility.Collapsed;

            // Both drop-downs are closed so neither list stays open when the dialog closes.
            Control_ComboBox_No.IsDropDownOpen = false;
            Control_ComboBox_Type.IsDropDownOpen = false;

            int ruleno = int.Parse((string)Control_ComboBox_No.SelectedItem);

            // The type code is the list position plus one. For example, the third entry (index 2)
            // gives code 3; no selection (index -1) gives 0.
            int ruletypecode = Control_ComboBox_Type.SelectedIndex+1;

            bool FlgRulesetLane = false;
            if (SetRuleControlAddRuleList != null)
            {
                FlgRulesetLane = SetRuleControlAddRuleList(ruleno, ruletypecode);
            }
            // Both conditions must hold. Otherwise the dialog stays open and the number box is
            // shown again.
            if ((CloseAddDialog != null) && (FlgRulesetLane != false))
            {
                CloseAddDialog();

                // ルール番号からインテリジェントルールパラメーターを取得
                IntelligentRuleParameter tempRuleParam = ((App)Application.Current).AllParameters.RuleManager.GetByRuleNo(ruleno);
                // The rule that was just added is looked up. Polygon mode gives the area message
                // and Line mode gives the line message; any other mode shows nothing.
                if (tempRuleParam != null)
                {
                    // 領域設定ダイアログの表示判定
                    if (IntelligentSettingToolValue.DrawMode.Polygon == tempRuleParam.SettingToolInfo)
                    {
                        IntelligentSettingToolMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                                                                     IntelligentSettingToolMessageBox.MessageCode.
                                                                         Information_Set_Area);
                    }
                    // ライン設定ダイアログの表示判定
                    if (IntelligentSettingToolValue.DrawMode.Line == tempRuleParam.SettingToolInfo)
                    {
                        IntelligentSettingToolMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                                                                     IntelligentSettingToolMessageBox.MessageCode.
                                                                         Information_Set_Line);
                    }
                }
            }
            else
            {
                Control_ComboBox_No.Visibility = Visibility.Visible;
            }
        }

        private void Control_Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelBtnClick != null)
            {
                CancelBtnClick();
            }
            // An exception from CloseAddDialog is caught and ignored here. An exception from
            // CancelBtnClick is not caught.
            try
            {
                if (CloseAddDialog != null)
                {
                    CloseAddDialog();
                }
            }
            catch
            {
            }
        }


        private void Control_ComboBox_No_DropDownOpened(object sender, EventArgs e)
        {
        }

        private void Control_ComboBox_Type_DropDownOpened(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
