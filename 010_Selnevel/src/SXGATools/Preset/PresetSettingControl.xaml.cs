/*
 * Edits one camera preset or the home position, keeping a working copy in currentPresetInfo that
 * the controls read from and write into until it is saved. SetPresetList supplies the presets, the
 * home position and the visible-area limits. The preset combo picks which entry goes into
 * currentPresetInfo, and SetStatusByCurrentPresetInfo shows it. CameraInformationCompleted stores
 * live camera values in currentCameraInfo and the pan, tilt and zoom limits in movableAreaInfo.
 * Most edits end in SetSaveButtonAndPreviewButtonStatus, which decides whether save and preview
 * are enabled. Saving is checked here and carried out by the host through SavePresetSetting and
 * GetCurrentPresetInfoForSave.
 */
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.Tools;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using Selnevel.SXGATools.Common.Message;
using System.ComponentModel;

namespace Selnevel.SXGATools.Preset {
    /// <summary>
    /// PresetSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PresetSettingControl : UserControl {

        #region デリゲート定義

        /// <summary>
        /// プリセット設定を保存する処理オブジェクトのデリゲートです。
        /// </summary>
        public delegate void SavePresetSettingDelegate(bool? saveType);

        #endregion

        /// <summary>
        /// シェーディング補正の値の最大値。
        /// </summary>
        private const int SHADE_CORRECTION_MAXIMUM = 7;

        #region EventHandlers及び、制御用オブジェクトへのメソッド割り当て用プロパティ

        /// <summary>
        /// 処理オブジェクト GetLastCameraInformationArray。
        /// </summary>
        public PresetSettingMasterControl.GetLastCameraInformationArrayDelegate GetLastCameraInformationArray;

        /// <summary>
        /// 処理オブジェクト SavePresetSetting。
        /// </summary>
        public SavePresetSettingDelegate SavePresetSetting;

        /// <summary>
        /// 処理オブジェクト PreviewCamera。
        /// </summary>
        public PresetSettingMasterControl.PreviewCameraDelegate DoPreview;

        /// <summary>
        /// 処理オブジェクト SetEnableSaveButton。
        /// </summary>
        public PresetSettingMasterControl.SetEnableSaveButtonDelegate SetEnableSaveButton;

        /// <summary>
        /// 処理オブジェクト SetSelectedSettingTab。
        /// </summary>
        public PresetSettingMasterControl.SetSelectedSettingTabDelegate SetSelectedSettingTab;

        /// <summary>
        /// 処理オブジェクト SetPanoramaPreviewFramePosition。
        /// </summary>
        public event PresetSettingMasterControl.SetPanoramaPreviewFramePositionDelegate SetPanoramaPreviewFramePosition;

        #endregion

        #region プロパティ定義

        /// <summary>
        /// 現在選択しているプリセットの情報コレクション上でのインデックスを取得します。
        /// </summary>
        public int CurrentSelectedPresetIndex {
            // Returns -1 when the home position is selected. The home entry sits right after the
            // presets in the combo, so its index equals presetInfos.Length: with 8 presets,
            // indexes 0 to 7 are returned as they are and 8 becomes -1. Before SetPresetList has
            // stored an array, the raw combo index is returned, which is -1 until then.
            get { return (null != this.presetInfos && this.currentPresetComboboxIndex >= this.presetInfos.Length) ? -1 : this.currentPresetComboboxIndex; }
        }

        /// <summary>
        /// プリセットまたはホームポジションを選択しているかを示す値を取得します。
        /// </summary>
        private bool IsSelectedPresetOrHomePosition {
            // currentPresetInfo is never set to null in this class, so in practice the stored
            // combo index decides this. The combo and slider handlers check it before writing into
            // currentPresetInfo, so edits made while nothing is selected are ignored.
            get { return -1 < this.currentPresetComboboxIndex && null != this.currentPresetInfo; }
        }

        /// <summary>
        /// プリセットを選択しているか判断する値を取得します。
        /// </summary>
        private bool IsSelectedPreset {
            // Narrows the selection to a real preset and excludes the home position, whose index
            // is presetInfos.Length. The name boxes and the viewer check box are enabled only in
            // this case.
            get { return this.IsSelectedPresetOrHomePosition && (null != this.presetInfos && this.currentPresetComboboxIndex < this.presetInfos.Length); }
        }

        /// <summary>
        /// PTZ設定入力欄の値がすべて空ならばtrue。
        /// </summary>
        private bool IsPTZTextBoxAllEmpty {
            // All three boxes empty means the PTZ part of the entry is left unset. The strict save
            // check skips PTZ validation in that case, and the modification check treats it as a
            // cleared position.
            get { return string.IsNullOrEmpty(Control_Commoncontrol_PanNumericTextBox.Text) && string.IsNullOrEmpty(Control_Commoncontrol_TiltNumericTextBox.Text) && string.IsNullOrEmpty(Control_Commoncontrol_ZoomNumericTextBox.Text); }
        }

        #endregion

        #region フィールド定義

        /// <summary>
        /// Camera parameter names requested on each camera notification. Each name must sit at the
        /// same index as its type in cameraInfoParametersType and at the same ordinal as its
        /// CameraInfoParameter member, because CameraInformationCompleted turns the result index
        /// straight into that enum.
        /// </summary>
        string[] cameraInfoParameters = { "c.1.exp", "c.1.ae.brightness", "c.1.wb", "c.1.wb.value",
                                           "c.1.shade", "c.1.shade.param", "c.1.focus", "c.1.focus.value",
                                           "c.1.zoom", "c.1.zoom.d", "c.1.zoom.limit.max",
                                           "c.1.pan", "c.1.pan.limit.min", "c.1.pan.limit.max",
                                           "c.1.tilt", "c.1.tilt.limit.min", "c.1.tilt.limit.max" };
        /// <summary>
        /// Expected value type for each requested name, passed along with the names.
        /// CameraInformationCompleted only accepts a result whose runtime type matches the type its
        /// case checks, so changing a type here must go with a change to the matching case.
        /// </summary>
        System.Type[] cameraInfoParametersType = { typeof(string), typeof(int), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(int), typeof(string), typeof(double), typeof(double), typeof(string), typeof(double), typeof(double), typeof(string), typeof(double), typeof(double) };
        /// <summary>
        /// Ordinals mirror cameraInfoParameters, so Exp is 0 and TiltLimitMax is 16. Adding a
        /// parameter means adding it at the same position in all three lists.
        /// </summary>
        private enum CameraInfoParameter { Exp, Brightness, WhiteBalance, WhiteBalanceValue, Shade, ShadeParam, Focus, FocusValue, Zoom, ZoomDigitalBoundary, ZoomLimitMax, Pan, PanLimitMin, PanLimitMax, Tilt, TiltLimitMin, TiltLimitMax }

        /// <summary>
        /// プリセット設定の配列。
        /// </summary>
        private PresetInfo[] presetInfos;

        /// <summary>
        /// ホームポジションの設定。
        /// </summary>
        private HomeInfo homeInfo;

        /// <summary>
        /// 視野制限の設定。
        /// </summary>
        private VisibleAreaInfo visibleAreaInfo;

        /// <summary>
        /// 現在選択しているプリセットのコンボボックスインデックス。「-1」を指定で未選択状態。
        /// </summary>
        private int currentPresetComboboxIndex = -1;

        /// <summary>
        /// 現在選択しているプリセットの設定。PTZInfo型。
        /// </summary>
        private PTZInfo currentPresetInfo = new PTZInfo();

        /// <summary>
        /// カメラの可動範囲を保持するクラス。
        /// </summary>
        protected class MovableAreaInfo {
            /// <summary>
            /// Limits are kept in display units, already divided by 100 from the raw values the
            /// camera reports.
            /// </summary>
            public double PanMin { get; set; }
            public double PanMax { get; set; }
            public double TiltMin { get; set; }
            public double TiltMax { get; set; }
            public double OpticalZoomMin { get; set; }
            public double ZoomMax { get; set; }
            /// <summary>
            /// True only when all six limits have arrived. Each limit starts as NaN and is filled
            /// by a separate camera parameter, so the range labels wait until the last one is
            /// known.
            /// </summary>
            public bool IsFill {
                get {
                    return !double.IsNaN(this.PanMin) && !double.IsNaN(this.PanMax) &&
                        !double.IsNaN(this.TiltMin) && !double.IsNaN(this.TiltMax) &&
                        !double.IsNaN(this.OpticalZoomMin) && !double.IsNaN(this.ZoomMax);
                }
            }
            /// <summary>
            /// NaN marks a limit that has not been received yet. Comparisons against NaN are false,
            /// so the range checks in IsInputValueOK report nothing for a limit that is still
            /// missing.
            /// </summary>
            public MovableAreaInfo() { this.PanMin = double.NaN; this.PanMax = double.NaN; this.TiltMin = double.NaN; this.TiltMax = double.NaN; this.OpticalZoomMin = double.NaN; this.ZoomMax = double.NaN; }
        }
        /// <summary>
        /// Filled by the camera notification path and read by validation, the range labels and the
        /// digital zoom clamp in SetCameraSettingToPreset.
        /// </summary>
        MovableAreaInfo movableAreaInfo = new MovableAreaInfo();
        private delegate void SetMovableAreaInfoCompletedDelegate();
        /// <summary>
        /// Built in the constructor to call SetPTZRangeLabel and then
        /// SetSaveButtonAndPreviewButtonStatus. It runs on the UI thread each time a single limit
        /// arrives, so the labels and button state are refreshed with each new limit.
        /// </summary>
        private SetMovableAreaInfoCompletedDelegate SetMovableAreaInfoCompleted;

        /// <summary>
        /// カメラから取得したパラメータを保持するオブジェクト。
        /// </summary>
        private ControlCameraParameter currentCameraInfo = new ControlCameraParameter();

        /// <summary>
        /// 通常設定、カメラ設定のどちらかを表示しているか(カメラ設定のときにfalse)を扱います。
        /// </summary>
        private bool isNomalPresetSetting = true;

