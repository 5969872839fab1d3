/*
 * A WPF control that holds the pan, tilt and zoom of a fixed-camera preset and checks them.
 * CameraInformationCompleted copies the latest camera readings into private fields: the current
 * position, the hardware range and the movable-area limits. The get-PTZ button copies the current
 * position into CurrentPresetPTZInfo, clamped to the hardware range, and then calls the owner
 * through SetCurrentPresetInfo(false) and SetButtonStatus. The three value labels are the shared
 * state. SetPTZValue writes them in units of one hundredth, and the validity checks read the label
 * text back rather than CurrentPresetPTZInfo. Int32.MinValue marks an unset value throughout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selnevel.AdminTool.Preset.Tools;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// 固定カメラ操作画面
    /// </summary>
    public partial class FixSettingControl : UserControl
    {
        #region << フィールド >>

        /// <summary>
        /// Latest camera position from CameraInformationCompleted, kept apart from the preset. Only
        /// SetCameraSettingToPreset copies it into CurrentPresetPTZInfo.
        /// </summary>
        private PresetPTZInfo nowPresetInfo = new PresetPTZInfo();
        /// <summary>
        /// Holds the limit.min/limit.max readings. IsCurrentSettingOK checks the label values
        /// against these limits, not against the hardware range fields below.
        /// </summary>
        private MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
        /// <summary>
        /// The hardware range bounds stay Int32.MinValue until camera information supplies them.
        /// With min and max both at Int32.MinValue, the clamp in SetCameraSettingToPreset gives
        /// Int32.MinValue, and SetPTZValue shows that as an empty label.
        /// </summary>
        private int zoomMin = Int32.MinValue;
        private int zoomMax = Int32.MinValue;
        private int panMin = Int32.MinValue;
        private int panMax = Int32.MinValue;
        private int tiltMin = Int32.MinValue;
        private int tiltMax = Int32.MinValue;

        /// <summary>CameraOperatorのパラメータ</summary>
        private string[] cameraInfoParameters = {
            "w.{0}.pan", "w.{0}.pan.min", "w.{0}.pan.max", "w.{0}.pan.limit.min", "w.{0}.pan.limit.max",
            "w.{0}.tilt", "w.{0}.tilt.min", "w.{0}.tilt.max", "w.{0}.tilt.limit.min", "w.{0}.tilt.limit.max",
            "w.{0}.zoom", "w.{0}.zoom.min", "w.{0}.zoom.max", "w.{0}.zoom.limit.min", "w.{0}.zoom.limit.max" };

        /// <summary>CameraOperatorのパラメータの型</summary>
        private Type[] cameraInfoParametersType = {
            typeof(int), typeof(int), typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int), typeof(int), typeof(int),
            typeof(int), typeof(int), typeof(int), typeof(int), typeof(int)
        };

        /// <summary>CameraOperatorのパラメータを格納するenum</summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// The member order must match cameraInfoParameters and cameraInfoParametersType index
            /// by index. CameraInformationCompleted casts each result index straight to this enum,
            /// so reordering any one of the three lists misroutes values.
            /// </summary>
            Pan = 0,
            PanMin,
            PanMax,
            PanLimitMin,
            PanLimitMax,
            Tilt,
            TiltMin,
            TiltMax,
            TiltLimitMin,
            TiltLimitMax,
            Zoom,
            ZoomMin,
            ZoomMax,
            ZoomLimitMin,
            ZoomLimitMax
        }

        #endregion

        #region << デリゲート >>

        /// <summary>
        /// プリセットの値を変更するデリゲート
        /// </summary>
        public SettingControl.SetCurrentPresetInfoDelegate SetCurrentPresetInfo;
        /// <summary>
        /// 保存ボタンの状態を変更するデリゲート
        /// </summary>
        public SettingControl.SetButtonStatusDelegate SetButtonStatus;

        #endregion

        #region << プロパティ >>

        /// <summary>
        /// 現在のプリセットの情報を設定／取得する
        /// </summary>
        public PresetPTZInfo CurrentPresetPTZInfo { get; set; }
        /// <summary>
        /// Pan,Tilt,Zoom の生値がすべて未設定の場合
        /// </summary>
        public bool IsCameraValueAllEmpty
        {
            get
            {
                // Tests the label text, where SetPTZValue shows an unset value as an empty string.
                // If only some labels are empty, both this property and IsCameraValueAllSetting
                // are false.
                return string.IsNullOrEmpty(this.Control_Label_PanValue.Content.ToString()) &&
                        string.IsNullOrEmpty(this.Control_Label_TiltValue.Content.ToString()) &&
                        string.IsNullOrEmpty(this.Control_Label_ZoomValue.Content.ToString());
            }
        }
        /// <summary>
        /// Pan,Tilt,Zoom の生値がすべて設定されている場合
        /// </summary>
        public bool IsCameraValueAllSetting
        {
            get
            {
                // True only when all three labels have text. IsSettingPTZOKEasy,
                // IsInputEffectiveValue and IsCurrentSettingOK all build on this test.
                return !string.IsNullOrEmpty(this.Control_Label_PanValue.Content.ToString()) &&
                        !string.IsNullOrEmpty(this.Control_Label_TiltValue.Content.ToString()) &&
                        !string.IsNullOrEmpty(this.Control_Label_ZoomValue.Content.ToString());
            }
        }
        #endregion

        #region << コンストラクタ >>

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixSettingControl()
        {
            // 初期化
            InitializeComponent();

            // Each control starts with its own preset object, which the owner may later replace
            // through the public property.
            CurrentPresetPTZInfo = new PresetPTZInfo();
            // Fills the labels from the start, so the label-based validity properties read text
            // that matches the preset.
            this.SetPTZValue(CurrentPresetPTZInfo);
        }

        #endregion

        #region << OnEvent >>

        #region << カメラ情報の画面反映開始イベント >>
        /// <summary>
        /// カメラ情報の取得＆プレビュー画面反映完了イベント
        /// </summary>
        /// <param name="cameraInfo">カメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperators = null;

            // 指定したパラメータの最新情報を取得する
            object[] latestCameraInfos = cameraInfo.GetLastCameraInformationArray(DigitaiPTZStreamParameter.GetCameraInfoParameterList(cameraInfo, this.cameraInfoParameters), this.cameraInfoParametersType, out cameraOperators);

            // Index i of the result matches index i of cameraInfoParameters and therefore enum
            // value i. A null entry skips its field, which keeps its last value or its initial
            // Int32.MinValue. The (int) casts rely on cameraInfoParametersType asking for int for
            // every parameter.
            for (int i = 0; i < latestCameraInfos.Length; i++)
            {
                if (latestCameraInfos[i] != null)
                {
                    switch ((CameraInfoParameter)i)
                    {
                        case CameraInfoParameter.Pan:
                            // The current position changes only nowPresetInfo. The preset itself
                            // changes only when the user presses the get-PTZ button.
                            this.nowPresetInfo.Pan = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.PanMin:
                            // The hardware range bounds are used only as the clamp range in
                            // SetCameraSettingToPreset.
                            this.panMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.PanMax:
                            this.panMax = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.PanLimitMin:
                            // The limit readings feed movableAreaInfo, which IsCurrentSettingOK
                            // uses for its range check.
                            this.movableAreaInfo.PanMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.PanLimitMax:
                            this.movableAreaInfo.PanMax = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.Tilt:
                            this.nowPresetInfo.Tilt = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.TiltMin:
                            this.tiltMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.TiltMax:
                            this.tiltMax = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.TiltLimitMin:
                            this.movableAreaInfo.TiltMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.TiltLimitMax:
                            this.movableAreaInfo.TiltMax = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.Zoom:
                            this.nowPresetInfo.Zoom = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.ZoomMin:
                            this.zoomMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.ZoomMax:
                            this.zoomMax = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.ZoomLimitMin:
                            this.movableAreaInfo.ZoomMin = (int)latestCameraInfos[i];
                            break;
                        case CameraInfoParameter.ZoomLimitMax:
                            this.movableAreaInfo.ZoomMax = (int)latestCameraInfos[i];
                            break;
                    }
                }
            }
        }
        #endregion

        #region << MainPanel内のイベント >>

        /// <summary>
        /// ビューアで使用するチェックボックスのチェックをした場合
        /// </summary>
        private void Control_CheckBox_UsesViewer_Checked(object sender, RoutedEventArgs e)
        {
            // プリセット情報に現在の使用状態を反映する
            this.CurrentPresetPTZInfo.IsApply = this.Control_CheckBox_UsesViewer.IsChecked.Value;

            // Asks the owner to re-evaluate its buttons, because IsInputEffectiveValue depends on
            // the IsApply value set just above.
            SetSaveButtonAndPreviewButtonStatus();
        }

        #endregion

        #region << ボタン押下イベント >>

        /// <summary>
        /// パン／チルト／ズームの値を取得するボタンをクリックした場合
        /// </summary>
        private void Control_Button_GetPTZParameter_Click(object sender, RoutedEventArgs e)
        {
            // 現在のカメラの情報を取得する
            this.SetCameraSettingToPreset();

            // プリセット情報の変更
            this.SetCurrentPresetInfo.Invoke(false);

            // Runs after the preset is updated and SetCurrentPresetInfo is called, so the button
            // state reflects the new values. SetCurrentPresetInfo is invoked without a null check,
            // so it must be assigned before this button is used.
            SetSaveButtonAndPreviewButtonStatus();
        }

        #endregion

        #endregion

        #region << メソッド >>

        #region << 設定画面に情報をセット >>

        /// <summary>
        /// 現在のカメラ設定をプリセットに設定する
        /// </summary>
        public void SetCameraSettingToPreset()
        {
            // PTZの数値が有効範囲外だった場合、妥当な値に変更する
            this.CurrentPresetPTZInfo.Pan = Math.Min(Math.Max(this.nowPresetInfo.Pan, this.panMin), this.panMax);
            // Tilt and zoom use the same clamp as pan, where Max raises the value to the minimum
            // and Min then lowers it to the maximum. Example: pan 20000 with range -17000..17000
            // gives Max(20000,-17000)=20000 and then Min(20000,17000)=17000. If min exceeds max,
            // the result is max.
            this.CurrentPresetPTZInfo.Tilt = Math.Min(Math.Max(this.nowPresetInfo.Tilt, this.tiltMin), this.tiltMax);
            this.CurrentPresetPTZInfo.Zoom = Math.Min(Math.Max(this.nowPresetInfo.Zoom, this.zoomMin), this.zoomMax);
        }

        #endregion

        #region プロパティの値を画面へセットする

        /// <summary>
        /// プロパティの値を画面へセットする
        /// </summary>
        /// <param name="isSelectedPreset">プリセットが選択されているかどうか</param>
        public void SetStatusByCurrentPresetInfo(bool isSelectedPreset)
        {
            // チェックボックスの初期化
            this.Control_CheckBox_UsesViewer.IsChecked = this.CurrentPresetPTZInfo.IsApply;
            // The checked state is always copied from IsApply, but the user can change it only
            // while a preset is selected.
            if (isSelectedPreset)
            {
                this.Control_CheckBox_UsesViewer.IsEnabled = true;
            }
            else
            {
                this.Control_CheckBox_UsesViewer.IsEnabled = false;
            }

            // Refreshes the labels last, so they show the preset's values after the checkbox state
            // is set.
            SetPTZValue(this.CurrentPresetPTZInfo);
        }

        #endregion

        #region << PTZの値をラベルにセット >>

        /// <summary>
        /// PTZの値をラベルにセット
        /// </summary>
        public void SetPTZValue(PresetPTZInfo info)
        {
            // A null info leaves the labels unchanged. Values are stored in hundredths, so Pan
            // 12345 is shown as ConvertString(123.45, true). Int32.MinValue is shown as an empty
            // string, which is the unset state the validity properties test.
            if (info != null)
            {
                // Panの値
                this.Control_Label_PanValue.Content = info.Pan != Int32.MinValue ? DoubleForVBAdminTools.ConvertString((double)info.Pan / 100, true) : string.Empty;
                // Tiltの値
                this.Control_Label_TiltValue.Content = info.Tilt != Int32.MinValue ? DoubleForVBAdminTools.ConvertString((double)info.Tilt / 100, true) : string.Empty;
                // Zoomの値
                this.Control_Label_ZoomValue.Content = info.Zoom != Int32.MinValue ? DoubleForVBAdminTools.ConvertString((double)info.Zoom / 100, true) : string.Empty;
            }
        }

        #endregion

        #region << ボタンの状態を取得 >>

        #region << 入力されている値が正しいかどうかとテキストボックスの状態を返す >>

        /// <summary>
        /// 入力されている値が正しいかどうかとテキストボックスの状態を返す
        /// </summary>
        /// <param name="isSelectedPreset">プリセットが選択されているかどうか</param>
        /// <returns>正しければTrue、正しくなければFalse</returns>
        public bool IsInputEffectiveValue(bool isSelectedPreset)
        {
            // The result stays false when only some of the three labels are filled.
            bool isEffectiveValue = false;

            if (this.IsCameraValueAllEmpty)
            {
                // && binds before ||, so this reads (selected && !IsApply) || !selected. Empty
                // values are therefore rejected only when a preset is selected and marked for use
                // in the viewer. Example: selected with IsApply true gives false, and unselected
                // gives true.
                if (isSelectedPreset && !this.CurrentPresetPTZInfo.IsApply || !isSelectedPreset)
                {
                    isEffectiveValue = true;
                }
            }
            else if (this.IsCameraValueAllSetting)
            {
                // A fully filled set is accepted here without a range check; IsCurrentSettingOK
                // does the range check.
                isEffectiveValue = true;
            }

            return isEffectiveValue;
        }

        #endregion

        #region << プリセット値とInfo値が等しいか >>

        /// <summary>
        /// プリセット値とInfo値が等しいか
        /// </summary>
        /// <param name="baseInfo">比較元</param>
        /// <returns>等しければTrue、違えばFalse</returns>
        public bool IsEqualValue(PTZInfo baseInfo)
        {
            // Compares the integer hundredths held in CurrentPresetPTZInfo, not the label text. An
            // unset Int32.MinValue therefore equals only another unset value.
            return (this.CurrentPresetPTZInfo.Pan == baseInfo.Pan) &&
                   (this.CurrentPresetPTZInfo.Tilt == baseInfo.Tilt) &&
                   (this.CurrentPresetPTZInfo.Zoom == baseInfo.Zoom);
        }

        #endregion

        #region << 設定画面のPTZ値が正しいかどうかを取得する >>
        /// <summary>
        /// 設定画面のPTZ値が正しいかどうかを取得する
        /// </summary>
        /// <returns>設定値が正しい：true、設定値が間違っている：false</returns>
        public bool IsSettingPTZOKEasy()
        {
            // Only checks that all three labels have text, without the movable-area check of
            // IsCurrentSettingOK.
            return this.IsCameraValueAllSetting;
        }

        #endregion

        #region << 現在の設定値が正しいかどうかを取得する >>
        /// <summary>
        /// 現在の設定値が正しいかどうかを取得する
        /// </summary>
        /// <returns>正しい：True、正しくない：False</returns>
        public bool IsCurrentSettingOK()
        {
            // Starts as true, so empty or partly empty labels pass here. Only a fully filled set
            // is range-checked.
            bool isPTZValueOK = true;
            if (this.IsCameraValueAllSetting)
            {
                // Parses the displayed text back to a number. The string cast relies on the labels
                // holding strings, as SetPTZValue writes them.
                double currentPan = DoubleForVBAdminTools.Parse((string)this.Control_Label_PanValue.Content);
                double currentTilt = DoubleForVBAdminTools.Parse((string)this.Control_Label_TiltValue.Content);
                double currentZoom = DoubleForVBAdminTools.Parse((string)this.Control_Label_ZoomValue.Content);

                // Multiplies by 100 and rounds to get back hundredths, removing floating-point
                // error before comparing with the limits. Example: label 123.45 becomes 12345 and
                // passes when PanMin <= 12345 <= PanMax. Every axis must pass.
                if (this.IsCameraValueAllSetting &&
                    movableAreaInfo.PanMin <= Math.Round((currentPan * 100)) && Math.Round((currentPan * 100)) <= movableAreaInfo.PanMax &&
                    movableAreaInfo.TiltMin <= Math.Round((currentTilt * 100)) && Math.Round((currentTilt * 100)) <= movableAreaInfo.TiltMax &&
                    movableAreaInfo.ZoomMin <= Math.Round((currentZoom * 100)) && Math.Round((currentZoom * 100)) <= movableAreaInfo.ZoomMax)
                {
                    // On success, writes each parsed value back through ConvertString, so all
                    // three labels share one format.
                    Control_Label_PanValue.Content = DoubleForVBAdminTools.ConvertString(currentPan, true);
                    Control_Label_TiltValue.Content = DoubleForVBAdminTools.ConvertString(currentTilt, true);
                    Control_Label_ZoomValue.Content = DoubleForVBAdminTools.ConvertString(currentZoom, true);
                }
                else
                {
                    // One axis out of range fails the whole check and leaves the labels as they
                    // were.
                    isPTZValueOK = false;
                }
            }
            return isPTZValueOK;
        }

        #endregion

        #endregion

        #endregion

        #region << プライベートメソッド >>

        #region << ボタンの状態を変更 >>

        /// <summary>
        /// ボタンの状態を変更
        /// </summary>
        private void SetSaveButtonAndPreviewButtonStatus()
        {
            // The owner's button callback is optional here, unlike SetCurrentPresetInfo.
            if (this.SetButtonStatus != null)
            {
                SetButtonStatus.Invoke();
            }
        }

        #endregion

        #endregion
    }
}
