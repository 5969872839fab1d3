/*
 * Lets the user move a camera to a stored preset from a combo box. Camera notifications come into
 * CameraInformationCompleted. On the first one, it records the operator's control right and
 * whether the camera reports pan and tilt limits, then fills the list from PresetInformations.
 * Later notifications only refresh the control right. Closing the drop-down sends the chosen
 * preset through the ControlCamera delegate and starts a five-second timer that puts the selection
 * back on the placeholder item. CloseCameraProcess resets everything, so the next notification
 * counts as a first connection again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// PresetControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PresetControl : UserControl
    {
        /// <summary>
        /// プリセットコントロールを生成します。
        /// </summary>
        public PresetControl()
        {
            InitializeComponent();
            // On each tick the timer stops itself, so the selection is reset once per start, not
            // every five seconds.
            itemResetTimer.Tick += (sender, e) =>
                {
                    itemResetTimer.Stop();
                    Control_ComboBox_Preset.SelectedIndex = 0;
                };
            // The interval is 5000 milliseconds, which is five seconds.
            itemResetTimer.Interval = new TimeSpan(0, 0, 0, 0, 5000);
        }

        /// <summary>
        /// カメラへのコントロールロジックを保持するデリゲートです。
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;
        /// <summary>
        /// プリセットが利用できる場合に真
        /// </summary>
        public bool IsEnabledPreset { get; private set; }
        /// <summary>
        /// ドロップダウンしている場合に真
        /// </summary>
        public bool IsDropDownOpen { get { return Control_ComboBox_Preset.IsDropDownOpen; } }

        /// <summary>
        /// 最初のカメラ属性情報の取得処理を示す真偽値
        /// </summary>
        private bool isFirestConnection = true;
        /// <summary>
        /// 操作権の有無
        /// </summary>
        private bool isControlRight = false;
        /// <summary>
        /// プリセット情報
        /// </summary>
        private PresetInformations presetInfos = new PresetInformations();
        private DispatcherTimer itemResetTimer = new DispatcherTimer();
        /// <summary>カメラにパラメータをアップデートをかける項目</summary>
        private string[] cameraInfoParameters = new string[] { "s.control", "c.1.pan.limit.max", "c.1.tilt.limit.max" };
        /// <summary>カメラにパラメータをアップデートをかける項目の型</summary>
        private Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(int), typeof(int) };
        /// <summary>
        /// Each value is an index into cameraInfoParameters and the returned param array, so the
        /// three must stay in the same order.
        /// </summary>
        private enum CameraInfoParameter { ControlRight = 0, PanMovableLimitMax = 1, TiltMovableLimitMax = 2 }

        /// <summary>
        /// プリセットが行っている処理を終了させます。
        /// </summary>
        public void CloseCameraProcess()
        {
            // Brings all state back to the constructed values. Because ControlCamera becomes null,
            // the event handlers send nothing until a new delegate is set.
            itemResetTimer.Stop();
            ControlCamera = null;
            isFirestConnection = true;
            isControlRight = false;
            IsEnabledPreset = false;
            presetInfos = new PresetInformations();
            isEnabledPTZ = false;
            // Rebuilds the list from the new, fresh PresetInformations and refreshes the enabled
            // state and the overlay.
            SetPresetCombobox();
        }

        private bool isEnabledPTZ = false;
        /// <summary>
        /// ジョイスティック操作時に呼ばれます。
        /// </summary>
        /// <param name="isControl">ジョイスティック操作とする場合に真、それ以外は偽</param>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Disables the whole control, not only the combo box, while the joystick operates,
                // and enables it again when isControl is false.
                this.IsEnabled = !isControl;
            }));
        }
        /// <summary>
        /// カメラからの通知を受け取ります。
        /// </summary>
        /// <param name="cameraInfo">カメラからの通知</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] ops;
            object[] param = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out ops);
            // カメラからPTZに対応しているか確認
            bool hasPanMovableLimitMax = false;
            bool hasTiltMovableLimitMax = false;
            for (int i = 0; i < param.Length; i++)
            {
                // A null entry means the camera gave no value for that parameter, so it is
                // skipped.
                if (param[i] == null) { continue; }
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        // Control right is granted when the reported string contains "enabled",
                        // for example "enabled" or a longer text that includes it.
                        isControlRight = ((string)param[i]).Contains("enabled");
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            SetControlStatus(true);
                        }));
                        break;
                    case CameraInfoParameter.PanMovableLimitMax:
                        hasPanMovableLimitMax = true;
                        break;
                    case CameraInfoParameter.TiltMovableLimitMax:
                        hasTiltMovableLimitMax = true;
                        break;
                }
            }
            // Presets and PTZ support are read only on the first notification after construction
            // or CloseCameraProcess. Later calls only update the control right.
            if (isFirestConnection)
            {
                isFirestConnection = false;
                // Full PTZ preset data is used only when the camera reports both the pan limit and
                // the tilt limit.
                isEnabledPTZ = (hasPanMovableLimitMax && hasTiltMovableLimitMax) ? true : false;
                presetInfos.CameraInformationCompleted(cameraInfo);
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetPresetCombobox();
                    }));
            }
        }

        public void SetControlStatus(bool isEnable)
        {
            // The combo box is enabled only when the operator has control right, at least one
            // named preset exists, and isEnable is true.
            Control_ComboBox_Preset.IsEnabled = (isControlRight && IsEnabledPreset) ? isEnable : false;
            // The rectangle shows whenever the combo box is disabled, so clicks then reach
            // Control_Rectangle_Preset_PreviewMouseLeftButtonUp.
            Control_Rectangle_Preset.Visibility = Control_ComboBox_Preset.IsEnabled ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SetPresetCombobox()
        {
            // 現在のプリセットインデックスを取得する
            int index = -1;
            // Index 0 is the placeholder, which has no Uid, so only a real preset selection is
            // remembered.
            if (Control_ComboBox_Preset.SelectedIndex > 0)
            {
                int.TryParse(((ComboBoxItem)Control_ComboBox_Preset.Items[Control_ComboBox_Preset.SelectedIndex]).Uid, out index);
            }

            // プリセットの名前をコンボボックスに追加
            Control_ComboBox_Preset.Items.Clear();
            Control_ComboBox_Preset.Items.Add(new ComboBoxItem() { Content = (string)AdminViewerResource.GetResource("Other_SelectPreset") });
            Control_ComboBox_Preset.SelectedIndex = 0;
            IsEnabledPreset = false;

            // Checks preset numbers 0 to 63 and adds only those with a name, storing the preset
            // number in Uid. For example, if presets 2 and 5 are named and 5 was selected before,
            // the items are the placeholder, 2 and 5, and SelectedIndex becomes 2.
            for (int i = 0; i < 64; i++)
            {
                string name = string.Empty;
                if (!string.IsNullOrEmpty((name = presetInfos.GetPresetName(i))))
                {
                    Control_ComboBox_Preset.Items.Add(new ComboBoxItem() { Content = name, Uid = i.ToString() });
                    if (index == i)
                    {
                        Control_ComboBox_Preset.SelectedIndex = Control_ComboBox_Preset.Items.Count - 1;
                    }
                    IsEnabledPreset = true;
                }
            }

            SetControlStatus(true);
        }

        /// <summary>
        /// ドロップダウンボックスが閉じられたときに動くイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Control_ComboBox_Preset_DropDownClosed(object sender, EventArgs e)
        {
            // Stops any pending reset so a new choice is not cleared early by the earlier timer.
            itemResetTimer.Stop();
            // プリセットの移動
            if (ControlCamera != null && !string.IsNullOrEmpty(((ComboBoxItem)Control_ComboBox_Preset.Items[Control_ComboBox_Preset.SelectedIndex]).Uid))
            {
                int index = -1;
                if (int.TryParse(((ComboBoxItem)Control_ComboBox_Preset.Items[Control_ComboBox_Preset.SelectedIndex]).Uid, out index))
                {
                    if (isEnabledPTZ)
                    {
                        // With PTZ support, the preset's full camera parameter is passed as it is.
                        ControlCamera(false, presetInfos.GetPresetInfo(index).CameraParameter);

                    }
                    else
                    {
                        // Without PTZ support, only pan, tilt and zoom are copied into a new
                        // parameter object.
                        ControlCameraParameter controlParam = new ControlCameraParameter
                        {
                            Pan = presetInfos.GetPresetInfo(index).CameraParameter.Pan,
                            Tilt = presetInfos.GetPresetInfo(index).CameraParameter.Tilt,
                            Zoom = presetInfos.GetPresetInfo(index).CameraParameter.Zoom,
                        };
                        ControlCamera(false, controlParam);
                    }
                }
                // After five seconds the tick handler puts the selection back on the placeholder.
                itemResetTimer.Start();
            }
        }

        /// <summary>
        /// ドロップダウンボックスを覆う矩形をマウスで左クリックした場合に動くイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">マウス左クリックのイベント引数</param>
        private void Control_Rectangle_Preset_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The overlay click passes null to ControlCamera only when presets exist and a
            // delegate is set.
            if (ControlCamera != null && IsEnabledPreset)
            {
                ControlCamera(false, null);
            }
        }
    }
}