        /// <summary>
        /// プリセットの表示名の書式。リソースから取得する。
        /// </summary>
        private string presetTitle = string.Empty;

        /// <summary>
        /// ホームポジションの表示名。リソースから取得する。
        /// </summary>
        private string homePositionTitle = string.Empty;

        #endregion

        #region コンストラクタ及びイベントハンドラ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PresetSettingControl() {
            // InitializeComponent must run first, because every step below touches named controls
            // declared in the markup.
            this.InitializeComponent();

            // Order matters: the range labels are set before the button state is recomputed. Both
            // run every time one limit arrives, not once at the end.
            this.SetMovableAreaInfoCompleted += new SetMovableAreaInfoCompletedDelegate(this.SetPTZRangeLabel);
            this.SetMovableAreaInfoCompleted += new SetMovableAreaInfoCompletedDelegate(this.SetSaveButtonAndPreviewButtonStatus);
            
            // カルチャー取得
            string twoLetterISO = "en";
            // If the UI culture cannot be read, the value stays "en", which hides the
            // multi-language name group.
            try {
                twoLetterISO = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            catch { }
            // 英語の場合、多言語の表示は必要なし
            if (twoLetterISO == "en") { this.Control_StackPanel_PresetNameMLGroup.Visibility = Visibility.Collapsed; }

            // One try block covers all the resource lookups, so a missing resource stops every
            // step after it. The titles or the later combos then stay empty.
            try {
                // presetTitle is a format string, and SetPresetList fills its placeholder with the
                // 1-based preset number.
                this.presetTitle = (string)this.FindResource("Other_Preset");
                this.homePositionTitle = (string)this.FindResource("Other_HomePosition");

                #region BacklightRevisionComboBox
                // Each option combo is fed from a one-column DataTable and shows its "Member"
                // column. The row order must match the ComboboxItemOrder enum for that combo,
                // because the handlers cast SelectedIndex straight to it.
                DataTable dataBLR = new DataTable("BacklightRevisionList");
                dataBLR.Columns.Add("Member", typeof(string));
                dataBLR.Rows.Add((string)this.FindResource("Other_BacklightRevisionOff"));
                dataBLR.Rows.Add((string)this.FindResource("Other_BacklightRevisionOn"));
                // IListSource.GetList on a DataTable yields its default view, so each row becomes
                // one item whose "Member" field is the text shown.
                this.Control_ComboBox_BacklightRevision.ItemsSource = ((System.ComponentModel.IListSource)dataBLR).GetList();
                this.Control_ComboBox_BacklightRevision.DisplayMemberPath = "Member";
                // -1 leaves the combo empty until SetStatusByCurrentPresetInfo picks a value for
                // the selected entry.
                this.Control_ComboBox_BacklightRevision.SelectedIndex = -1;
                #endregion

                #region FocusComboBox
                // The rows Auto, Manual and Infinity get indexes 0, 1 and 2, as in
                // FocusComboboxItemOrder.
                DataTable dataFocus = new DataTable("FocusList");
                dataFocus.Columns.Add("Member", typeof(string));
                dataFocus.Rows.Add((string)this.FindResource("Other_FocusAuto"));
                dataFocus.Rows.Add((string)this.FindResource("Other_FocusManual"));
                dataFocus.Rows.Add((string)this.FindResource("Other_FocusInfinity"));
                this.Control_ComboBox_Focus.ItemsSource = ((System.ComponentModel.IListSource)dataFocus).GetList();
                this.Control_ComboBox_Focus.DisplayMemberPath = "Member";
                this.Control_ComboBox_Focus.SelectedIndex = -1;
                #endregion

                #region ShadeComboBox
                // One off row plus the numbers 1 to SHADE_CORRECTION_MAXIMUM gives 8 rows. The
                // selected index is cast directly to ShadeCorrectionMode, so index 0 is off and
                // index 3 is level 3.
                DataTable dataShade = new DataTable("ShadeCorrectionList");
                dataShade.Columns.Add("Member", typeof(string));
                dataShade.Rows.Add((string)this.FindResource("Other_ShadeCorrectionOff"));
                for (int i = 1; i <= SHADE_CORRECTION_MAXIMUM; i++) {
                    dataShade.Rows.Add(i.ToString());
                }
                this.Control_ComboBox_ShadeCorrection.ItemsSource = ((System.ComponentModel.IListSource)dataShade).GetList();
                this.Control_ComboBox_ShadeCorrection.DisplayMemberPath = "Member";
                this.Control_ComboBox_ShadeCorrection.SelectedIndex = -1;
                #endregion

                #region WhiteBalanceComboBox
                // Eight rows in the order Auto, Manual, FluorescentH, FluorescentL, FluorescentW,
                // Mercury, Sodium, Halogen, which matches WhiteBalanceComboboxItemOrder index for
                // index.
                DataTable dataWhiteBalance = new DataTable("WhiteBalanceList");
                dataWhiteBalance.Columns.Add("Member", typeof(string));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceAuto"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceManual"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceFluorescentH"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceFluorescentL"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceFluorescentW"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceMercury"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceSodium"));
                dataWhiteBalance.Rows.Add((string)this.FindResource("Other_WhiteBalanceHalogen"));
                this.Control_ComboBox_WhiteBalance.ItemsSource = ((System.ComponentModel.IListSource)dataWhiteBalance).GetList();
                this.Control_ComboBox_WhiteBalance.DisplayMemberPath = "Member";
                this.Control_ComboBox_WhiteBalance.SelectedIndex = -1;
                #endregion

            } catch { }
        }

