/*
 * Keeps the focus panel in step with the camera and sends the user's focus commands back through
 * the ControlCamera handler. CameraInformationCompleted reads the control right, the list of focus
 * modes and the current mode from the latest camera information, stores them in fields and calls
 * SetControlStatus on the UI thread to enable, check or cover the controls. Radio buttons send
 * mode changes asynchronously. The Far and Near buttons send a start command on mouse down and
 * Stop_MF on mouse up or leave, synchronously and deduplicated through currentMFState. Commands go
 * through DoControlCamera, which drops them unless a handler is set and the control right is held.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// FocusControl.xaml の相互作用ロジック
    /// </summary>
    public partial class FocusControl : AdminControlBase
    {
        /// <summary>
        /// カメラ情報
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// The order of these members must match cameraInfoParameters and
            /// cameraInfoParametersType, because CameraInformationCompleted casts each array index
            /// to this enum: 0 is s.control, 1 is c.1.focus.list and 2 is c.1.focus.
            /// </summary>
            ControlRight,//コントロール権
            FocusList, //フォーカス制御項目
            Focus,//フォーカス制御項目
        }
        /// <summary>
        /// カメラ情報取得情報
        /// </summary>
        private string[] cameraInfoParameters = new string[] { "s.control", "c.1.focus.list", "c.1.focus" };

        /// <summary>
        /// カメラ情報取得情報
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(string), typeof(string) };

        /// <summary>
        /// カメラコントロールイベントハンドラ
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        /// <summary>
        /// コントロール権取得されているか
        /// </summary>
        private bool isControlRight = false;

        /// <summary>
        /// 現在のオートフォーカスモード
        /// </summary>
        private ControlCameraParameter.FocusMode currentFocusMode = (ControlCameraParameter.FocusMode)(-1);

        /// <summary>
        /// 現在のマニュアルフォーカス制御状態
        /// </summary>
        private ControlCameraParameter.FocusMode currentMFState = ControlCameraParameter.FocusMode.Stop_MF;
        
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        public FocusControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// カメラプロセス終，Exceptionクローズ処理
        /// </summary>
        public void CloseCameraProcess()
        {
            // Restores the starting state: no control right and the mode -1, which
            // SetControlStatus treats as unknown. As a result, all focus controls are disabled.
            this.isControlRight = false;
            this.currentFocusMode = (ControlCameraParameter.FocusMode)(-1);
            this.currentMFState = ControlCameraParameter.FocusMode.Stop_MF;
            SetControlStatus();
        }

        /// <summary>
        /// カメラ情報変更完了イベント
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] operators;
            // The returned values line up by index with cameraInfoParameters. A null entry is
            // skipped below, so the stored state for that item keeps its previous value.
            object[] cameraInfoValue = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out operators);

            bool isCameraInfoChanged = false;
            for (int i = 0; i < cameraInfoValue.Length; i++)
            {
                if (cameraInfoValue[i] == null)
                {
                    continue;
                }
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // Any value containing the text enabled counts as holding the control
                        // right, and anything else clears it.
                        isControlRight = ((string)cameraInfoValue[i]).Contains("enabled");
                        isCameraInfoChanged = true;
                        break;
                    case CameraInfoParameter.FocusList:
                        Visibility autoVisibility = Visibility.Collapsed;
                        // Auto is offered only if the list names Auto, compared
                        // case-insensitively with the enum name. An empty list hides it.
                        string[] focusLists = ((string)cameraInfoValue[i]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string splitItem in focusLists)
                        {
                            if (splitItem.Equals(ControlCameraParameter.FocusMode.Auto.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                autoVisibility = Visibility.Visible;
                            }
                        }
                        // Dispatcher.Invoke runs synchronously, so the Auto button's visibility is
                        // already updated when the Focus entry, which comes later in the loop,
                        // falls back on it.
                        this.Dispatcher.Invoke(
                            (Action)(() =>
                            {
                                this.Control_RadioButton_Auto.Visibility = autoVisibility;
                            }));
                        break;
                    case CameraInfoParameter.Focus:
                        try
                        {
                            // Parses the camera's text into the enum, ignoring case, so a value
                            // such as auto parses to Auto.
                            currentFocusMode = (ControlCameraParameter.FocusMode)Enum.Parse(typeof(ControlCameraParameter.FocusMode), (string)cameraInfoValue[i], true);
                        }
                        catch
                        {
                            // A value that matches no enum name makes Parse throw. The mode then
                            // becomes Auto when the Auto button is visible, that is when the
                            // camera listed Auto, and Manual_Focus otherwise.
                            currentFocusMode = this.Dispatcher.Invoke(() => this.Control_RadioButton_Auto.Visibility) == Visibility.Visible ? ControlCameraParameter.FocusMode.Auto : ControlCameraParameter.FocusMode.Manual_Focus;
                        }
                        isCameraInfoChanged = true;
                        break;
                    default:
                        break;
                }
            }
            // Only control-right and mode changes refresh the controls. A focus list on its own
            // changes just the Auto button's visibility.
            if (isCameraInfoChanged)
            {
                this.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        SetControlStatus();
                    }));
            }
        }

        /// <summary>
        /// コントロール情報を元に，コントロールを初期化する
        /// </summary>
        private void SetControlStatus()
        {
            // The controls are usable only with the control right and a known mode. The value -1
            // is the unknown mode set at start and by CloseCameraProcess.
            bool isAvailable = isControlRight && (int)currentFocusMode != -1;
            // The four rectangles are made visible exactly when the controls are unusable and are
            // hidden otherwise.
            this.Control_Rectangle_FocusTypeButtons.Visibility = this.Control_Rectangle_OneShotAF.Visibility = this.Control_Rectangle_Far.Visibility = this.Control_Rectangle_Near.Visibility = isAvailable ? Visibility.Collapsed : Visibility.Visible;
            if (isAvailable)
            {
                Control_StackPanel_FocusTypeButtons.IsEnabled = true;
                switch (currentFocusMode)
                {
                    case ControlCameraParameter.FocusMode.Auto:
                        Control_RadioButton_Auto.IsChecked = true;
                        // In Auto the One-shot AF, Far and Near buttons are disabled. Only
                        // Manual_Focus enables them.
                        Control_Button_OneShotAF.IsEnabled = false;
                        Control_Button_Far.IsEnabled = false;
                        Control_Button_Near.IsEnabled = false;
                        break;
                    case ControlCameraParameter.FocusMode.Manual_Focus:
                        Control_RadioButton_Manual.IsChecked = true;
                        Control_Button_OneShotAF.IsEnabled = true;
                        Control_Button_Far.IsEnabled = true;
                        Control_Button_Near.IsEnabled = true;
                        break;
                    default:
                        // Infinity and any other mode show as Infinity.
                        Control_RadioButton_Infinity.IsChecked = true;
                        Control_Button_OneShotAF.IsEnabled = false;
                        Control_Button_Far.IsEnabled = false;
                        Control_Button_Near.IsEnabled = false;
                        break;
                }
            }
            else
            {
                // All three radio buttons are cleared, so no mode appears selected until the
                // camera reports one again.
                Control_RadioButton_Auto.IsChecked = false;
                Control_RadioButton_Manual.IsChecked = false;
                Control_RadioButton_Infinity.IsChecked = false;
                Control_StackPanel_FocusTypeButtons.IsEnabled = false;

                Control_Button_OneShotAF.IsEnabled = false;
                Control_Button_Far.IsEnabled = false;
                Control_Button_Near.IsEnabled = false;
            }
        }

        /// <summary>
        /// フォーカスタイプボタンクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_RadioButton_FocusMode_Click(object sender, RoutedEventArgs e)
        {
            // The new mode is read from the radio buttons' checked state after the click.
            ControlCameraParameter controlCameraParameter = new ControlCameraParameter();
            if (Control_RadioButton_Auto.IsChecked == true)
            {
                controlCameraParameter.Focus = ControlCameraParameter.FocusMode.Auto;
            }
            else if (Control_RadioButton_Manual.IsChecked == true)
            {
                controlCameraParameter.Focus = ControlCameraParameter.FocusMode.Manual_Focus;
            }
            else
            {
                // No checked button maps to the Infinity setting.
                controlCameraParameter.Focus = ControlCameraParameter.FocusMode.Infinity;
            }
            // Clicking the mode that is already active sends nothing.
            if (currentFocusMode == controlCameraParameter.Focus)
            {
                return;
            }
            // The local mode and the controls are updated before the command is sent, and the
            // handler's return value is ignored. The next camera information report overwrites
            // currentFocusMode with the camera's value.
            currentFocusMode = controlCameraParameter.Focus;
            SetControlStatus();
            DoControlCamera(false, controlCameraParameter);
        }

        /// <summary>
        /// ワンショットAFボタンクリック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_OneShotAF_Click(object sender, RoutedEventArgs e)
        {
            // One-shot AF is a single asynchronous command and leaves currentFocusMode unchanged.
            // The button is enabled only in Manual_Focus.
            DoControlCamera(false, new ControlCameraParameter() { Focus = ControlCameraParameter.FocusMode.One_Shot_AF });
        }

        /// <summary>
        /// フォーカスボタンマウス押下処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_MFControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Button here is the Button class of this namespace. Its Uid must be a FocusMode name,
            // matched ignoring case; a Uid that names no member makes Enum.Parse throw.
            if (sender is Button)
            {
                DoControlMF((ControlCameraParameter.FocusMode)Enum.Parse(typeof(ControlCameraParameter.FocusMode), ((Button)sender).Uid, true));
            }
        }

        /// <summary>
        /// フォーカスボタンマウスアップ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_MFControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse button sends Stop_MF. If leaving the button then also fires,
            // DoControlMF sees the same state and sends nothing.
            DoControlMF(ControlCameraParameter.FocusMode.Stop_MF);
        }

        /// <summary>
        /// フォーカスボタンマウスリーブ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Button_MFControl_MouseLeave(object sender, MouseEventArgs e)
        {
            DoControlMF(ControlCameraParameter.FocusMode.Stop_MF);
        }

        /// <summary>
        /// MFコントロール処理
        /// </summary>
        /// <param name="focusState"></param>
        /// <returns></returns>
        private bool DoControlMF(ControlCameraParameter.FocusMode focusState)
        {
            // Only state changes are sent, so repeated stops or repeated presses of the same
            // direction become one command. currentMFState is updated even when DoControlCamera
            // then declines to send.
            if (currentMFState != focusState)
            {
                currentMFState = focusState;
                ControlCameraParameter controlCameraParameter = new ControlCameraParameter() { Focus = focusState };
                return DoControlCamera(true, controlCameraParameter);
            }
            return false;
        }

        /// <summary>
        /// カメラコントロール変更処理
        /// </summary>
        /// <param name="isSync"></param>
        /// <param name="controlCameraParameter"></param>
        /// <returns></returns>
        private bool DoControlCamera(bool isSync, ControlCameraParameter controlCameraParameter)
        {
            // The checks short-circuit in order. Without a handler or without the control right,
            // the handler is not called and false is returned; otherwise the handler's result is
            // passed on.
            return ControlCamera != null && isControlRight && ControlCamera(isSync, controlCameraParameter);
        }

        /// <summary>
        /// コントロールクリック(タッチ)処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on one of the rectangles calls the handler with no sync flag and a null
            // parameter. Unlike DoControlCamera, this path does not require the control right.
            if (ControlCamera != null)
            {
                //カメラコントロール変更処理
                ControlCamera(false, null);
            }
        }

	}
}