        /// <summary>
        /// カメラ情報の通知時に引数の情報からこのコントロールで表示するパラメータを取得する。
        /// </summary>
        /// <param name="cameraInfo">カメラから取得したcameraInfoオブジェクト。</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo) {
            // Without the host's delegate the notification is ignored, and no camera values or
            // limits are stored.
            if (null != this.GetLastCameraInformationArray) {
                CameraInformation.CameraOperator[] o;/*戻り値における未使用戻り値*/
                // The result array is index-aligned with cameraInfoParameters. A null entry means
                // that parameter was not reported, and the stored value is left as it was.
                object[] _parameters = this.GetLastCameraInformationArray(cameraInfo, this.cameraInfoParameters, this.cameraInfoParametersType, out o);

                for (int i = 0; i < _parameters.Length; i++) {
                    if (null != _parameters[i]) {

                        // Casting the index to CameraInfoParameter is the only link between a
                        // result and its meaning, so the three parameter lists must stay in the
                        // same order.
                        switch ((CameraInfoParameter)i) {
                            #region CameraInfoParameter.Exp

                            case CameraInfoParameter.Exp:
                                try {
                                    // Enum.Parse matches the reported text to an ExposureMode
                                    // member name, case-sensitively. Text with no matching member,
                                    // or a value that is not a string, falls back to UNKNOWN.
                                    // SetCameraSettingToPreset treats UNKNOWN as not auto and so
                                    // stores brightness 0.
                                    currentCameraInfo.Exposure = (ControlCameraParameter.ExposureMode)Enum.Parse(typeof(ControlCameraParameter.ExposureMode), (string)_parameters[i]);
                                } catch { currentCameraInfo.Exposure = ControlCameraParameter.ExposureMode.UNKNOWN; }
                                #endregion

                                break;
                            #region CameraInfoParameter.Brightness
                            case CameraInfoParameter.Brightness:

                                // Only an int is accepted; any other type leaves the last
                                // AEBrightness in place.
                                if (_parameters[i] is int) {
                                    currentCameraInfo.AEBrightness = (int)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.WhiteBalance
                            case CameraInfoParameter.WhiteBalance:

                                if (_parameters[i] is string) {
                                    // Known camera strings map to their modes. Any other string,
                                    // including "auto", becomes AUTO.
                                    switch ((string)_parameters[i]) {
                                        case "manual":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MANUAL;
                                            break;
                                        case "fluorescent_l":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_L;
                                            break;
                                        case "fluorescent_h":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_H;
                                            break;
                                        case "fluorescent_w":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_W;
                                            break;
                                        case "sodium":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.SODIUM;
                                            break;
                                        case "halogen":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.HALOGEN;
                                            break;
                                        case "mercury":
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.MERCURY;
                                            break;
                                        default:
                                            currentCameraInfo.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.AUTO;
                                            break;
                                    }
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.WhiteBalanceValue
                            case CameraInfoParameter.WhiteBalanceValue:

                                if (_parameters[i] is string) {
                                    // Both gains arrive as one string with a '-' between them:
                                    // "300-150" gives an R gain of 300 and a B gain of 150. Both
                                    // gains are reset to 0 first, so a string without exactly one
                                    // '-' leaves them at 0. A half that does not parse as an
                                    // integer becomes 0 on its own, because TryParse writes 0 on
                                    // failure.
                                    string[] whiteBalanceValue = ((string)_parameters[i]).Split('-');
                                    currentCameraInfo.WhiteBlanceRGain = 0;
                                    currentCameraInfo.WhiteBlanceBGain = 0;
                                    if (whiteBalanceValue.Length == 2) {
                                        int rGain = 0;
                                        int bGain = 0;
                                        int.TryParse(whiteBalanceValue[0], out rGain);
                                        int.TryParse(whiteBalanceValue[1], out bGain);
                                        currentCameraInfo.WhiteBlanceRGain = rGain;
                                        currentCameraInfo.WhiteBlanceBGain = bGain;
                                    }
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.Shade
                            case CameraInfoParameter.Shade:
                                if (_parameters[i] is string) {
                                    // Only the exact text "on" counts as ON; every other string is
                                    // OFF.
                                    currentCameraInfo.Shade = ((string)_parameters[i] == "on" ? ControlCameraParameter.OnOff.ON : ControlCameraParameter.OnOff.OFF);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.ShadeParam
                            case CameraInfoParameter.ShadeParam:

                                if (_parameters[i] is int) {
                                    currentCameraInfo.ShadeParam = (int)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.Focus
                            case CameraInfoParameter.Focus:

                                if (_parameters[i] is string) {
                                    // Unlike white balance, an unrecognised focus string has no
                                    // default and leaves the previous Focus value in place.
                                    switch ((string)_parameters[i]) {
                                        case "auto":
                                            currentCameraInfo.Focus = ControlCameraParameter.FocusMode.AUTO;
                                            break;
                                        case "infinity":
                                            currentCameraInfo.Focus = ControlCameraParameter.FocusMode.INFINITY;
                                            break;
                                        case "manual":
                                            currentCameraInfo.Focus = ControlCameraParameter.FocusMode.MANUAL;
                                            break;
                                    }
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.FocusValue
                            case CameraInfoParameter.FocusValue:

                                if (_parameters[i] is int) {
                                    currentCameraInfo.FocusValue = (int)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.Zoom
                            case CameraInfoParameter.Zoom:

                                if (_parameters[i] is string) {
                                    // Pan, tilt and zoom positions are kept as the camera's text.
                                    // They are parsed to integers only when
                                    // SetCameraSettingToPreset copies them into the preset.
                                    currentCameraInfo.Zoom = (string)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.ZoomDigitalBoundary
                            case CameraInfoParameter.ZoomDigitalBoundary:

                                // The boundary where digital zoom starts is stored as
                                // OpticalZoomMin after dividing by 100, so 300 becomes 3.
                                // SetCameraSettingToPreset later raises any camera zoom below it
                                // up to this value.
                                if (_parameters[i] is double) {
                                    //デジタルズームの閾値から光学ズームの最大値を取得
                                    movableAreaInfo.OpticalZoomMin = (double)_parameters[i] / 100;
                                    // Dispatcher.Invoke runs the callbacks synchronously on the
                                    // thread that owns the controls, so this method can be reached
                                    // from another thread. The call blocks until the label and
                                    // button updates finish.
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.ZoomLimitMax
                            case CameraInfoParameter.ZoomLimitMax:

                                if (_parameters[i] is double) {
                                    // Divided by 100 like every limit, so a raw 7000 is shown and
                                    // checked as 70.
                                    movableAreaInfo.ZoomMax = (double)_parameters[i] / 100;
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.Pan
                            case CameraInfoParameter.Pan:

                                if (_parameters[i] is string) {
                                    currentCameraInfo.Pan = (string)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.PanLimitMin
                            case CameraInfoParameter.PanLimitMin:

                                if (_parameters[i] is double) {
                                    // PanMin, PanMax, TiltMin and TiltMax arrive as separate
                                    // parameters, and each one runs the callbacks. The range
                                    // labels appear only after the last missing limit makes IsFill
                                    // true.
                                    movableAreaInfo.PanMin = (double)_parameters[i] / 100;
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.PanLimitMax
                            case CameraInfoParameter.PanLimitMax:

                                if (_parameters[i] is double) {
                                    movableAreaInfo.PanMax = (double)_parameters[i] / 100;
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.Tilt
                            case CameraInfoParameter.Tilt:

                                if (_parameters[i] is string) {
                                    currentCameraInfo.Tilt = (string)_parameters[i];
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.TiltLimitMin
                            case CameraInfoParameter.TiltLimitMin:

                                if (_parameters[i] is double) {
                                    movableAreaInfo.TiltMin = (double)_parameters[i] / 100;
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                            #region CameraInfoParameter.TiltLimitMax
                            case CameraInfoParameter.TiltLimitMax:

                                if (_parameters[i] is double) {
                                    movableAreaInfo.TiltMax = (double)_parameters[i] / 100;
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                                }
                                #endregion

                                break;
                        }
                    }


                }
            }
        }

        /// <summary>
        /// カメラの可動範囲が揃った場合に、パン、チルト、ズームの範囲表示を設定します。
        /// </summary>
        public void SetPTZRangeLabel() {
            // Called after every single limit, so it does nothing until all six are present. After
            // that it rewrites all three labels each time it is called.
            if (this.movableAreaInfo.IsFill) {
                // デバイス依存の可能性が残されている数値を軸に文字列整形
                try {
                    // The same format is used for all three ranges, with the minimum passed first
                    // and the maximum second.
                    string format = (string)this.FindResource("Other_PTZRangeFormat");
                    this.Control_Label_PanRange.Content = string.Format(format, this.movableAreaInfo.PanMin.ConvertString(true).ToString(), this.movableAreaInfo.PanMax.ConvertString(true).ToString());
                    this.Control_Label_TiltRange.Content = string.Format(format, this.movableAreaInfo.TiltMin.ConvertString(true).ToString(), this.movableAreaInfo.TiltMax.ConvertString(true).ToString());
                    this.Control_Label_ZoomRange.Content = string.Format(format, this.movableAreaInfo.OpticalZoomMin.ConvertString(true).ToString(), this.movableAreaInfo.ZoomMax.ConvertString(true).ToString());

                    // Once the ranges are known, the working copy is sent to the panorama callback
                    // again. Any exception, such as a missing format resource, is swallowed and
                    // leaves the remaining labels unchanged.
                    if (null != this.SetPanoramaPreviewFramePosition) { this.SetPanoramaPreviewFramePosition(this.currentPresetInfo); }
                } catch { }
            }
        }

        /// <summary>
        /// プリセットコンボボックスのアイテムをセットします。
        /// </summary>
        /// <param name="presetList">プリセット設定の配列。</param>
        /// <param name="homePos">ホームポジション。</param>
        /// <param name="visibleArea">設置可能範囲。</param>
        public void SetPresetList(PresetInfo[] presetList, HomeInfo homePos, VisibleAreaInfo visibleArea) {
            //  プリセットが構築されていない場合動作しない
            if (null == presetList || null == homePos || null == visibleArea) {
                // All three arguments are required. A call with any of them null changes nothing,
                // not even the button state.
                return;
            }

            // 初回のロード
            if (null == this.presetInfos && null == this.homeInfo) {
                // The first call is detected by both stored fields being null. Only this call
                // stores the visible-area limits; later calls do not replace them.
                this.presetInfos = presetList;
                this.homeInfo = homePos;
                this.visibleAreaInfo = visibleArea;

                // The combo gets one row per preset, numbered from 1 through presetTitle, and then
                // one home position row. With 4 presets the home position is index 4, equal to
                // presetInfos.Length, as the index checks in this class assume.
                DataTable data = new DataTable("PresetList");
                data.Columns.Add("Member", typeof(string));
                for (int i = 1; i <= presetList.Length; i++) {
                    data.Rows.Add(string.Format(this.presetTitle, i));
                }
                data.Rows.Add(homePositionTitle);
                this.Control_ComboBox_Preset.ItemsSource = ((System.ComponentModel.IListSource)data).GetList();
                // Selecting index 0 next moves the combo away from its -1 start. Only
                // Control_ComboBox_Preset_SelectionChanged copies a combo index into
                // currentPresetComboboxIndex and loads currentPresetInfo.
                this.Control_ComboBox_Preset.DisplayMemberPath = "Member";
                //表示するプリセット設定選択肢の初期値
                this.Control_ComboBox_Preset.SelectedIndex = 0;
            }
            // プリセット設定の更新
            else {
                // On later calls the arrays are replaced and the working copy is reloaded from the
                // entry at the current index, which overwrites unsaved edits. The name boxes are
                // then refilled.
                this.presetInfos = presetList;
                this.homeInfo = homePos;
                //最新のプリセット設定でステータスの上書きをかける。
                this.currentPresetInfo.Copy(this.currentPresetComboboxIndex < this.presetInfos.Length ? this.presetInfos[this.currentPresetComboboxIndex] : this.homeInfo);
                this.SetStatusByCurrentPresetInfo(true);
            }
            // Both paths end by recomputing the save and preview buttons against the newly stored
            // entries.
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 表示するプリセット設定が変更された場合に呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_ComboBox_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            //変更中、変更しなかった場合の処理。
            if (this.Control_ComboBox_Preset.SelectedIndex == this.currentPresetComboboxIndex) {
                // This check catches a reselection of the same item. It also catches the re-entry
                // caused below when a cancelled change sets SelectedIndex back.
                return;
            }
            if (this.IsSelectedPresetOrHomePosition) {
                // The entry being left is compared with what the controls show, and the user is
                // asked only if they differ. Choosing cancel restores the previous index and keeps
                // the edits. On the first selection the index is -1, so no question is asked.
                if (!this.IsEqualValue(this.IsSelectedPreset ? this.presetInfos[this.currentPresetComboboxIndex] : this.homeInfo) &&
                    MessageBoxResult.Cancel == PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PresetMessageBox.MessageCode.Information_PresetSettingChanged, this.Control_ComboBox_Preset.Text)) {
                    this.Control_ComboBox_Preset.SelectedIndex = this.currentPresetComboboxIndex;
                    return;
                }
            }

            //プリセット変更時の処理
            this.currentPresetComboboxIndex = this.Control_ComboBox_Preset.SelectedIndex;

            // The chosen entry is passed to currentPresetInfo.Copy rather than assigned, so the
            // working copy stays a separate object from the entries in presetInfos and homeInfo.
            // An index equal to presetInfos.Length selects the home position.
            this.currentPresetInfo.Copy(this.currentPresetComboboxIndex < this.presetInfos.Length ? this.presetInfos[this.currentPresetComboboxIndex] : this.homeInfo);

            //変更したプリセット設定で画面を更新する。
            this.SetStatusByCurrentPresetInfo(true);
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 選択しているプリセットの設定を削除するボタンが押された場合呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Button_DeletePresetSetting_Click(object sender, RoutedEventArgs e) {
            // A new PTZInfo replaces the working copy with that type's defaults, and the stored
            // entry is untouched until a save. The controls then show the defaults, and the save
            // check compares them with the stored entry.
            this.currentPresetInfo = new PTZInfo();
            this.SetStatusByCurrentPresetInfo(true);
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// プリセット設定の通常モードとカメラモードを切り替えるボタンが押された場合呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Button_PresetSettingType_Click(object sender, RoutedEventArgs e) {
            // isNomalPresetSetting is false while the camera detail group is shown, and each click
            // flips it.
            this.isNomalPresetSetting = !this.isNomalPresetSetting;
            if (this.isNomalPresetSetting) {
                #region カメラ設定画面から通常のプリセット設定画面へ
                // Leaving the detail view only hides its group; the values already chosen stay in
                // currentPresetInfo.
                this.Control_StackPanel_PresetDetailSettingGroup.Visibility = Visibility.Collapsed;
                #endregion
            } else {
                #region 通常のプリセット設定画面からカメラ設定画面へ
                // 一度、ウィンドウの設定を、デフォルトのものにして、「拒絶の灰色」を消す
                this.Control_Commoncontrol_PanNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_TiltNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_ZoomNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Style = new Style();

                // 現在の設定、その他を読み込みなおし、画面を描写する。
                this.Control_Commoncontrol_PanNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_TiltNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_ZoomNumericTextBox.Style = (Style)this.FindResource("TextBox");;
                this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_StackPanel_PresetDetailSettingGroup.Visibility = Visibility.Visible;
                #endregion
            }
        }

        /// <summary>
        /// ビューア使用のチェック状態が変わった場合呼ばれるイベントハンドラです。
        /// </summary>
        private void Control_CheckBox_UsesViewer_Checked(object sender, RoutedEventArgs e) {
            // The check box state goes straight into IsApply. IsEqualValue and the save check read
            // IsApply from the working copy, not from the check box.
            this.currentPresetInfo.IsApply = (bool)this.Control_CheckBox_UsesViewer.IsChecked;
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// プリセット名のテキストボックスに文字が入力された時呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_CommonControl_PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            // Name text is not copied into currentPresetInfo here. IsEqualValue reads it from the
            // text box, and GetCurrentPresetInfoForSave copies it only at save time.
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// プリセット名(多言語)のテキストボックスに文字が入力された時呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_TextBox_PresetNameML_TextChanged(object sender, TextChangedEventArgs e) {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// Pan値のテキストボックスに値が入力された時呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Commoncontrol_PanNumericTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            // The PTZ text boxes also keep their values to themselves until
            // GetCurrentPresetInfoForSave parses them. Each keystroke only re-runs the enable
            // checks.
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// Tilt値のテキストボックスに値が入力された時呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Commoncontrol_TiltNumericTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// Zoom値のテキストボックスに値が入力された時呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Commoncontrol_ZoomNumericTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 輝度補正ドロップダウンのアイテムが選ばれたときに呼ばれるイベントハンドラです。
        /// </summary>
        private void Control_ComboBox_BacklightRevision_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Off and no selection both store 0, and On stores 2. SetStatusByCurrentPresetInfo
            // shows any positive Brightness as On, so a camera-derived value such as 1 also
            // appears as On.
            if (this.IsSelectedPresetOrHomePosition) {
                // Onは2、Offは0を設定する。
                this.currentPresetInfo.Brightness = (this.Control_ComboBox_BacklightRevision.SelectedIndex == ((int)BacklightRevisionComboboxItemOrder.On) ? 2 : 0);
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// フォーカスドロップダウンのアイテムが選ばれたときに呼ばれるイベントハンドラです。
        /// </summary>
        private void Control_ComboBox_Focus_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.IsSelectedPresetOrHomePosition) {
                // The index is cast straight to FocusComboboxItemOrder, and -1 or any unexpected
                // index falls through to AUTO.
                switch ((FocusComboboxItemOrder)this.Control_ComboBox_Focus.SelectedIndex) {
                    case FocusComboboxItemOrder.Manual:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.MANUAL;
                        break;
                    case FocusComboboxItemOrder.Infinity:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.INFINIET;
                        break;
                    default:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.AUTO;
                        break;
                }
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// シェーディング補正ドロップダウンのアイテムが選ばれたときに呼ばれるイベントハンドラです。
        /// </summary>
        private void Control_ComboBox_ShadeCorrection_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.IsSelectedPresetOrHomePosition) {
                // -1 is treated as off. Otherwise the index is the shade level, because the combo
                // rows are off followed by 1 to 7.
                this.currentPresetInfo.ShadeCorrection = (PresetInfo.ShadeCorrectionMode)(this.Control_ComboBox_ShadeCorrection.SelectedIndex == -1 ? 0 : this.Control_ComboBox_ShadeCorrection.SelectedIndex);
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// ホワイトバランスドロップダウンのアイテムが選ばれたときに呼ばれるイベントハンドラです。
        /// </summary>
        private void Control_ComboBox_WhiteBalance_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.IsSelectedPresetOrHomePosition) {
                bool isEnableList = false;
                // Only manual white balance enables the gain groups. Every preset mode disables
                // them, and -1 falls through to AUTO.
                switch ((WhiteBalanceComboboxItemOrder)this.Control_ComboBox_WhiteBalance.SelectedIndex) {
                    case WhiteBalanceComboboxItemOrder.Manual:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.MANUAL;
                        isEnableList = true;
                        break;
                    case WhiteBalanceComboboxItemOrder.FluorescentL:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_L;
                        break;
                    case WhiteBalanceComboboxItemOrder.FluorescentH:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_H;
                        break;
                    case WhiteBalanceComboboxItemOrder.FluorescentW:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_W;
                        break;
                    case WhiteBalanceComboboxItemOrder.Sodium:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.SODIUM;
                        break;
                    case WhiteBalanceComboboxItemOrder.Halogen:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.HALOGEN;
                        break;
                    case WhiteBalanceComboboxItemOrder.Mercury:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.MERCURY;
                        break;
                    default:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.AUTO;
                        break;
                }

                //手動モードの場合はRGainとBGainのテキストボックスを操作可能にする
                this.Control_StackPanel_WhiteBalanceRGainGroup.IsEnabled = isEnableList;
                this.Control_StackPanel_WhiteBalanceBGainGroup.IsEnabled = isEnableList;

                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// WBR設定値のテキストボックスからフォーカスが外れたとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Commoncontrol_WhiteBalanceRGainNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            int wbrGain = 0;
            // Text that is not an integer gives 0, which is then raised to the slider minimum. The
            // result is clamped into the slider range: with a range of 0 to 255, "300" becomes
            // "255".
            int.TryParse(this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Text, out wbrGain);
            wbrGain = Math.Max(wbrGain, (int)this.Control_Slider_WhiteBalanceRGain.Minimum);
            wbrGain = Math.Min(wbrGain, (int)this.Control_Slider_WhiteBalanceRGain.Maximum);
            // Writing the corrected text back replaces whatever was typed.
            this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Text = wbrGain.ToString();
        }

        /// <summary>
        /// WBR設定値の値が変わったとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Slider_WhiteBalanceRGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Values are truncated to whole numbers, so 12.7 becomes 12. Assigning the truncated
            // value raises ValueChanged once more; that second pass finds the value already whole
            // and changes nothing further.
            this.Control_Slider_WhiteBalanceRGain.Value = (int)this.Control_Slider_WhiteBalanceRGain.Value;
            if (this.IsSelectedPresetOrHomePosition) {
                // The gain goes into the working copy only while an entry is selected.
                // SetStatusByCurrentPresetInfo sets the slider from the working copy, so loading
                // an entry writes the same value back.
                this.currentPresetInfo.WhiteBalanceRGain = (int)this.Control_Slider_WhiteBalanceRGain.Value;
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// WBR設定値の値がクリックされたとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Slider_WhiteBalanceRGain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            Slider slider = sender as Slider;
            if (null != slider) {
                // Jumps the thumb to the release position instead of moving one step. With Minimum
                // 0, Maximum 200 and a width of 100, a release at x 25 gives 0 + 200 × 25 / 100 =
                // 50, which ValueChanged then truncates.
                slider.Value = slider.Minimum + Math.Abs(slider.Maximum - slider.Minimum) * e.GetPosition(slider).X / slider.ActualWidth;
            }
        }

        /// <summary>
        /// WBB設定値のテキストボックスからフォーカスが外れたとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Commoncontrol_WhiteBalanceBGainNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // Same parse-and-clamp as the R gain box, using the B gain slider's range.
            int wbbGain = 0;
            int.TryParse(this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Text, out wbbGain);
            wbbGain = Math.Max(wbbGain, (int)this.Control_Slider_WhiteBalanceBGain.Minimum);
            wbbGain = Math.Min(wbbGain, (int)this.Control_Slider_WhiteBalanceBGain.Maximum);
            this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Text = wbbGain.ToString();
        }

        /// <summary>
        /// WBB設定値の値が変わったとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Slider_WhiteBalanceBGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // Same truncation and write-back as the R gain slider.
            this.Control_Slider_WhiteBalanceBGain.Value = (int)this.Control_Slider_WhiteBalanceBGain.Value;
            if (this.IsSelectedPresetOrHomePosition) {
                this.currentPresetInfo.WhiteBalanceBGain = (int)this.Control_Slider_WhiteBalanceBGain.Value;
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// WBB設定値の値がクリックされたとき呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Slider_WhiteBalanceBGain_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            Slider slider = sender as Slider;
            if (null != slider) {
                // Same position-to-value mapping as the R gain slider.
                slider.Value = slider.Minimum + Math.Abs(slider.Maximum - slider.Minimum) * e.GetPosition(slider).X / slider.ActualWidth;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 現在選択しているプリセット情報から、プリセット情報テキストボックス、チェックボックス等を操作可能にしてプリセット情報を表示します。
        /// </summary>
        /// <param name="isSetPresetName">プリセット名の表示をするならtrue。基本的にプリセットの切り替え時のみtrue。</param>
        private void SetStatusByCurrentPresetInfo(bool isSetPresetName) {
            //プリセット名のコントロール制御
            if (this.IsSelectedPreset) {
                // The name boxes and the viewer check box apply to presets only. The home position
                // gets them disabled and blank.
                this.Control_StackPanel_PresetNameGroup.IsEnabled = true;
                this.Control_StackPanel_PresetNameMLGroup.IsEnabled = true;
                // Names are rewritten only when asked. SetCameraSettingToPreset passes false, so
                // names the user has typed are kept.
                if (isSetPresetName) {
                    this.Control_CommonControl_PresetNameTextBox.Text = this.currentPresetInfo.PresetName;
                    this.Control_TextBox_PresetNameML.Text = this.currentPresetInfo.PresetNameML;
                }
                this.Control_CheckBox_UsesViewer.IsEnabled = true;
                this.Control_CheckBox_UsesViewer.IsChecked = this.currentPresetInfo.IsApply;
            } else {
                // Blanking these boxes matters because IsEqualValue and the save check read the
                // name text directly.
                this.Control_StackPanel_PresetNameGroup.IsEnabled = false;
                this.Control_StackPanel_PresetNameMLGroup.IsEnabled = false;
                this.Control_CommonControl_PresetNameTextBox.Text = string.Empty;
                this.Control_TextBox_PresetNameML.Text = string.Empty;
                this.Control_CheckBox_UsesViewer.IsEnabled = false;
                this.Control_CheckBox_UsesViewer.IsChecked = false;
            }

            //通常設定のコントロール制御
            if (this.IsSelectedPresetOrHomePosition) {
                this.Control_StackPanel_PanGroup.IsEnabled = true;
                this.Control_StackPanel_TiltGroup.IsEnabled = true;
                this.Control_StackPanel_ZoomGroup.IsEnabled = true;
                // SetPTZValue fills the three boxes from the working copy and records it as the
                // last panorama frame position, unless a tab change asked for this refresh to be
                // skipped.
                this.SetPTZValue(this.currentPresetInfo);

                if (null != this.SetPanoramaPreviewFramePosition) { this.SetPanoramaPreviewFramePosition(this.currentPresetInfo); }
            } else {
                this.Control_StackPanel_PanGroup.IsEnabled = false;
                this.Control_StackPanel_TiltGroup.IsEnabled = false;
                this.Control_StackPanel_ZoomGroup.IsEnabled = false;
                // Empty PTZ boxes make IsPTZTextBoxAllEmpty true, which the save checks treat as a
                // cleared position.
                this.Control_Commoncontrol_PanNumericTextBox.Text = string.Empty;
                this.Control_Commoncontrol_TiltNumericTextBox.Text = string.Empty;
                this.Control_Commoncontrol_ZoomNumericTextBox.Text = string.Empty;
            }

            //カメラ設定
            if (this.IsSelectedPresetOrHomePosition) {
                this.Control_StackPanel_BacklightRevisionGroup.IsEnabled = true;
                // Index 1 is On in BacklightRevisionComboboxItemOrder; zero or negative brightness
                // shows as Off.
                this.Control_ComboBox_BacklightRevision.SelectedIndex = (this.currentPresetInfo.Brightness > 0 ? 1 : 0);
                this.Control_StackPanel_FocusGroup.IsEnabled = true;
                switch (this.currentPresetInfo.Focus) {
                    case PresetInfo.FocusMode.MANUAL:
                        this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Manual;
                        break;
                    case PresetInfo.FocusMode.INFINIET:
                        this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Infinity;
                        break;
                    default:
                        this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Auto;
                        break;
                }
                this.Control_StackPanel_ShadeCorrectionGroup.IsEnabled = true;
                // ShadeCorrection is used directly as the combo index, so its values must stay
                // within the 8 rows built in the constructor.
                this.Control_ComboBox_ShadeCorrection.SelectedIndex = (int)this.currentPresetInfo.ShadeCorrection;
                this.Control_StackPanel_WhiteBalanceGroup.IsEnabled = true;
                // Each stored mode is matched by name to its combo row rather than cast, so the
                // row order and the mode enum's order do not have to agree.
                switch (this.currentPresetInfo.WhiteBalance) {
                    case PresetInfo.WhiteBalanceMode.MANUAL:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Manual;
                        break;
                    case PresetInfo.WhiteBalanceMode.FLUORESCENT_L:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentL;
                        break;
                    case PresetInfo.WhiteBalanceMode.FLUORESCENT_H:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentH;
                        break;
                    case PresetInfo.WhiteBalanceMode.FLUORESCENT_W:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentW;
                        break;
                    case PresetInfo.WhiteBalanceMode.SODIUM:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Sodium;
                        break;
                    case PresetInfo.WhiteBalanceMode.HALOGEN:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Halogen;
                        break;
                    case PresetInfo.WhiteBalanceMode.MERCURY:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Mercury;
                        break;
                    default:
                        this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Auto;
                        break;
                }
                // Gains are loaded whatever the mode, but they can only be edited when manual
                // white balance has enabled their groups.
                this.Control_Slider_WhiteBalanceRGain.Value = this.currentPresetInfo.WhiteBalanceRGain;
                this.Control_Slider_WhiteBalanceBGain.Value = this.currentPresetInfo.WhiteBalanceBGain;
            } else {
                this.Control_StackPanel_BacklightRevisionGroup.IsEnabled = false;
                // With nothing selected, every combo is reset to its first row. The combo handlers
                // skip the unselected state, so these resets do not touch currentPresetInfo. The
                // gain sliders keep their values.
                this.Control_ComboBox_BacklightRevision.SelectedIndex = 0;
                this.Control_StackPanel_FocusGroup.IsEnabled = false;
                this.Control_ComboBox_Focus.SelectedIndex = 0;
                this.Control_StackPanel_ShadeCorrectionGroup.IsEnabled = false;
                this.Control_ComboBox_ShadeCorrection.SelectedIndex = 0;
                this.Control_StackPanel_WhiteBalanceGroup.IsEnabled = false;
                this.Control_ComboBox_WhiteBalance.SelectedIndex = 0;
            }
        }

        // 直近にパノラマプレビューへ通知した位置。
        PTZInfo lastPanoramaPreviewFramePosition;
        // タブが切り替えられたか。
        bool isTabChenged = false;

        /// <summary>
        /// この画面のPTZ値を設定し、表示するメソッドです。
        /// </summary>
        /// <param name="info">現在状態として表示するPTZInfoオブジェクト。</param>
        public void SetPTZValue(PTZInfo info) {
            // A pending tab change makes this call skip the text update once and clear the flag.
            // The boxes and lastPanoramaPreviewFramePosition therefore keep what TabChanged used.
            // In either case the button state is recomputed.
            if (null != info && false == this.isTabChenged) {
                // Stored values are in hundredths. int.MinValue marks an unset axis and shows as
                // an empty box, and 12345 is shown from 123.45.
                this.Control_Commoncontrol_PanNumericTextBox.Text = (int.MinValue == info.Pan) ? string.Empty : (info.Pan / 100.0).ConvertString(true);
                this.Control_Commoncontrol_TiltNumericTextBox.Text = (int.MinValue == info.Tilt) ? string.Empty : (info.Tilt / 100.0).ConvertString(true);
                this.Control_Commoncontrol_ZoomNumericTextBox.Text = (int.MinValue == info.Zoom) ? string.Empty : (info.Zoom / 100.0).ConvertString(true);

                // Created on first use and then reused, so TabChanged can tell whether any
                // position has been shown yet by checking for null.
                if (null == this.lastPanoramaPreviewFramePosition) { this.lastPanoramaPreviewFramePosition = new PTZInfo(); }
                this.lastPanoramaPreviewFramePosition.Copy(info);
            } else {
                this.isTabChenged = false;
            }
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// 入力されている値に不備がないかを確認するメソッドです。
        /// </summary>
        /// <returns>入力値に不備がなかったらTrueを返します。</returns>
        private bool IsInputValueOK(bool isSaveCheck, out string statusMessage) {
            // isSaveCheck true is the strict save mode: it adds duplicate-name checks, skips PTZ
            // when all three boxes are empty, and rewrites valid boxes in normalised form. false
            // is the preview mode: PTZ is always checked, so empty boxes give a no-input message
            // and disable preview. The result is true only when no message was collected.
            statusMessage = string.Empty;

            // Any exception, such as a missing message resource, makes the check fail. The
            // messages collected so far remain in statusMessage.
            try {
                // プリセット名が入力されたか
                if (this.IsSelectedPreset && isSaveCheck) {
                    // A name counts as a duplicate only when another preset has the same non-empty
                    // name. The message carries the other preset's 1-based number, so a clash with
                    // index 2 reports preset 3.
                    for (int i = 0; i < this.presetInfos.Length; i++) {
                        if (i != this.currentPresetComboboxIndex && ((PresetInfo)this.presetInfos[i]).PresetName == this.Control_CommonControl_PresetNameTextBox.Text && !string.IsNullOrEmpty(((PresetInfo)this.presetInfos[i]).PresetName)) {
                            statusMessage += string.Format((string)Application.Current.FindResource("Other_PresetNameRepetitionErrorStatusMessage"), (string)Application.Current.FindResource("Other_PresetName"), i + 1);
                        }
                    }
                    for (int i = 0; i < this.presetInfos.Length; i++) {
                        if (i != this.currentPresetComboboxIndex && ((PresetInfo)this.presetInfos[i]).PresetNameML == this.Control_TextBox_PresetNameML.Text && !string.IsNullOrEmpty(((PresetInfo)this.presetInfos[i]).PresetNameML)) {
                            // Each new message gets a leading newline only when one is already
                            // present, so the messages end up one per line.
                            if (0 != statusMessage.Length) { statusMessage += "\n"; }
                            statusMessage += string.Format((string)Application.Current.FindResource("Other_PresetNameRepetitionErrorStatusMessage"), (string)Application.Current.FindResource("Other_PresetNameML"), i + 1);
                        }
                    }
                }

                // PTZが入力されたかつ正しい値か、
                if (false == isSaveCheck || false == this.IsPTZTextBoxAllEmpty) {
                    double pan = double.NaN;
                    // The text is parsed, reformatted and parsed again, so the range check uses
                    // the value at its displayed precision. In save mode that normalised text
                    // replaces what was typed.
                    if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref pan)) {
                        pan = DoubleForVBAdminTools.Parse(pan.ConvertString(true));
                        // Pan must lie within PanMin to PanMax inclusive. While a limit is still
                        // NaN, both comparisons are false and nothing is reported.
                        if (pan > this.movableAreaInfo.PanMax || pan < this.movableAreaInfo.PanMin) {
                            if (0 != statusMessage.Length) { statusMessage += "\n"; }
                            statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"), (string)Application.Current.FindResource("Other_Pan"));
                        } else if (isSaveCheck) {
                            this.Control_Commoncontrol_PanNumericTextBox.Text = pan.ConvertString(true);
                        }
                    } else {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        // Non-empty text that will not parse gets the format message; empty text
                        // gets the no-input message.
                        statusMessage += string.Format((string)Application.Current.FindResource((0 < this.Control_Commoncontrol_PanNumericTextBox.Text.Length) ? "Other_PTZFormatErrorStatusMessage" : "Other_PTZNoInputErrorStatusMessage"), (string)Application.Current.FindResource("Other_Pan"));
                    }
                    double tilt = double.NaN;
                    if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref tilt)) {
                        tilt = DoubleForVBAdminTools.Parse(tilt.ConvertString(true));
                        if (tilt > this.movableAreaInfo.TiltMax || tilt < this.movableAreaInfo.TiltMin) {
                            if (0 != statusMessage.Length) { statusMessage += "\n"; }
                            statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"), (string)Application.Current.FindResource("Other_Tilt"));
                        } else if (isSaveCheck) {
                            this.Control_Commoncontrol_TiltNumericTextBox.Text = tilt.ConvertString(true);
                        }
                    } else {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource((0 < this.Control_Commoncontrol_TiltNumericTextBox.Text.Length) ? "Other_PTZFormatErrorStatusMessage" : "Other_PTZNoInputErrorStatusMessage"), (string)Application.Current.FindResource("Other_Tilt"));
                    }
                    double zoom = double.NaN;
                    if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref zoom)) {
                        zoom = DoubleForVBAdminTools.Parse(zoom.ConvertString(true));
                        // Zoom is checked against OpticalZoomMin as its lower bound, so values in
                        // the digital range below that boundary are reported as out of range.
                        if (zoom > this.movableAreaInfo.ZoomMax || zoom < this.movableAreaInfo.OpticalZoomMin) {
                            if (0 != statusMessage.Length) { statusMessage += "\n"; }
                            statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"), (string)Application.Current.FindResource("Other_Zoom"));
                        } else if (isSaveCheck) {
                            this.Control_Commoncontrol_ZoomNumericTextBox.Text = zoom.ConvertString(true);
                        }
                    } else {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource((0 < this.Control_Commoncontrol_ZoomNumericTextBox.Text.Length) ? "Other_PTZFormatErrorStatusMessage" : "Other_PTZNoInputErrorStatusMessage"), (string)Application.Current.FindResource("Other_Zoom"));
                    }
                }
            } catch { return false; }

            return string.IsNullOrEmpty(statusMessage);
        }

        /// <summary>
        /// 入力されたPTZ値がパノラマの視野制限範囲内かを判定します。
        /// </summary>
        /// <param name="statusMessage">範囲外の場合のメッセージ。</param>
        /// <returns>範囲内ならtrue。</returns>
        private bool IsPresetAndHomeInViewRestrictRange(out string statusMessage) {
            statusMessage = string.Empty;

            try {
                // There is nothing to check when the PTZ boxes are all empty, when no visible-area
                // limits were supplied, or when those limits are not applied.
                if (this.IsPTZTextBoxAllEmpty || null == this.visibleAreaInfo || !this.visibleAreaInfo.IsApply) {
                    return true;
                }

                double pan = double.NaN, tilt = double.NaN, zoom = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref pan) ||
                    !DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref tilt) ||
                    !DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref zoom)) {
                    // Unparseable text fails here without a message. The caller has already run
                    // IsInputValueOK, which reports such text.
                    return false;
                }
                // The formatted text, with its decimal point removed, is read as an integer in
                // hundredths. That is the same scale as visibleAreaInfo and the PTZInfo fields, so
                // 12.34 becomes 1234.
                int intPan = int.Parse(pan.ConvertString(true).Replace(".", string.Empty));
                int intTilt = int.Parse(tilt.ConvertString(true).Replace(".", string.Empty));
                int intZoom = int.Parse(zoom.ConvertString(true).Replace(".", string.Empty));

                // int.MinValue marks a side that has no limit.
                if (int.MinValue != this.visibleAreaInfo.Top) {
                    // The view's upper edge is the tilt plus three eighths of the zoom value,
                    // rounded up. Tilt 10.00 and zoom 40.00 give 1000 + (12000 + 7) / 8 = 1000 +
                    // 1500 = 2500, so a Top of 2400 is breached.
                    int tiltTop = intTilt + (intZoom * 3 + 7) / 8;
                    if (this.visibleAreaInfo.Top < tiltTop) {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_TiltTopErrorStatusMessage"), (intTilt / 100.0).ConvertString(true), (intZoom / 100.0).ConvertString(true), (tiltTop / 100.0).ConvertString(true));
                    }
                }
                if (int.MinValue != this.visibleAreaInfo.Bottom) {
                    // The lower edge subtracts the same rounded-up three eighths. With the numbers
                    // above, 1000 − 1500 = −500, so a Bottom of −400 is breached.
                    int tiltBottom = intTilt - (intZoom * 3 + 7) / 8;
                    if (this.visibleAreaInfo.Bottom > tiltBottom) {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_TiltBottomErrorStatusMessage"), (intTilt / 100.0).ConvertString(true), (intZoom / 100.0).ConvertString(true), (tiltBottom / 100.0).ConvertString(true));
                    }
                }
                if (int.MinValue != this.visibleAreaInfo.Left) {
                    // Horizontally, half the zoom value is used, rounded up. Pan 20.00 and zoom
                    // 40.00 give 2000 − (4000 + 1) / 2 = 0 for the left edge, and the same sum
                    // with a plus gives 4000 for the right edge.
                    int panLeft = intPan - (intZoom + 1) / 2;
                    if (this.visibleAreaInfo.Left > panLeft) {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_PanLeftErrorStatusMessage"), (intPan / 100.0).ConvertString(true), (intZoom / 100.0).ConvertString(true), (panLeft / 100.0).ConvertString(true));
                    }
                }
                if (int.MinValue != this.visibleAreaInfo.Right) {
                    int panRight = intPan + (intZoom + 1) / 2;

                    if (this.visibleAreaInfo.Right < panRight) {
                        if (0 != statusMessage.Length) { statusMessage += "\n"; }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_PanRightErrorStatusMessage"), (intPan / 100.0).ConvertString(true), (intZoom / 100.0).ConvertString(true), (panRight / 100.0).ConvertString(true));
                    }
                }
                // A zoom below Tele or above Wide is reported, and the messages show the zoom in
                // display units.
                if (int.MinValue != this.visibleAreaInfo.Tele && this.visibleAreaInfo.Tele > intZoom) {
                    if (0 != statusMessage.Length) { statusMessage += "\n"; }
                    statusMessage += string.Format((string)Application.Current.FindResource("Other_ZoomTeleErrorStatusMessage"), (intZoom / 100.0).ConvertString(true));
                }
                if (int.MinValue != this.visibleAreaInfo.Wide && this.visibleAreaInfo.Wide < intZoom) {
                    if (0 != statusMessage.Length) { statusMessage += "\n"; }
                    statusMessage += string.Format((string)Application.Current.FindResource("Other_ZoomWideErrorStatusMessage"), (intZoom / 100.0).ConvertString(true));
                }
            } catch { return false; }

            // As in IsInputValueOK, any exception counts as a failure, and the messages are joined
            // one per line.
            return string.IsNullOrEmpty(statusMessage);
        }

        /// <summary>
        /// カメラから取得したパラメータをプリセットに適用し、値をコントロールに反映するメソッドです。
        /// </summary>
        /// <param name="isSetToMaxOpticalTele">現在のカメラ設定表示がデジタルズーム領域の場合、光学ズーム領域の最端表示に修正する。</param>
        private void SetCameraSettingToPreset(bool isSetToMaxOpticalTele) {
            if (IsSelectedPresetOrHomePosition) {
                // Copies the last camera readings into the working copy. Camera text that is not
                // an integer leaves that axis unset as int.MinValue.
                int pan = 0, tilt = 0, zoom = 0;
                if (int.TryParse(this.currentCameraInfo.Pan, out pan)) { this.currentPresetInfo.Pan = pan; } else { this.currentPresetInfo.Pan = int.MinValue; }
                if (int.TryParse(this.currentCameraInfo.Tilt, out tilt)) { this.currentPresetInfo.Tilt = tilt; } else { this.currentPresetInfo.Tilt = int.MinValue; }
                // ズーム位置の取得で、デジタルズーム領域時に光学ズーム最端に補正を指定していて、範囲が分かっている場合は補正をする。
                if (isSetToMaxOpticalTele) {
                    // With isSetToMaxOpticalTele set and all limits known, a zoom below the
                    // digital boundary is raised to it. A boundary stored as 3 becomes 300, so a
                    // camera zoom of 250 gives 300. If the limits are incomplete or the text does
                    // not parse, zoom is left unset.
                    if (int.TryParse(this.currentCameraInfo.Zoom, out zoom) && this.movableAreaInfo.IsFill) { this.currentPresetInfo.Zoom = Math.Max(zoom, (int)(this.movableAreaInfo.OpticalZoomMin * 100)); } else { this.currentPresetInfo.Zoom = int.MinValue; }
                } else {
                    // Without the clamp, the camera zoom is copied as it is. In the steps below,
                    // auto exposure stores half the camera brightness using integer division, so 5
                    // gives 2, and any other exposure stores 0. Shade on stores ShadeParam + 1, so
                    // camera parameter 0 becomes level 1, and shade off stores 0.
                    if (int.TryParse(this.currentCameraInfo.Zoom, out zoom)) { this.currentPresetInfo.Zoom = zoom; } else { this.currentPresetInfo.Zoom = int.MinValue; }
                }
                // AEがオートモードの場合は明るさ補正値の半分を、それ以外は0を設定する。
                if (this.currentCameraInfo.Exposure == ControlCameraParameter.ExposureMode.AUTO) { this.currentPresetInfo.Brightness = this.currentCameraInfo.AEBrightness / 2; } else { this.currentPresetInfo.Brightness = 0; }
                // シェーディング補正
                this.currentPresetInfo.ShadeCorrection = (PresetInfo.ShadeCorrectionMode)(this.currentCameraInfo.Shade == ControlCameraParameter.OnOff.OFF ? 0 : this.currentCameraInfo.ShadeParam + 1);
                // フォーカス
                this.currentPresetInfo.FocusValue = 0;
                // The focus value was reset to 0 just above and is kept only for manual focus.
                // Infinity, auto and an unknown camera mode all store 0.
                switch (this.currentCameraInfo.Focus) {
                    case ControlCameraParameter.FocusMode.MANUAL:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.MANUAL;
                        this.currentPresetInfo.FocusValue = this.currentCameraInfo.FocusValue;
                        break;
                    case ControlCameraParameter.FocusMode.INFINITY:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.INFINIET;
                        break;
                    default:
                        this.currentPresetInfo.Focus = PresetInfo.FocusMode.AUTO;
                        break;
                }
                // ホワイトバランス
                this.currentPresetInfo.WhiteBalanceRGain = PTZInfo.DEFAULT_GAIN_LEVEL;
                // Gains start at the default level and take the camera's gains only for manual
                // white balance.
                this.currentPresetInfo.WhiteBalanceBGain = PTZInfo.DEFAULT_GAIN_LEVEL;
                switch (this.currentCameraInfo.WhiteBlance) {
                    case ControlCameraParameter.WhiteBalanceMode.MANUAL:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.MANUAL;
                        this.currentPresetInfo.WhiteBalanceRGain = this.currentCameraInfo.WhiteBlanceRGain;
                        this.currentPresetInfo.WhiteBalanceBGain = this.currentCameraInfo.WhiteBlanceBGain;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_L:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_L;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_H:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_H;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.FLUORESCENT_W:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.FLUORESCENT_W;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.SODIUM:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.SODIUM;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.HALOGEN:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.HALOGEN;
                        break;
                    case ControlCameraParameter.WhiteBalanceMode.MERCURY:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.MERCURY;
                        break;
                    default:
                        this.currentPresetInfo.WhiteBalance = PresetInfo.WhiteBalanceMode.AUTO;
                        break;
                }
                // false keeps the typed preset names while the PTZ boxes and option combos are
                // refreshed from the new values.
                this.SetStatusByCurrentPresetInfo(false);
                this.SetSaveButtonAndPreviewButtonStatus();
            }
        }

        /// <summary>
        /// プレビューボタン(Control_Button_Preview)が押下されたときに呼び出されるイベントハンドラです。
        /// </summary>
        private void Control_Button_Preview_Click(object sender, RoutedEventArgs e) {
            // Preview is offered only while a preset or the home position is selected.
            if (null != this.DoPreview && this.IsSelectedPresetOrHomePosition) {
                this.DoPreview();
            }
        }

        /// <summary>
        /// プレビュー用に、入力されているPTZ値を反映したプリセット情報を取得します。
        /// </summary>
        public PTZInfo GetCurrentPresetInfoForPreview() {
            // Returns null when nothing is selected. Otherwise it returns a separate PTZInfo built
            // from the working copy, with pan, tilt and zoom taken from the text boxes, so preview
            // never changes currentPresetInfo.
            PTZInfo presetForPreview = null;
            if (this.IsSelectedPresetOrHomePosition) {
                double pan = double.NaN, tilt = double.NaN, zoom = double.NaN;
                presetForPreview = new PTZInfo();
                presetForPreview.Copy(this.currentPresetInfo);
                // Unparseable text becomes int.MinValue. Valid text is turned into hundredths as
                // in IsPresetAndHomeInViewRestrictRange, so 12.34 gives 1234.
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref pan)) { presetForPreview.Pan = int.Parse(pan.ConvertString(true).Replace(".", string.Empty)); } else { presetForPreview.Pan = int.MinValue; }
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref tilt)) { presetForPreview.Tilt = int.Parse(tilt.ConvertString(true).Replace(".", string.Empty)); } else { presetForPreview.Tilt = int.MinValue; }
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref zoom)) { presetForPreview.Zoom = int.Parse(zoom.ConvertString(true).Replace(".", string.Empty)); } else { presetForPreview.Zoom = int.MinValue; }
            }
            return presetForPreview;
        }

        /// <summary>
        /// 保存ボタンと再生ボタンの押下可否状態を制御するメソッドです。
        /// </summary>
        private void SetSaveButtonAndPreviewButtonStatus() {
            // The save state comes from the modification check. Preview uses the non-save check,
            // so it needs all three PTZ boxes valid and within the camera ranges, and empty boxes
            // disable it. The message text is discarded.
            if (null != this.SetEnableSaveButton) { this.SetEnableSaveButton(true, this.IsInputEffectiveValueAndModificationSetting()); }
            string statusMessage = string.Empty;
            this.Control_Button_Preview.IsEnabled = this.IsInputValueOK(false, out statusMessage);
        }

        /// <summary>
        /// 入力されている値が効果的な値な上で、プリセット値が変更されているかどうかを示す値を返します。
        /// </summary>
        private bool IsInputEffectiveValueAndModificationSetting() {
            bool result = false;
            // Nothing can be saved until an entry is selected and SetPresetList has stored both
            // the presets and the home position. The branch is chosen by index, so index
            // presetInfos.Length goes to the home branch.
            if (this.IsSelectedPresetOrHomePosition && null != this.presetInfos && null != this.homeInfo) {
                if (this.currentPresetComboboxIndex < this.presetInfos.Length) {
                    if (this.IsPTZTextBoxAllEmpty) {
                        // This is the clearing case for a preset. With all PTZ boxes empty, saving
                        // is allowed only if the controls differ from the stored preset and every
                        // other setting is back at its default, with the viewer flag off and both
                        // names empty. A half-cleared preset therefore cannot be saved.
                        if (!this.IsEqualValue(this.presetInfos[this.currentPresetComboboxIndex]) && !this.currentPresetInfo.IsApply && string.IsNullOrEmpty(this.Control_CommonControl_PresetNameTextBox.Text) && string.IsNullOrEmpty(this.Control_TextBox_PresetNameML.Text) && 0 == this.currentPresetInfo.Brightness && PresetInfo.FocusMode.AUTO == this.currentPresetInfo.Focus && 0 == this.currentPresetInfo.FocusValue && PresetInfo.ShadeCorrectionMode.OFF == this.currentPresetInfo.ShadeCorrection && PresetInfo.WhiteBalanceMode.AUTO == this.currentPresetInfo.WhiteBalance && PresetInfo.DEFAULT_GAIN_LEVEL == this.currentPresetInfo.WhiteBalanceRGain && PresetInfo.DEFAULT_GAIN_LEVEL == this.currentPresetInfo.WhiteBalanceBGain) {
                            return true;
                        }
                    } else {
                        // With PTZ set, all three boxes must be filled, a preset marked for the
                        // viewer must have a name, and something must differ from the stored
                        // preset.
                        if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text) && !string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text) && !string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text) && (!this.currentPresetInfo.IsApply || (this.currentPresetInfo.IsApply && !string.IsNullOrEmpty(this.Control_CommonControl_PresetNameTextBox.Text))) &&
                            !this.IsEqualValue(this.presetInfos[this.currentPresetComboboxIndex])) {
                            return true;
                        }
                    }
                } else {
                    if (this.IsPTZTextBoxAllEmpty) {
                        // The home position follows the same two cases, without the name and
                        // viewer conditions.
                        if (!this.IsEqualValue(this.homeInfo) && 0 == this.currentPresetInfo.Brightness && PresetInfo.FocusMode.AUTO == this.currentPresetInfo.Focus && 0 == this.currentPresetInfo.FocusValue && PresetInfo.ShadeCorrectionMode.OFF == this.currentPresetInfo.ShadeCorrection && PresetInfo.WhiteBalanceMode.AUTO == this.currentPresetInfo.WhiteBalance && PresetInfo.DEFAULT_GAIN_LEVEL == this.currentPresetInfo.WhiteBalanceRGain && PresetInfo.DEFAULT_GAIN_LEVEL == this.currentPresetInfo.WhiteBalanceBGain) {
                            return true;
                        }
                    } else {
                        if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text) && !string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text) && !string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text) &&
                            !this.IsEqualValue(this.homeInfo)) {
                            return true;
                        }
                    }
                }
            }
            // Returns false for every case not accepted above.
            return result;
        }

        /// <summary>
        /// 変更基準プリセット値とUI上の値が一致するかを調べるメソッドです。
        /// </summary>
        /// <param name="baseInfo">変更基準プリセット値。</param>
        public bool IsEqualValue(PTZInfo baseInfo) {
            // A null baseline is never equal, so callers treat it as changed.
            if (null == baseInfo) {
                return false;
            }

            // An empty box stays int.MinValue, the marker for an unset axis, so it matches a
            // stored unset value. A box that does not parse makes the entry count as changed at
            // once.
            int panToPresetInfo = int.MinValue, tiltToPresetInfo = int.MinValue, zoomToPresetInfo = int.MinValue;
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text)) {
                double pan = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref pan)) { return false; }
                panToPresetInfo = int.Parse(pan.ConvertString(true).Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text)) {
                double tilt = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref tilt)) { return false; }
                tiltToPresetInfo = int.Parse(tilt.ConvertString(true).Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text)) {
                double zoom = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref zoom)) { return false; }
                zoomToPresetInfo = int.Parse(zoom.ConvertString(true).Replace(".", string.Empty));
            }

            // && binds tighter than ||, so the first group passes for a PresetInfo whose viewer
            // flag and both names match, or for any HomeInfo, whose names are ignored. The PTZ
            // values come from the text boxes. Every other setting is taken from
            // currentPresetInfo, where the combo and slider handlers keep it.
            return (baseInfo is PresetInfo && this.currentPresetInfo.IsApply == ((PresetInfo)baseInfo).IsApply && this.Control_CommonControl_PresetNameTextBox.Text == ((PresetInfo)baseInfo).PresetName && this.Control_TextBox_PresetNameML.Text == ((PresetInfo)baseInfo).PresetNameML || baseInfo is HomeInfo) &&
                    (baseInfo.Pan == panToPresetInfo && baseInfo.Tilt == tiltToPresetInfo && baseInfo.Zoom == zoomToPresetInfo && this.currentPresetInfo.Brightness == baseInfo.Brightness && this.currentPresetInfo.Focus == baseInfo.Focus && this.currentPresetInfo.FocusValue == baseInfo.FocusValue && this.currentPresetInfo.ShadeCorrection == baseInfo.ShadeCorrection && this.currentPresetInfo.WhiteBalance == baseInfo.WhiteBalance && this.currentPresetInfo.WhiteBalanceRGain == baseInfo.WhiteBalanceRGain && this.currentPresetInfo.WhiteBalanceBGain == baseInfo.WhiteBalanceBGain);
        }

        /// <summary>
        /// カメラパラメータ取得ボタンのクリックイベントハンドラです。
        /// </summary>
        private void Control_Button_GetCameraParameter_Click(object sender, RoutedEventArgs e) {
            // true clamps a digital zoom position to the optical boundary when the limits are
            // known.
            this.SetCameraSettingToPreset(true);

            // 再生位置に最大光学ズーム位置を指定した際に、デジタルズーム領域(最大光学ズーム位置以下値)に指定をしていたので、情報提示をして状況を把握しやすくしておく
            int curZoom = 0;
            // The message appears only when the clamp changed the value: the stored zoom equals
            // the boundary and the camera's own zoom was below it. With a boundary of 300 and a
            // camera zoom of 250 it is shown; with a camera zoom of 300 it is not.
            if (this.currentPresetInfo.Zoom == (int)(this.movableAreaInfo.OpticalZoomMin * 100) && int.TryParse(this.currentCameraInfo.Zoom, out curZoom) && curZoom < this.currentPresetInfo.Zoom) {
                PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PresetMessageBox.MessageCode.Information_SetToMaxOpticalTele);
            }
        }

        /// <summary>
        /// 保存ボタンのクリックイベントから呼ばれます。
        /// </summary>
        private void Control_Button_Regist_Click(object sender, RoutedEventArgs e) {
            if (null != this.SavePresetSetting) {

                if (this.IsSelectedPreset) {
                    // An empty name is replaced with a number, starting from the preset's own
                    // 1-based position.
                    if (string.IsNullOrEmpty(this.Control_CommonControl_PresetNameTextBox.Text)) {
                        // Presetに自動的にPresetNameを指定する処理
                        string initialName = (this.currentPresetComboboxIndex + 1).ToString();
                        // Each clash with another preset's name bumps the number and restarts the
                        // scan at index 0 by setting i to -1. The result is the lowest number from
                        // that start that no other preset uses. For the second preset "2" is tried
                        // first; if other presets are named "2" and "3", the name becomes "4". The
                        // scan stops at the first null entry.
                        for (int i = 0; i < this.presetInfos.Length && null != this.presetInfos[i]; i++) {
                            if (i != this.currentPresetComboboxIndex && initialName == ((PresetInfo)this.presetInfos[i]).PresetName) {
                                initialName = (int.Parse(initialName) + 1).ToString();
                                i = -1;
                            }
                        }
                        this.Control_CommonControl_PresetNameTextBox.Text = initialName;
                    }

                    //プリセット選択時のみ、適用フラグを立てる
                    this.currentPresetInfo.IsApply = true;
                }

                //カメラの現在の設定を現在のプリセットに設定する。
                this.SetCameraSettingToPreset(false);

                // 入力値に不備がある場合
                string statusMessage = string.Empty;
                // Before this check, the camera's current position and options replaced the
                // working copy, so they are what is validated and saved. On failure, the settings
                // tab is selected, the buttons are refreshed, the collected messages are shown and
                // nothing is saved.
                if (!this.IsInputValueOK(true, out statusMessage)) {
                    this.SetSelectedSettingTab(true);

                    // ウィンドウの入力値状況の描写
                    this.SetSaveButtonAndPreviewButtonStatus();
                    // メッセージ
                    PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PresetMessageBox.MessageCode.Warning_InvalidPresetSettings, statusMessage);
                } else {
                    //保存処理を実行する。
                    this.SavePresetSetting(true);
                }
            }
        }

        /// <summary>
        /// 現在の設定情報を取得するメソッドです。
        /// </summary>
        public PTZInfo GetCurrentPresetInfoForSave() {
            // Returns null when the host has no tab callback, nothing is selected, validation
            // fails or the user cancels the visible-area warning. Otherwise it fills the working
            // copy and returns that same object, so later edits in this control change what the
            // caller holds.
            if ((null != this.SetSelectedSettingTab) && this.IsSelectedPresetOrHomePosition) {
                // ウィンドウに設定されている設定表の全項目に不正値がないか検査をする処理
                string statusMessage = string.Empty;
                // Strict mode also rewrites each valid PTZ box in normalised form, and the parsing
                // below relies on that.
                if (!this.IsInputValueOK(true, out statusMessage)) {
                    this.SetSelectedSettingTab(true);

                    // ウィンドウの入力値状況の描写
                    this.SetSaveButtonAndPreviewButtonStatus();
                    // メッセージ
                    PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PresetMessageBox.MessageCode.Warning_InvalidPresetSettings, statusMessage);
                    return null;
                }

                // テキストボックスで設定した値がパノラマの視野範囲内かを計算していく。
                // 視野外の場合は確認を行い、キャンセルされたら返さない。
                if (!this.IsPresetAndHomeInViewRestrictRange(out statusMessage)) {
                    // A position outside the visible area is only a warning: confirming continues
                    // the save, and cancelling returns null.
                    this.SetSelectedSettingTab(true);

                    // メッセージ
                    if (MessageBoxResult.Cancel == PresetMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, PresetMessageBox.MessageCode.Information_ApplySettingsWithOutsidePresetAndHome, statusMessage)) {
                        return null;
                    }
                }

                // テキストボックスで設定したPTZの値を、presetInfoに設定する
                this.currentPresetInfo.Pan = int.MinValue;
                this.currentPresetInfo.Tilt = int.MinValue;
                this.currentPresetInfo.Zoom = int.MinValue;
                // The box text is parsed directly with its decimal point removed, so "12.34"
                // becomes 1234. An empty box leaves the axis at int.MinValue.
                if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text)) { this.currentPresetInfo.Pan = int.Parse(this.Control_Commoncontrol_PanNumericTextBox.Text.Replace(".", string.Empty)); }
                if (!string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text)) { this.currentPresetInfo.Tilt = int.Parse(this.Control_Commoncontrol_TiltNumericTextBox.Text.Replace(".", string.Empty)); }
                if (!string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text)) { this.currentPresetInfo.Zoom = int.Parse(this.Control_Commoncontrol_ZoomNumericTextBox.Text.Replace(".", string.Empty)); }

                // FocusValueが負の場合は 0 をセットする
                if (this.currentPresetInfo.FocusValue < 0) {
                    // Negative focus values are stored as 0.
                    this.currentPresetInfo.FocusValue = 0;
                }

                // Names are written only for presets; the home position gets none.
                if (this.IsSelectedPreset) {
                    this.currentPresetInfo.PresetName = this.Control_CommonControl_PresetNameTextBox.Text;
                    this.currentPresetInfo.PresetNameML = this.Control_TextBox_PresetNameML.Text;
                }
                return this.currentPresetInfo;
            }
            return null;
        }

        /// <summary>
        /// タブが切り替えられたとき。
        /// </summary>
        public void TabChanged() {
            // Does nothing until SetPTZValue has recorded a position and the host has attached the
            // panorama callback.
            if (null != this.lastPanoramaPreviewFramePosition && null != this.SetPanoramaPreviewFramePosition) {
                // The flag makes the next SetPTZValue call skip its text update once, so the boxes
                // stay as they are after the tab switch.
                this.isTabChenged = true;

                string statusMessage = string.Empty;
                // Valid input replaces the recorded position with the values in the boxes.
                // Otherwise the last recorded position is sent unchanged.
                if (this.IsInputValueOK(false, out statusMessage)) {
                    this.lastPanoramaPreviewFramePosition.Copy(this.GetCurrentPresetInfoForPreview());
                }
                this.SetPanoramaPreviewFramePosition(this.lastPanoramaPreviewFramePosition);
            }
        }

        #endregion

        /// <summary>
        /// フォーカスコンボボックスのアイテムの並び順。
        /// </summary>
        private enum FocusComboboxItemOrder { Auto, Manual, Infinity }
        /// <summary>
        /// シェーディング補正コンボボックスのアイテムの並び順。
        /// </summary>
        private enum ShadeComboboxItemOrder { Off, LV1, LV2, LV3, LV4, LV5, LV6, LV7 }
        /// <summary>
        /// ホワイトバランスコンボボックスのアイテムの並び順。
        /// </summary>
        private enum WhiteBalanceComboboxItemOrder { Auto, Manual, FluorescentH, FluorescentL, FluorescentW, Mercury, Sodium, Halogen }
        /// <summary>
        /// 逆光補正コンボボックスのアイテムの並び順。
        /// </summary>
        private enum BacklightRevisionComboboxItemOrder { Off, On }
    }
}
