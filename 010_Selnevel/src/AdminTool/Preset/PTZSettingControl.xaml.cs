/*
 * Lets an operator edit a camera preset's pan, tilt and zoom position together with its backlight,
 * focus, shade correction, haze and white balance settings, then checks those values and hands
 * them to the owning screen. Camera replies arrive through CameraInformationCompleted, which fills
 * currentCameraParameter and the shared movable-range limits. SetCameraSettingToPreset copies
 * those values into CurrentPresetPTZInfo, and SetStatusByCurrentPresetInfo pushes that object into
 * the controls. The combo box and slider handlers write user choices back into
 * CurrentPresetPTZInfo and then ask the owner, through SetButtonStatus, to refresh its buttons.
 * Positions live as text in three boxes and as integers in hundredths of the shown unit, with
 * int.MinValue marking an empty value; the public check and Get methods read that text back.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Selnevel.Common.Tools;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.Preset.Tools;

namespace Selnevel.AdminTool.Preset
{
    /// <summary>
    /// PTZSettingControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PTZSettingControl : UserControl
    {
        #region 定数

        /// <summary>
        /// シェード補正設定値最大数
        /// </summary>
        private const int SHADE_CORRECTION_MAXIMUM = 7;

        /// <summary>
        /// Haze設定値最大数
        /// </summary>
        private const int HAZE_MAXIMUM = 7;

        #endregion

        #region デリゲート

        /// <summary>
        /// 可動範囲情報取得し終わったときに動くメソッドのデリゲート
        /// </summary>
        private delegate void SetMovableAreaInfoCompletedDelegate();

        #endregion

        #region イベント

        /// <summary>
        /// プレビュー枠移動要求イベント
        /// </summary>
        public event SettingMasterControl.SetPreviewFramePositionDelegate SetPreviewFramePosition;

        #endregion

        #region 公開フィールド

        /// <summary>
        /// SetMovableAreaInfoCompleted デリゲート
        /// </summary>
        private SetMovableAreaInfoCompletedDelegate SetMovableAreaInfoCompleted;

        /// <summary>
        /// カレントのプリセット情報設定要求デリゲート
        /// </summary>
        public SettingControl.SetCurrentPresetInfoDelegate SetCurrentPresetInfo;

        /// <summary>
        /// ボタンステータス設定要求デリゲート
        /// </summary>
        public SettingControl.SetButtonStatusDelegate SetButtonStatus;

        #endregion

        #region プロパティ

        /// <summary>
        /// 現在設定中のプリセットPTZ情報
        /// </summary>
        public PresetPTZInfo CurrentPresetPTZInfo { get; set; }

        /// <summary>
        /// 可動範囲情報
        /// </summary>
        public MovableAreaInfo MovableAreaInfo
        {
            // Returns the live instance that CameraInformationCompleted fills, not a copy, so a
            // reader sees limits as they arrive.
            get { return this.movableAreaInfo; }
        }

        /// <summary>
        /// ビュー制限枠を取得する
        /// </summary>
        public VisibleAreaInfo VisibleAreaInfo {private get; set; }

        /// <summary>
        /// PTZ設定エリアのテキストボックスいずれにも値が入力されていないか
        /// </summary>
        public bool IsPTZTextBoxAllEmpty
        {
            get
            {
                // True when all three boxes are null or empty; a box holding only spaces counts as
                // filled. The check methods below treat this case as a preset with no position.
                return string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text)
                    && string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text)
                    && string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text);
            }
        }

        /// <summary>
        /// PTZ設定エリアのテキストボックスすべてに値が入力されているか
        /// </summary>
        public bool IsPTZTextBoxAllSetting
        {
            get
            {
                // True only when no box is empty; it does not test whether the text parses. With a
                // partial fill, both this and IsPTZTextBoxAllEmpty are false.
                return !string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text)
                    && !string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text)
                    && !string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text);
            }
        }
        #endregion

        #region フィールド
        /// <summary>
        /// Parameter names requested together in CameraInformationCompleted. Position i here,
        /// position i in cameraInfoParametersType and member i of the CameraInfoParameter enum must
        /// describe the same parameter, because the reply array is indexed through that enum;
        /// reordering one without the others sends values to the wrong case. Tilt sits after the
        /// two tilt limits so its rounding sees limits from the same reply.
        /// </summary>
        private string[] cameraInfoParameters =
            new string[]
            {
                "c.1.exp",// 露出モード設定パラメータ
                "c.1.ae.brightness",// AEブライトネス(明るさ)設定パラメータ
                "c.1.wb",// ホワイトバランスモード設定パラメータ
                "c.1.wb.value",// ホワイトバランス値設定パラメータ
                "c.1.shade",// シェード補正設定パラメータ
                "c.1.shade.param",// シェード補正値設定パラメータ
                "c.1.defog",// ヘイズ補正設定パラメータ
                "c.1.defog.param",// ヘイズ補正値設定パラメータ
                "c.1.focus",// フォーカスモード
                "c.1.focus.value",// フォーカスマニュアル値
                "c.1.zoom",// ズーム位置設定パラメータ
                "c.1.zoom.limit.min",// ズーム可動範囲最小値設定パラメータ
                "c.1.zoom.limit.max",// ズーム可動範囲最大値
                "c.1.pan",// パン位置設定パラメータ
                "c.1.pan.limit.min",// パン可動範囲最小値設定パラメータ
                "c.1.pan.limit.max",// パン可動範囲最大値
                "c.1.tilt.limit.min",// チルト可動範囲最小値設定パラメータ
                "c.1.tilt.limit.max",// チルト可動範囲最大値設定パラメータ
                "c.1.tilt",// チルト位置設定パラメータ
            };
        /// <summary>
        /// Expected type for each entry of cameraInfoParameters, in the same order. The (int) and
        /// (string) casts in each case of CameraInformationCompleted assume the reply slot holds
        /// the type listed here.
        /// </summary>
        private System.Type[] cameraInfoParametersType =
            new System.Type[]
            {
                typeof(string),//露出モード設定パラメータ
                typeof(int),//AEブライトネス(明るさ)設定パラメータ
                typeof(string),//ホワイトバランスモード設定パラメータ
                typeof(string),//ホワイトバランス値設定パラメータ
                typeof(string),//シェード補正設定パラメータ
                typeof(int),//シェード補正値設定パラメータ
                typeof(string),//ヘイズ補正設定パラメータ
                typeof(int),//ヘイズ補正値設定パラメータ
                typeof(string),//フォーカスモード
                typeof(int),//フォーカスマニュアル値
                typeof(string),//ズーム位置設定パラメータ
                typeof(int),//ズーム可動範囲最小値設定パラメータ
                typeof(int),//ズーム可動範囲最大値
                typeof(string),//パン位置設定パラメータ
                typeof(int),//パン可動範囲最小値設定パラメータ
                typeof(int),//パン可動範囲最大値
                typeof(int),//チルト可動範囲最小値設定パラメータ
                typeof(int),//チルト可動範囲最大値設定パラメータ
                typeof(string),//チルト位置設定パラメータ
            };

        /// <summary>
        /// 可動範囲情報
        /// </summary>
        private MovableAreaInfo movableAreaInfo = new MovableAreaInfo();

        /// <summary>
        /// 通常のプリセット設定か
        /// </summary>
        private bool isNomalPresetSetting = true;

        /// <summary>
        /// 現在のカメラ設定値を保存
        /// </summary>
        private ControlCameraParameter currentCameraParameter = new ControlCameraParameter();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PTZSettingControl()
        {
            // Must run first, since every Control_ element used below is created by it from the
            // XAML.
            this.InitializeComponent();

            // Starts with an empty preset so the selection handlers, which write into
            // CurrentPresetPTZInfo, find an object even before the owner supplies one.
            this.CurrentPresetPTZInfo = new PresetPTZInfo();

            // Both handlers run, in this order, each time a limit value arrives in
            // CameraInformationCompleted: first the range labels, then the owner's button refresh.
            this.SetMovableAreaInfoCompleted += new SetMovableAreaInfoCompletedDelegate(this.SetPTZRangeLabel);
            this.SetMovableAreaInfoCompleted += new SetMovableAreaInfoCompletedDelegate(this.SetSaveButtonAndPreviewButtonStatus);

            //バックライト切り替えコンボボックス内容初期化
            DataTable backlightRevisionList = new DataTable("BacklightRevisionList");
            // Each combo box is fed a one-column DataTable whose row list becomes ItemsSource,
            // with DisplayMemberPath showing the Member column. Row order fixes each entry's
            // SelectedIndex, which the handlers compare with the private ComboboxItemOrder enums,
            // so rows and enum members must stay in step. Here Off is row 0 and On is row 1.
            backlightRevisionList.Columns.Add("Member", typeof(string));
            backlightRevisionList.Rows.Add(new object[] { (string)this.FindResource("Other_BacklightRevisionOff") });
            backlightRevisionList.Rows.Add(new object[] { (string)this.FindResource("Other_BacklightRevisionOn") });
            this.Control_ComboBox_BacklightRevision.ItemsSource = ((IListSource)backlightRevisionList).GetList();
            this.Control_ComboBox_BacklightRevision.DisplayMemberPath = "Member";
            // Minus one leaves nothing selected until SetStatusByCurrentPresetInfo pushes a preset
            // in.
            this.Control_ComboBox_BacklightRevision.SelectedIndex = -1;

            //フォーカス切替コンボボックス内容初期化
            if (((int)((App)App.Current).CameraType & 2) == 2)
            {
                // The focus list is built only when the application's CameraType has bit value 2
                // set. Rows Auto, Manual and Infinity give indices 0, 1 and 2, as in
                // FocusComboboxItemOrder.
                DataTable focusList = new DataTable("FocusList");
                focusList.Columns.Add("Member", typeof(string));
                focusList.Rows.Add(new object[] { (string)this.FindResource("Other_FocusAuto") });
                focusList.Rows.Add(new object[] { (string)this.FindResource("Other_FocusManual") });
                focusList.Rows.Add(new object[] { (string)this.FindResource("Other_FocusInfinity") });
                this.Control_ComboBox_Focus.ItemsSource = ((IListSource)focusList).GetList();
                this.Control_ComboBox_Focus.DisplayMemberPath = "Member";
                this.Control_ComboBox_Focus.SelectedIndex = -1;
            }
            else
            {
                // Without that bit, the focus group is hidden and the focus combo box gets no
                // ItemsSource.
                this.Control_StackPanel_FocusGroup.Visibility = System.Windows.Visibility.Collapsed;
            }

            //シェード補正切替コンボボックス内容初期化
            DataTable shadeCorrectionList = new DataTable("ShadeCorrectionList");
            shadeCorrectionList.Columns.Add("Member", typeof(string));
            shadeCorrectionList.Rows.Add(new object[] { (string)this.FindResource("Other_ShadeCorrectionOff") });
            // Off is index 0, then resource keys Other_ShadeCorrection1 to Other_ShadeCorrection7
            // take indices 1 to 7. With SHADE_CORRECTION_MAXIMUM at 7, Auto lands at index 8,
            // matching ShadeComboboxItemOrder.Auto. Changing the constant moves Auto and needs a
            // matching enum member and resource key, or FindResource throws.
            for (var mode = 1; mode <= SHADE_CORRECTION_MAXIMUM; mode++)
            {
                shadeCorrectionList.Rows.Add(new object[] { (string)this.FindResource("Other_ShadeCorrection" + mode) });
            }
            shadeCorrectionList.Rows.Add(new object[] { (string)this.FindResource("Other_ShadeCorrectionAuto") });
            this.Control_ComboBox_ShadeCorrection.ItemsSource = ((IListSource)shadeCorrectionList).GetList();
            this.Control_ComboBox_ShadeCorrection.DisplayMemberPath = "Member";
            this.Control_ComboBox_ShadeCorrection.SelectedIndex = -1;

            //ヘイズ切替コンボボックス内容初期化
            DataTable hazeList = new DataTable("HazeList");
            hazeList.Columns.Add("Member", typeof(string));
            hazeList.Rows.Add(new object[] { (string)this.FindResource("Other_HazeOff") });
            // Same layout as the shade list: Off at 0, levels 1 to HAZE_MAXIMUM, and Auto at 8
            // while the constant is 7. This order matches HazeComboboxItemOrder.
            for (var mode = 1; mode <= HAZE_MAXIMUM; mode++)
            {
                hazeList.Rows.Add(new object[] { (string)this.FindResource("Other_Haze" + mode) });
            }
            hazeList.Rows.Add(new object[] { (string)this.FindResource("Other_HazeAuto") });
            this.Control_ComboBox_Haze.ItemsSource = ((IListSource)hazeList).GetList();
            this.Control_ComboBox_Haze.DisplayMemberPath = "Member";
            this.Control_ComboBox_Haze.SelectedIndex = -1;

            //ホワイトバランス切替コンボボックス内容初期化
            DataTable whiteBalanceList = new DataTable("WhiteBalanceList");
            whiteBalanceList.Columns.Add("Member", typeof(string));
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceAuto") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceManual") });
            // Indices 0 to 7 are Auto, Manual, FluorescentH, FluorescentL, FluorescentW, Mercury,
            // Sodium and Halogen, as in WhiteBalanceComboboxItemOrder. The white balance handlers
            // translate between index and mode by name through switches rather than by casting, so
            // PTZInfo.WhiteBalanceMode need not share this order.
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceFluorescentH") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceFluorescentL") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceFluorescentW") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceMercury") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceSodium") });
            whiteBalanceList.Rows.Add(new object[] { (string)this.FindResource("Other_WhiteBalanceHalogen") });
            this.Control_ComboBox_WhiteBalance.ItemsSource = ((IListSource)whiteBalanceList).GetList();
            this.Control_ComboBox_WhiteBalance.DisplayMemberPath = "Member";
            this.Control_ComboBox_WhiteBalance.SelectedIndex = -1;
        }
        #endregion

        #region カメラ情報取得完了
        /// <summary>
        /// カメラからの情報取得完了メソッド
        /// </summary>
        /// <param name="cameraInfo">取得したカメラ情報</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] ignoreArray;
            // Returns one slot per entry in cameraInfoParameters, read together from the camera
            // information object passed in.
            object[] infoResult = cameraInfo.GetLastCameraInformationArray(
                this.cameraInfoParameters,
                this.cameraInfoParametersType,
                out ignoreArray);
            for (var item = 0; item < infoResult.Length; item++)
            {
                // A null slot means no value came for that parameter, and the previously stored
                // value stays in place.
                if (infoResult[item] == null)
                {
                    continue;
                }

                // Casting the loop index works because the enum members are declared in the same
                // order as cameraInfoParameters.
                CameraInfoParameter cameraInfoParameter = (CameraInfoParameter)item;
                switch (cameraInfoParameter)
                {
                    case CameraInfoParameter.Exp:
                        try
                        {
                            // This parse is case-sensitive, because no ignoreCase flag is passed.
                            // Text that names no ExposureMode member throws, and the catch records
                            // Unknown. SetCameraSettingToPreset tests only for curve, so Unknown
                            // acts like any other non-curve mode.
                            this.currentCameraParameter.Exposure = (ControlCameraParameter.ExposureMode)Enum.Parse(
                                typeof(ControlCameraParameter.ExposureMode), (string)infoResult[item]);
                        }
                        catch
                        {
                            this.currentCameraParameter.Exposure = ControlCameraParameter.ExposureMode.Unknown;
                        }
                        break;

                    case CameraInfoParameter.Brightness:
                        // The unbox assumes this slot holds an int, as cameraInfoParametersType
                        // lists for it.
                        this.currentCameraParameter.AEBrightness = (int)infoResult[item];
                        break;

                    case CameraInfoParameter.WhiteBalance:
                        // Names are matched exactly. Any unlisted name, including auto or a
                        // different casing, falls to the default and maps to auto.
                        switch ((string)infoResult[item])
                        {
                            case "manual":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.manual;
                                break;

                            case "fluorescent_l":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.fluorescent_l;
                                break;

                            case "fluorescent_h":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.fluorescent_h;
                                break;

                            case "fluorescent_w":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.fluorescent_w;
                                break;

                            case "sodium":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.sodium;
                                break;

                            case "halogen":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.halogen;
                                break;

                            case "mercury":
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.mercury;
                                break;

                            default:
                                this.currentCameraParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.auto;
                                break;
                        }

                        break;

                    case CameraInfoParameter.WhiteBalanceValue:
                        // Expects two numbers joined by a hyphen: "120-80" gives an R gain of 120
                        // and a B gain of 80. Both gains are zeroed first, so a malformed value
                        // never leaves gains from an earlier reply.
                        string[] gainLevels = ((string)infoResult[item]).Split('-');
                        this.currentCameraParameter.WhiteBlanceRGain = 0;
                        this.currentCameraParameter.WhiteBlanceBGain = 0;

                        // With any other part count, such as "120" or "1-2-3", continue skips to
                        // the next loop item, because continue targets the for loop, not the
                        // switch; both gains stay 0. A part that fails int.TryParse also becomes
                        // 0, so "x-80" gives 0 and 80.
                        if (gainLevels.Length != 2)
                        {
                            continue;
                        }

                        int rLevelNum = 0;
                        int bLevelNum = 0;

                        int.TryParse(gainLevels[0], out rLevelNum);
                        int.TryParse(gainLevels[1], out bLevelNum);

                        this.currentCameraParameter.WhiteBlanceRGain = rLevelNum;
                        this.currentCameraParameter.WhiteBlanceBGain = bLevelNum;
                        break;

                    case CameraInfoParameter.Shade:
                        
                        try
                        {
                            // The parse ignores case. Text that names no ShadeCorrectionMode
                            // member lands in the catch and becomes off.
                            this.currentCameraParameter.Shade = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(
                                typeof(ControlCameraParameter.ShadeCorrectionMode), (string)infoResult[item], true);
                            if (this.currentCameraParameter.Shade
                                == ControlCameraParameter.ShadeCorrectionMode.auto)
                            {
                                // Auto shade correction zeroes the AE brightness already read from
                                // the Brightness slot of this same reply. That slot comes earlier
                                // in the loop, so this override wins, and SetCameraSettingToPreset
                                // then derives a Brightness of 0.
                                this.currentCameraParameter.AEBrightness
                                = 0;
                            }
                        }
                        catch
                        {
                            this.currentCameraParameter.Shade = ControlCameraParameter.ShadeCorrectionMode.off;
                        }

                        break;
                    case CameraInfoParameter.ShadeParam:
                        // Level number for manual shade correction; SetCameraSettingToPreset adds
                        // 1 to turn it into a combo position.
                        this.currentCameraParameter.ShadeParam = (int)infoResult[item];
                        break;
                    case CameraInfoParameter.Defog:
                        try
                        {
                            // Same pattern as shade correction: the parse ignores case, and
                            // unknown text falls back to off.
                            this.currentCameraParameter.Defog = (ControlCameraParameter.DefogMode)Enum.Parse(
                                typeof(ControlCameraParameter.DefogMode), (string)infoResult[item], true);
                        }
                        catch
                        {
                            this.currentCameraParameter.Defog = ControlCameraParameter.DefogMode.off;
                        }

                        break;
                    case CameraInfoParameter.DefogParam:
                        this.currentCameraParameter.DefogParam = (int)infoResult[item];
                        break;

                    case CameraInfoParameter.Focus:
                        // This switch has no default, unlike the other mode switches, so an
                        // unknown focus name leaves the previous Focus value unchanged.
                        switch ((string)infoResult[item])
                        {
                            case "auto":
                                this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.auto;
                                break;

                            case "infinity":
                                this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.infinity;
                                break;

                            case "manual":
                                this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.manual;
                                break;
                        }

                        break;

                    case CameraInfoParameter.FocusValue:
                        this.currentCameraParameter.FocusValue = (int)infoResult[item];
                        break;

                    case CameraInfoParameter.Zoom:
                        // Zoom, pan and tilt positions are kept as strings.
                        // SetCameraSettingToPreset parses them later and stores int.MinValue when
                        // parsing fails.
                        this.currentCameraParameter.Zoom = (string)infoResult[item];
                        break;

                    case CameraInfoParameter.ZoomLimitMin:
                        this.movableAreaInfo.ZoomMin = (int)infoResult[item];
                        // Dispatcher.Invoke runs the completion delegate on the control's UI
                        // thread and waits for it to return, so the labels can be updated even if
                        // this method is called from another thread. It fires once per limit
                        // received, up to six times for one reply, and SetPTZRangeLabel does
                        // nothing until IsFillPTZ is true.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;

                    case CameraInfoParameter.ZoomLimitMax:
                        this.movableAreaInfo.ZoomMax = (int)infoResult[item];
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;

                    case CameraInfoParameter.Pan:
                        int currentPan = 0;
                        // A numeric pan goes through RoundPTValue.RoundPan and is stored back as
                        // text. Non-numeric text is kept as received and later turns into
                        // int.MinValue in SetCameraSettingToPreset.
                        if (int.TryParse((string)infoResult[item], out currentPan))
                        {
                            currentPan = RoundPTValue.RoundPan(currentPan);
                            this.currentCameraParameter.Pan = currentPan.ToString();
                        }
                        else
                        {
                            this.currentCameraParameter.Pan = (string)infoResult[item];
                        }
                        break;

                    case CameraInfoParameter.PanLimitMin:
                        this.movableAreaInfo.PanMin = (int)infoResult[item];
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;

                    case CameraInfoParameter.PanLimitMax:
                        this.movableAreaInfo.PanMax = (int)infoResult[item];
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;

                    case CameraInfoParameter.Tilt:
                        int currentTilt = 0;
                        if (int.TryParse((string)infoResult[item], out currentTilt))
                        {
                            // The second argument is true when the lower tilt limit is nearer zero
                            // than the upper one: TiltMin -3000 and TiltMax 9000 give 30 < 90, so
                            // it is true. Because Tilt is the last array entry, the limits come
                            // from the same reply when it holds them; otherwise the previously
                            // stored limits are used.
                            currentTilt = RoundPTValue.RoundTilt(currentTilt, (System.Math.Abs(this.movableAreaInfo.TiltMin / 100.0) < System.Math.Abs(this.movableAreaInfo.TiltMax / 100.0)));
                            this.currentCameraParameter.Tilt = currentTilt.ToString();
                        }
                        else
                        {
                            this.currentCameraParameter.Tilt = (string)infoResult[item];
                        }
                        break;

                    case CameraInfoParameter.TiltLimitMin:
                        this.movableAreaInfo.TiltMin = (int)infoResult[item];
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;

                    case CameraInfoParameter.TiltLimitMax:
                        this.movableAreaInfo.TiltMax = (int)infoResult[item];
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, this.SetMovableAreaInfoCompleted);
                        break;
                }
            }
        }
        #endregion

        #region コントロールのイベント

        /// <summary>
        /// 簡易設定/詳細設定切替イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(RoutedEventArgs)</param>
        private void Control_Button_SettingType_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips between the simple layout, with the detail group collapsed, and the
            // detail layout. The flag starts true, so the first click shows the details.
            this.isNomalPresetSetting = !this.isNomalPresetSetting;
            if (this.isNomalPresetSetting)
            {
                this.Control_StackPanel_DetailGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                #region 数値入力ドラッグ操作のときのバグ回避のため数値入力textboxを再描画する
                // Assigning an empty Style and then the TextBox resource makes WPF apply the style
                // again. Assigning the same Style instance a second time would not count as a
                // property change, so the boxes would not be restyled.
                this.Control_Commoncontrol_PanNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_TiltNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_ZoomNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Style = new Style();
                this.Control_Commoncontrol_PanNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_TiltNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_ZoomNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Style = (Style)this.FindResource("TextBox");
                this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Style = (Style)this.FindResource("TextBox");
                #endregion

                this.Control_StackPanel_DetailGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// カメラビューワと同期チェックイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(RoutedEventArgs)</param>
        private void Control_CheckBox_UsesViewer_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value throws if the check box is in the indeterminate, null state. The
            // flag is copied into the preset before the owner refreshes its buttons.
            this.CurrentPresetPTZInfo.IsApply = this.Control_CheckBox_UsesViewer.IsChecked.Value;
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// パン数値テキスト変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(TextChangedEventArgs)</param>
        private void Control_Commoncontrol_PanNumericTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text edits are not written into CurrentPresetPTZInfo here. The position text is
            // parsed later by the check and Get methods; this handler only lets the owner update
            // its buttons.
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// チルト数値テキスト変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(TextChangedEventArgs)</param>
        private void Control_Commoncontrol_TiltNumericTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// ズーム数値テキスト変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(TextChangedEventArgs)</param>
        private void Control_Commoncontrol_ZoomNumericTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// バックライト補正切替変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(SelectionChangedEventArgs)</param>
        private void Control_ComboBox_BacklightRevision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // On stores 2, and every other index, including -1, stores 0.
            // SetStatusByCurrentPresetInfo shows any Brightness above 0 as On, so a preset
            // Brightness of 1 shows On but is rewritten to 2 if the selection then changes.
            this.CurrentPresetPTZInfo.Brightness = this.Control_ComboBox_BacklightRevision.SelectedIndex == (int)BacklightRevisionComboboxItemOrder.On ? 2 : 0; 
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// フォーカス切替変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(SelectionChangedEventArgs)</param>
        private void Control_ComboBox_Focus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 (nothing selected) and Auto both fall to the default. Placing the default
            // label between the cases does not change which case matches.
            switch ((FocusComboboxItemOrder)this.Control_ComboBox_Focus.SelectedIndex)
            {
                case FocusComboboxItemOrder.Manual:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.manual;
                    break;

                default:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.auto;
                    break;

                case FocusComboboxItemOrder.Infinity:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.infinity;
                    break;
            }

            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// シェード切替変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(SelectionChangedEventArgs)</param>
        private void Control_ComboBox_ShadeCorrection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is cast straight to PTZInfo.ShadeCorrectionMode, so that enum's values
            // must equal combo positions 0 to 8. Minus one is treated as Off.
            this.CurrentPresetPTZInfo.ShadeCorrection = (PTZInfo.ShadeCorrectionMode)(this.Control_ComboBox_ShadeCorrection.SelectedIndex == -1 ? (int)ShadeComboboxItemOrder.Off : this.Control_ComboBox_ShadeCorrection.SelectedIndex);

            // シェード補正がオートの場合はバックライト補正はオフのみ設定可能
            if (this.CurrentPresetPTZInfo.ShadeCorrection == PTZInfo.ShadeCorrectionMode.auto)
            {
                // Choosing auto disables the backlight box and forces it to Off. That selection
                // change runs the backlight handler, which sets Brightness to 0.
                this.Control_ComboBox_BacklightRevision.IsEnabled = false;
                this.Control_ComboBox_BacklightRevision.SelectedIndex = (int)BacklightRevisionComboboxItemOrder.Off;
            }
            else
            {
                this.Control_ComboBox_BacklightRevision.IsEnabled = true;
            }

            // シェード補正をOFF以外に設定した場合はヘイズをOFFにする
            if (this.CurrentPresetPTZInfo.ShadeCorrection != PTZInfo.ShadeCorrectionMode.off)
            {
                // Keeps shade correction and haze exclusive of each other. Setting haze to Off
                // runs the haze handler, which sees Defog off and leaves shade alone, so the two
                // handlers do not loop. If haze is already Off, no event fires.
                this.Control_ComboBox_Haze.SelectedIndex = (int)HazeComboboxItemOrder.Off;
            }

            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// ヘイズ変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(SelectionChangedEventArgs)</param>
        private void Control_ComboBox_Haze_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.CurrentPresetPTZInfo.Defog = (PTZInfo.DefogMode)(this.Control_ComboBox_Haze.SelectedIndex == -1 ? (int)HazeComboboxItemOrder.Off : this.Control_ComboBox_Haze.SelectedIndex);
            // ヘイズがオフ以外の場合はシェード補正はオフに設定する
            if (this.CurrentPresetPTZInfo.Defog != PTZInfo.DefogMode.off)
            {
                // Mirror of the shade rule: any haze level forces shade to Off. The shade handler
                // then re-enables the backlight box and leaves haze untouched, because shade is
                // now off.
                this.Control_ComboBox_ShadeCorrection.SelectedIndex = (int)ShadeComboboxItemOrder.Off; 
            }

            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// ホワイトバランス切替変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(SelectionChangedEventArgs)</param>
        private void Control_ComboBox_WhiteBalance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //R・Bゲイン設定を有効にするか
            bool isRBGainManualMode = false;

            // Each combo position maps to a mode by name; -1 falls to the default and is treated
            // as auto.
            switch ((WhiteBalanceComboboxItemOrder)this.Control_ComboBox_WhiteBalance.SelectedIndex)
            {
                case WhiteBalanceComboboxItemOrder.Manual:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.manual;
                    isRBGainManualMode = true;
                    break;

                case WhiteBalanceComboboxItemOrder.FluorescentL:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_l;
                    break;

                case WhiteBalanceComboboxItemOrder.FluorescentH:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_h;
                    break;

                case WhiteBalanceComboboxItemOrder.FluorescentW:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_w;
                    break;

                case WhiteBalanceComboboxItemOrder.Sodium:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.sodium;
                    break;

                case WhiteBalanceComboboxItemOrder.Halogen:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.halogen;
                    break;

                case WhiteBalanceComboboxItemOrder.Mercury:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.mercury;
                    break;

                default:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.auto;
                    break;
            }

            // The R and B gain groups can be edited only in manual mode. Other modes keep whatever
            // gains the preset already holds.
            this.Control_StackPanel_WhiteBalanceRGainGroup.IsEnabled = isRBGainManualMode;
            this.Control_StackPanel_WhiteBalanceBGainGroup.IsEnabled = isRBGainManualMode;

            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// ホワイトバランスRゲイン数値キーフォーカス外れイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(KeyboardFocusChangedEventArgs)</param>
        private void Control_Commoncontrol_WhiteBalanceRGainNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            int roundedValue = 0;
            // When focus leaves the box, the text is parsed, with failure giving 0, clamped to the
            // slider's Minimum and Maximum, and written back. With a slider range of 0 to 255,
            // "300" becomes "255" and "abc" becomes "0".
            int.TryParse(this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Text, out roundedValue);
            roundedValue = Math.Max(roundedValue, (int)this.Control_Slider_WhiteBalanceRGain.Minimum);
            roundedValue = Math.Min(roundedValue, (int)this.Control_Slider_WhiteBalanceRGain.Maximum);
            this.Control_Commoncontrol_WhiteBalanceRGainNumericTextBox.Text = roundedValue.ToString();
        }

        /// <summary>
        /// ホワイトバランスRゲイン数値テキストの値リセットイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(RoutedPropertyChangedEventArgs)</param>
        private void Control_Slider_WhiteBalanceRGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Writing the truncated value back raises ValueChanged once more with a whole number;
            // on that pass the value no longer changes, so the recursion stops. For example, 12.7
            // becomes 12, and the preset's R gain becomes 12.
            this.Control_Slider_WhiteBalanceRGain.Value = (int)this.Control_Slider_WhiteBalanceRGain.Value;
            this.CurrentPresetPTZInfo.WhiteBalanceRGain = (int)this.Control_Slider_WhiteBalanceRGain.Value;
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// ホワイトバランスBゲイン数値キーフォーカス外れイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(KeyboardFocusChangedEventArgs)</param>
        private void Control_Commoncontrol_WhiteBalanceBGainNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            int roundedValue = 0;
            // Same parse-and-clamp as the R gain box, against the B slider's limits.
            int.TryParse(this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Text, out roundedValue);
            roundedValue = Math.Max(roundedValue, (int)this.Control_Slider_WhiteBalanceBGain.Minimum);
            roundedValue = Math.Min(roundedValue, (int)this.Control_Slider_WhiteBalanceBGain.Maximum);
            this.Control_Commoncontrol_WhiteBalanceBGainNumericTextBox.Text = roundedValue.ToString();
        }

        /// <summary>
        /// ホワイトバランスBゲイン数値テキストの値リセットイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(RoutedPropertyChangedEventArgs)</param>
        private void Control_Slider_WhiteBalanceBGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same truncation as the R slider, writing the B gain into the preset.
            this.Control_Slider_WhiteBalanceBGain.Value = (int)this.Control_Slider_WhiteBalanceBGain.Value;
            this.CurrentPresetPTZInfo.WhiteBalanceBGain = (int)this.Control_Slider_WhiteBalanceBGain.Value;
            this.SetSaveButtonAndPreviewButtonStatus();
        }

        /// <summary>
        /// カメラ情報取得クリックイベント
        /// </summary>
        /// <param name="sender">イベント発生元(Object)</param>
        /// <param name="e">イベント引数(RoutedEventArgs)</param>
        private void Control_Button_GetCameraParameter_Click(object sender, RoutedEventArgs e)
        {
            // The order matters: camera values are copied into CurrentPresetPTZInfo first, then
            // the owner's SetCurrentPresetInfo is invoked with false, and then the buttons are
            // refreshed.
            this.SetCameraSettingToPreset();
            // This delegate is invoked without a null check, so the owner must assign it before
            // the button can be clicked.
            this.SetCurrentPresetInfo(false);
            this.SetSaveButtonAndPreviewButtonStatus();
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// パン・チルト・ズーム可動範囲ラベル表示
        /// </summary>
        private void SetPTZRangeLabel()
        {
            // Labels and the preview frame are updated only once IsFillPTZ is true, so the calls
            // made while limits arrive one by one leave them unchanged.
            if (this.movableAreaInfo.IsFillPTZ)
            {
                // Limits are stored in hundredths, and dividing by 100.0 gives the shown value; a
                // PanMin of -17000 is formatted from -170.0.
                string formatString = (string)this.FindResource("Other_PTZRangeFormat");
                this.Control_Label_PanRange.Content = string.Format(formatString,
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.PanMin / 100.0, true),
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.PanMax / 100.0, true));
                this.Control_Label_TiltRange.Content = string.Format(formatString,
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.TiltMin / 100.0, true),
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.TiltMax / 100.0, true));
                this.Control_Label_ZoomRange.Content = string.Format(formatString,
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.ZoomMin / 100.0, true),
                    DoubleForVBAdminTools.ConvertString(movableAreaInfo.ZoomMax / 100.0, true));

                // Lets the owner, if it subscribed, place the preview frame for the current
                // preset.
                if (this.SetPreviewFramePosition != null)
                {
                    this.SetPreviewFramePosition(this.CurrentPresetPTZInfo, true);
                }
            }
        }

        /// <summary>
        /// 取得したカメラの設定値をコントロールに反映するメソッド
        /// </summary>
        public void SetCameraSettingToPreset()
        {
            int currentPan = 0, currentTlit = 0, currentZoom = 0;
            // A position is taken only if the stored text is an integer and IsFillPTZ is true; it
            // is then clamped into the limits. Pan 20000 with limits -17000 and 17000 becomes
            // 17000. Otherwise int.MinValue is stored, which SetPTZValue shows as an empty box.
            if (int.TryParse(this.currentCameraParameter.Pan, out currentPan) && this.movableAreaInfo.IsFillPTZ)
            {
                this.CurrentPresetPTZInfo.Pan = Math.Min(Math.Max(
                    currentPan,
                    this.movableAreaInfo.PanMin),
                    this.movableAreaInfo.PanMax);
            }
            else
            {
                this.CurrentPresetPTZInfo.Pan = int.MinValue;
            }

            if (int.TryParse(this.currentCameraParameter.Tilt, out currentTlit) && this.movableAreaInfo.IsFillPTZ)
            {
                this.CurrentPresetPTZInfo.Tilt = Math.Min(Math.Max(
                    currentTlit,
                    this.movableAreaInfo.TiltMin),
                    this.movableAreaInfo.TiltMax);
            }
            else
            {
                this.CurrentPresetPTZInfo.Tilt = int.MinValue;
            }

            if (int.TryParse(this.currentCameraParameter.Zoom, out currentZoom) && this.movableAreaInfo.IsFillPTZ)
            {
                this.CurrentPresetPTZInfo.Zoom = Math.Min(Math.Max(
                    currentZoom,
                    this.movableAreaInfo.ZoomMin),
                    this.movableAreaInfo.ZoomMax);
            }
            else
            {
                this.CurrentPresetPTZInfo.Zoom = int.MinValue;
            }

            // Exposure曲線選択時は露出ブライトネス設定値に関わらずブライトネスを"標準"で設定
            if (this.currentCameraParameter.Exposure != ControlCameraParameter.ExposureMode.curve)
            {
                // AE brightness is halved with integer division: 4 gives 2, 3 gives 1, and -3
                // gives -1. Curve exposure takes the else branch and gives 0.
                this.CurrentPresetPTZInfo.Brightness = this.currentCameraParameter.AEBrightness / 2;
            }
            else
            {
                this.CurrentPresetPTZInfo.Brightness = 0;
            }
            switch (this.currentCameraParameter.Shade)
            {
                case ControlCameraParameter.ShadeCorrectionMode.auto:
                    this.CurrentPresetPTZInfo.ShadeCorrection = PTZInfo.ShadeCorrectionMode.auto;
                    break;
                case ControlCameraParameter.ShadeCorrectionMode.off:
                    this.CurrentPresetPTZInfo.ShadeCorrection = PTZInfo.ShadeCorrectionMode.off;
                    break;
                case ControlCameraParameter.ShadeCorrectionMode.manual:
                default:
                    // Manual shade, and any other unlisted mode, becomes a level number. A
                    // ShadeParam of 2 gives value 3, which SetStatusByCurrentPresetInfo uses as
                    // combo index 3.
                    this.CurrentPresetPTZInfo.ShadeCorrection = (PTZInfo.ShadeCorrectionMode)(this.currentCameraParameter.ShadeParam + 1);
                    break;
            }
            switch (this.currentCameraParameter.Defog)
            {
                case ControlCameraParameter.DefogMode.auto:
                    this.CurrentPresetPTZInfo.Defog = PTZInfo.DefogMode.auto;
                    break;
                case ControlCameraParameter.DefogMode.off:
                    this.CurrentPresetPTZInfo.Defog = PTZInfo.DefogMode.off;
                    break;
                case ControlCameraParameter.DefogMode.manual:
                default:
                    // Same level mapping for haze: a DefogParam of 0 gives value 1, the first haze
                    // level in the combo.
                    this.CurrentPresetPTZInfo.Defog = (PTZInfo.DefogMode)(this.currentCameraParameter.DefogParam + 1);
                    break;
            }
            // FocusValue is reset first so that a camera focus value reaches the preset only for
            // manual focus.
            this.CurrentPresetPTZInfo.FocusValue = 0;
            switch (this.currentCameraParameter.Focus)
            {
                case ControlCameraParameter.FocusMode.manual:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.manual;
                    this.CurrentPresetPTZInfo.FocusValue = this.currentCameraParameter.FocusValue;
                    break;

                case ControlCameraParameter.FocusMode.infinity:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.infinity;
                    break;

                default:
                    this.CurrentPresetPTZInfo.Focus = PTZInfo.FocusMode.auto;
                    break;
            }

            // Gains start at PTZInfo.DEFAULT_GAIN_LEVEL and are overwritten only for manual white
            // balance. A non-manual preset therefore keeps the default gains that
            // IsInputEffectiveValue compares against.
            this.CurrentPresetPTZInfo.WhiteBalanceRGain = PTZInfo.DEFAULT_GAIN_LEVEL;
            this.CurrentPresetPTZInfo.WhiteBalanceBGain = PTZInfo.DEFAULT_GAIN_LEVEL;
            switch (this.currentCameraParameter.WhiteBlance)
            {
                case ControlCameraParameter.WhiteBalanceMode.manual:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.manual;
                    this.CurrentPresetPTZInfo.WhiteBalanceRGain = this.currentCameraParameter.WhiteBlanceRGain;
                    this.CurrentPresetPTZInfo.WhiteBalanceBGain = this.currentCameraParameter.WhiteBlanceBGain;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.fluorescent_l:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_l;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.fluorescent_h:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_h;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.fluorescent_w:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.fluorescent_w;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.sodium:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.sodium;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.halogen:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.halogen;
                    break;

                case ControlCameraParameter.WhiteBalanceMode.mercury:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.mercury;
                    break;

                default:
                    this.CurrentPresetPTZInfo.WhiteBalance = PTZInfo.WhiteBalanceMode.auto;
                    break;
            }
        }

        /// <summary>
        /// カレントのプリセットPTZ情報とStatusに規準になる操作部を入力するメソッド
        /// </summary>
        /// <param name="isSelectedPreset">プリセットが選択された状態か</param>
        public void SetStatusByCurrentPresetInfo(bool isSelectedPreset)
        {
            // Pushes CurrentPresetPTZInfo into the controls. Many of the assignments below raise
            // the selection handlers, which write back into CurrentPresetPTZInfo and can change
            // other controls, so the order of the steps affects the result.
            this.Control_CheckBox_UsesViewer.IsChecked = this.CurrentPresetPTZInfo.IsApply;
            if (isSelectedPreset)
            {
                this.Control_CheckBox_UsesViewer.IsEnabled = true;
            }
            else
            {
                this.Control_CheckBox_UsesViewer.IsEnabled = false;
            }

            this.Control_StackPanel_PanGroup.IsEnabled = true;
            this.Control_StackPanel_TiltGroup.IsEnabled = true;
            this.Control_StackPanel_ZoomGroup.IsEnabled = true;

            // Positions in hundredths become text, and int.MinValue becomes an empty box.
            this.SetPTZValue(this.CurrentPresetPTZInfo);

            this.Control_StackPanel_BacklightRevisionGroup.IsEnabled = true;
            // Any Brightness above 0 shows On; 0 or below shows Off.
            this.Control_ComboBox_BacklightRevision.SelectedIndex = this.CurrentPresetPTZInfo.Brightness > 0 ? (int)BacklightRevisionComboboxItemOrder.On : (int)BacklightRevisionComboboxItemOrder.Off;

            this.Control_StackPanel_FocusGroup.IsEnabled = true;
            switch (this.CurrentPresetPTZInfo.Focus)
            {
                case PTZInfo.FocusMode.manual:
                    this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Manual;
                    break;

                case PTZInfo.FocusMode.infinity:
                    this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Infinity;
                    break;

                case PTZInfo.FocusMode.auto:
                default:
                    this.Control_ComboBox_Focus.SelectedIndex = (int)FocusComboboxItemOrder.Auto;
                    break;
            }

            this.Control_StackPanel_ShadeCorrectionGroup.IsEnabled = true;
            // The shade enum value is used directly as the combo index. If it is not off, the
            // shade handler sets haze to Off and, through the haze handler, sets Defog to off.
            this.Control_ComboBox_ShadeCorrection.SelectedIndex = (int)this.CurrentPresetPTZInfo.ShadeCorrection;

            this.Control_StackPanel_HazeGroup.IsEnabled = true;
            // Defog is read after the shade step. When the preset had both shade and haze set,
            // Defog has just been rewritten to off, so haze stays Off. When shade is off, the
            // stored haze level is selected, and the haze handler sets shade to Off, which it
            // already is.
            this.Control_ComboBox_Haze.SelectedIndex = (int)this.CurrentPresetPTZInfo.Defog;

            this.Control_StackPanel_WhiteBalanceGroup.IsEnabled = true;
            switch (this.CurrentPresetPTZInfo.WhiteBalance)
            {
                case PTZInfo.WhiteBalanceMode.manual:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Manual;
                    break;

                case PTZInfo.WhiteBalanceMode.fluorescent_l:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentL;
                    break;

                case PTZInfo.WhiteBalanceMode.fluorescent_h:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentH;
                    break;

                case PTZInfo.WhiteBalanceMode.fluorescent_w:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.FluorescentW;
                    break;

                case PTZInfo.WhiteBalanceMode.sodium:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Sodium;
                    break;

                case PTZInfo.WhiteBalanceMode.halogen:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Halogen;
                    break;

                case PTZInfo.WhiteBalanceMode.mercury:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Mercury;
                    break;

                default:
                    this.Control_ComboBox_WhiteBalance.SelectedIndex = (int)WhiteBalanceComboboxItemOrder.Auto;
                    break;
            }

            // Slider assignments raise ValueChanged, which truncates the values and writes the
            // gains back into the preset.
            this.Control_Slider_WhiteBalanceRGain.Value = this.CurrentPresetPTZInfo.WhiteBalanceRGain;
            this.Control_Slider_WhiteBalanceBGain.Value = this.CurrentPresetPTZInfo.WhiteBalanceBGain;
        }

        /// <summary>
        /// パン・チルト・ズームの値をセットするメソッド
        /// </summary>
        /// <param name="info">プリセットPTZ情報</param>
        public void SetPTZValue(PresetPTZInfo info)
        {
            // A null info leaves the three boxes as they are.
            if (info != null)
            {
                //パン
                this.Control_Commoncontrol_PanNumericTextBox.Text
                    = (int.MinValue == info.Pan ? string.Empty :
                        DoubleForVBAdminTools.ConvertString(info.Pan / 100.0, true));

                //チルト
                this.Control_Commoncontrol_TiltNumericTextBox.Text
                    = (int.MinValue == info.Tilt ? string.Empty :
                        DoubleForVBAdminTools.ConvertString(info.Tilt / 100.0, true));

                //ズーム
                this.Control_Commoncontrol_ZoomNumericTextBox.Text
                    = (int.MinValue == info.Zoom ? string.Empty :
                        DoubleForVBAdminTools.ConvertString(info.Zoom / 100.0, true));
            }
        }

        /// <summary>
        /// 入力モードが有効な値を入力しているか判定する
        /// </summary>
        /// <param name="isSelectedPreset">プリセットが選択状態か</param>
        /// <returns>有効な値が入力されているか</returns>
        public bool IsInputEffectiveValue(bool isSelectedPreset)
        {
            // There are three outcomes: all boxes empty (a preset without a position), all boxes
            // filled, or a partial fill, which returns false.
            bool result = false;
            // With no position, the preset is valid only when every other setting equals its
            // default and the viewer flag is not set on a selected preset. The last clause reduces
            // to !(isSelectedPreset && IsApply), so a selected preset with IsApply true returns
            // false even when all settings are at their defaults.
            if (this.IsPTZTextBoxAllEmpty)
            { 
                //簡易設定のとき
                if (this.CurrentPresetPTZInfo.Brightness == 0
                    && this.CurrentPresetPTZInfo.Focus == PTZInfo.FocusMode.auto
                    && this.CurrentPresetPTZInfo.FocusValue == 0
                    && this.CurrentPresetPTZInfo.ShadeCorrection == PTZInfo.ShadeCorrectionMode.off
                    && this.CurrentPresetPTZInfo.Defog == PTZInfo.DefogMode.off
                    && this.CurrentPresetPTZInfo.WhiteBalance == PTZInfo.WhiteBalanceMode.auto
                    && this.CurrentPresetPTZInfo.WhiteBalanceRGain == PTZInfo.DEFAULT_GAIN_LEVEL
                    && this.CurrentPresetPTZInfo.WhiteBalanceBGain == PTZInfo.DEFAULT_GAIN_LEVEL
                    && ((isSelectedPreset && !this.CurrentPresetPTZInfo.IsApply) || !isSelectedPreset)) 
                {
                    result = true;
                }
            }
            else if (this.IsPTZTextBoxAllSetting)
            {
                //詳細設定のとき
                result = true;
            }

            // Filled boxes are accepted here without parsing; parsing and range are checked by
            // IsInputPTZOK.
            return result;
        }

        /// <summary>
        /// 入力値がプリセット情報と同値であるか
        /// </summary>
        /// <param name="baseInfo">比較対象PTZ情報</param>
        /// <returns>入力値がプリセット情報と同値であるか</returns>
        public bool IsEqualValue(PTZInfo baseInfo)
        {
            // A null base never counts as equal.
            if (baseInfo == null)
            {
                return false;
            }

            // An empty box stays int.MinValue, so it matches a base value that uses the same empty
            // marker.
            int comparisonTargetPan = int.MinValue, comparisonTargetTilt = int.MinValue, comparisonTargetZoom = int.MinValue;

            #region 値の変換を入れて、比較対象の値を計算
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text))
            {
                double roundedValue = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref roundedValue))
                {
                    return false;
                }
                // Text that fails to parse makes the values unequal. Parsed text is reformatted by
                // ConvertString and its decimal point removed to give an integer; that integer
                // equals the hundredths value only when the formatted text has exactly two
                // decimals, as "12.30" gives 1230.
                comparisonTargetPan = int.Parse(DoubleForVBAdminTools.ConvertString(roundedValue, true).Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text))
            {
                double roundedValue = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref roundedValue))
                {
                    return false;
                }
                comparisonTargetTilt = int.Parse(DoubleForVBAdminTools.ConvertString(roundedValue, true).Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text))
            {
                double roundedValue = double.NaN;
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref roundedValue))
                {
                    return false;
                }
                comparisonTargetZoom = int.Parse(DoubleForVBAdminTools.ConvertString(roundedValue, true).Replace(".", string.Empty));
            }
            #endregion

            // Positions are compared from the text boxes and the other settings from
            // CurrentPresetPTZInfo, because text edits reach the preset only in
            // GetCurrentPresetInfoForSave.
            return baseInfo.Pan == comparisonTargetPan
                && baseInfo.Tilt == comparisonTargetTilt
                && baseInfo.Zoom == comparisonTargetZoom
                && this.CurrentPresetPTZInfo.Brightness == baseInfo.Brightness
                && this.CurrentPresetPTZInfo.Focus == baseInfo.Focus
                && this.CurrentPresetPTZInfo.FocusValue == baseInfo.FocusValue
                && this.CurrentPresetPTZInfo.ShadeCorrection == baseInfo.ShadeCorrection
                && this.CurrentPresetPTZInfo.Defog == baseInfo.Defog
                && this.CurrentPresetPTZInfo.WhiteBalance == baseInfo.WhiteBalance
                && this.CurrentPresetPTZInfo.WhiteBalanceRGain == baseInfo.WhiteBalanceRGain
                && this.CurrentPresetPTZInfo.WhiteBalanceBGain == baseInfo.WhiteBalanceBGain;
        }

        /// <summary>
        /// PTZ操作範囲入力OKかのチェック
        /// </summary>
        /// <param name="statusMessage">入力エラーのステータスメッセージ</param>
        /// <returns>PTZ操作範囲入力OKか</returns>
        public bool IsInputPTZOK(ref string statusMessage)
        {
            // statusMessage must not be null, because its Length is read. Messages for pan, tilt
            // and zoom are appended in that order, separated by newlines, and all three axes are
            // checked even after one fails.
            bool isInputPTZOK = true;

            // All-empty boxes pass. With a partial fill, each empty box fails and adds the
            // no-input message.
            if (!this.IsPTZTextBoxAllEmpty)
            {
                #region パン
                double inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref inputValue))
                {
                    // The value makes a round trip through ConvertString, so the range test and
                    // the rewritten text use the same rounding as the display.
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                    // The comparison is in hundredths: 175.5 gives 17550, which is above a PanMax
                    // of 17000, so the over-range message is added.
                    if (System.Math.Round(inputValue * 100D) > this.movableAreaInfo.PanMax || System.Math.Round(inputValue * 100D) < this.movableAreaInfo.PanMin)
                    {
                        isInputPTZOK = false;
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"),
                            (string)Application.Current.FindResource("Other_Pan"));
                    }
                    else
                    {
                        // An in-range value is written back in its formatted form, the text
                        // GetCurrentPresetInfoForSave later parses directly.
                        this.Control_Commoncontrol_PanNumericTextBox.Text = DoubleForVBAdminTools.ConvertString(inputValue, true);
                    }
                }
                else
                {
                    isInputPTZOK = false;
                    if (statusMessage.Length != 0)
                    {
                        statusMessage += "\n";
                    }
                    // Non-empty text that fails to parse gets the format-error message, and an
                    // empty box gets the no-input message; both are filled in with the axis name.
                    string messageFormat = (string)Application.Current.FindResource(
                        (this.Control_Commoncontrol_PanNumericTextBox.Text.Length > 0) ?
                        "Other_PTZFormatErrorStatusMessage" :
                        "Other_PTZNoInputErrorStatusMessage");
                    statusMessage += string.Format(messageFormat,
                       (string)Application.Current.FindResource("Other_Pan"));
                }
                #endregion

                #region チルト
                // Tilt and zoom repeat the pan steps against their own limits and resource names.
                inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref inputValue))
                {
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                    if (System.Math.Round(inputValue * 100D) > this.movableAreaInfo.TiltMax || System.Math.Round(inputValue * 100D) < this.movableAreaInfo.TiltMin)
                    {
                        isInputPTZOK = false;
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"),
                            (string)Application.Current.FindResource("Other_Tilt"));
                    }
                    else
                    {
                        this.Control_Commoncontrol_TiltNumericTextBox.Text = DoubleForVBAdminTools.ConvertString(inputValue, true);
                    }
                }
                else
                {
                    isInputPTZOK = false;
                    if (statusMessage.Length != 0)
                    {
                        statusMessage += "\n";
                    }
                    string messageFormat = (string)Application.Current.FindResource(
                        (this.Control_Commoncontrol_TiltNumericTextBox.Text.Length > 0) ?
                        "Other_PTZFormatErrorStatusMessage" :
                        "Other_PTZNoInputErrorStatusMessage");
                    statusMessage += string.Format(messageFormat,
                        (string)Application.Current.FindResource("Other_Tilt"));
                }
                #endregion

                #region ズーム
                inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref inputValue))
                {
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                    if (System.Math.Round(inputValue * 100D) > this.movableAreaInfo.ZoomMax || System.Math.Round(inputValue * 100D) < this.movableAreaInfo.ZoomMin)
                    {
                        isInputPTZOK = false;
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Other_OverRengeStatusMessage"),
                            (string)Application.Current.FindResource("Other_Zoom"));
                    }
                    else
                    {
                        this.Control_Commoncontrol_ZoomNumericTextBox.Text = DoubleForVBAdminTools.ConvertString(inputValue, true);
                    }
                }
                else
                {
                    isInputPTZOK = false;
                    if (statusMessage.Length != 0)
                    {
                        statusMessage += "\n";
                    }
                    string messageFormat = (string)Application.Current.FindResource(
                        (this.Control_Commoncontrol_ZoomNumericTextBox.Text.Length > 0) ?
                        "Other_PTZFormatErrorStatusMessage" :
                        "Other_PTZNoInputErrorStatusMessage");
                    statusMessage += string.Format(messageFormat,
                        (string)Application.Current.FindResource("Other_Zoom"));
                }
                #endregion
            }
            else
            {
                isInputPTZOK = true;
            }

            return isInputPTZOK;
        }

        /// <summary>
        /// PTZ操作範囲の簡易チェック
        /// </summary>
        /// <returns>PTZ操作範囲簡易チェック結果</returns>
        public bool IsInputPTZOKEasy()
        {
            // Checks format only, with no range test and no message. Unlike IsInputPTZOK,
            // all-empty boxes return false here, and any box that fails to parse makes the result
            // false.
            bool isInputPTZOK = true;

            if (!this.IsPTZTextBoxAllEmpty)
            {
                #region パン
                double inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref inputValue))
                {
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                }
                else
                {
                    isInputPTZOK = false;
                }
                #endregion

                #region チルト
                inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref inputValue))
                {
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                }
                else
                {
                    isInputPTZOK = false;
                }
                #endregion

                #region ズーム
                inputValue = double.NaN;
                if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref inputValue))
                {
                    inputValue = DoubleForVBAdminTools.Parse(DoubleForVBAdminTools.ConvertString(inputValue, true));
                }
                else
                {
                    isInputPTZOK = false;
                }
                #endregion
            }
            else
            {
                isInputPTZOK = false;
            }

            return isInputPTZOK;
        }

        /// <summary>
        /// ステータスを変更するメソッド
        /// </summary>
        private void SetSaveButtonAndPreviewButtonStatus()
        {
            // Until the owner assigns SetButtonStatus, this does nothing, so handlers that fire
            // during construction skip the refresh.
            if (this.SetButtonStatus != null)
            {
                this.SetButtonStatus();
            }
        }

        /// <summary>
        /// プレビューにおくりこむ用のPTZ情報を返すメソッド
        /// </summary>
        /// <returns>プレビューに送るPTZ情報</returns>
        public PresetPTZInfo GetCurrentPresetInfoForPreview()
        {
            PresetPTZInfo result = null;
            double rawPan = double.NaN, rawTilt = double.NaN, rawZoom = double.NaN;

            result = new PresetPTZInfo();
            // Works on a copy of CurrentPresetPTZInfo, so preview values leave the edited preset
            // unchanged.
            result.Copy(this.CurrentPresetPTZInfo);

            #region 値の変換を入れて、プレビュー用の値を計算
            if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref rawPan))
            {
                // Same integer conversion as in IsEqualValue; text that fails to parse gives
                // int.MinValue in the else branches.
                result.Pan = int.Parse(DoubleForVBAdminTools.ConvertString(rawPan, true).Replace(".", string.Empty));
            }
            else
            {
                result.Pan = int.MinValue;
            }
            if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref rawTilt))
            {
                result.Tilt = int.Parse(DoubleForVBAdminTools.ConvertString(rawTilt, true).Replace(".", string.Empty));
            }
            else
            {
                result.Tilt = int.MinValue;
            }
            if (DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref rawZoom))
            {
                result.Zoom = int.Parse(DoubleForVBAdminTools.ConvertString(rawZoom, true).Replace(".", string.Empty));
            }
            else
            {
                result.Zoom = int.MinValue;
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 設定保存用のPTZ情報を返すメソッド
        /// </summary>
        /// <returns>設定保存用PTZ情報</returns>
        public PresetPTZInfo GetCurrentPresetInfoForSave()
        {
            // Unlike the preview method, this writes into CurrentPresetPTZInfo itself. Positions
            // are reset to int.MinValue first, so an empty box is saved as no position.
            this.CurrentPresetPTZInfo.Pan = int.MinValue;
            this.CurrentPresetPTZInfo.Tilt = int.MinValue;
            this.CurrentPresetPTZInfo.Zoom = int.MinValue;

            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_PanNumericTextBox.Text))
            {
                // int.Parse throws when the text is not an integer after its dots are removed. The
                // boxes should therefore hold text already rewritten by IsInputPTZOK.
                this.CurrentPresetPTZInfo.Pan = int.Parse(this.Control_Commoncontrol_PanNumericTextBox.Text.Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_TiltNumericTextBox.Text))
            {
                this.CurrentPresetPTZInfo.Tilt = int.Parse(this.Control_Commoncontrol_TiltNumericTextBox.Text.Replace(".", string.Empty));
            }
            if (!string.IsNullOrEmpty(this.Control_Commoncontrol_ZoomNumericTextBox.Text))
            {
                this.CurrentPresetPTZInfo.Zoom = int.Parse(this.Control_Commoncontrol_ZoomNumericTextBox.Text.Replace(".", string.Empty));
            }

            // A negative focus value is saved as 0.
            if (this.CurrentPresetPTZInfo.FocusValue < 0)
            {
                this.CurrentPresetPTZInfo.FocusValue = 0;
            }

            // Returns the live object, so the caller and this control share it from here on.
            return this.CurrentPresetPTZInfo;
        }

        /// <summary>
        /// 入力されたPTZ値がビュー制限枠（ホーム位置/カメラ制限）の範囲内にあるか判定する
        /// </summary>
        /// <param name="statusMessage">エラーメッセージ</param>
        /// <returns>true:ビュー制限枠範囲内 false:ビュー制限枠範囲外</returns>
        public bool IsPresetAndHomeInViewRestrictRange(out string statusMessage)
        {
            // The message is cleared first so the out parameter is set on every return path.
            statusMessage = string.Empty;

            try
            {
                //テキストボックスが空欄ならチェック対象とならない
                if (this.IsPTZTextBoxAllEmpty)
                {
                    return true;
                }

                //ビュー制限枠が無効ならチェック対象とならない
                if (null == this.VisibleAreaInfo || !this.VisibleAreaInfo.IsApply)
                {
                    // If there is no restriction frame, or it is not applied, there is nothing to
                    // check.
                    return true;
                }

                //PTZの入力値をチェック
                double presetValuePan = double.NaN;
                double presetValueTilt = double.NaN;
                double presetValueZoom = double.NaN;

                // Any box that fails to parse returns false with an empty message.
                if (!DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_PanNumericTextBox.Text, ref presetValuePan)
                    || !DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_TiltNumericTextBox.Text, ref presetValueTilt)
                    || !DoubleForVBAdminTools.TryParse(this.Control_Commoncontrol_ZoomNumericTextBox.Text, ref presetValueZoom))
                {
                    return false;
                }

                // Converted to hundredths the same way as in IsEqualValue. An int.Parse failure
                // lands in the catch and also returns false.
                int pan = int.Parse(DoubleForVBAdminTools.ConvertString(presetValuePan, true).Replace(".", string.Empty));
                int tilt = int.Parse(DoubleForVBAdminTools.ConvertString(presetValueTilt, true).Replace(".", string.Empty));
                int zoom = int.Parse(DoubleForVBAdminTools.ConvertString(presetValueZoom, true).Replace(".", string.Empty));

                #region 上
                // An edge of int.MinValue means that edge has no restriction and is skipped.
                if (int.MinValue != this.VisibleAreaInfo.Top)
                {
                    int topValue = int.MinValue;

                    // The top of the view is the tilt plus a zoom term rounded up: (3z + 7) / 8
                    // equals ceiling(3z / 8) for non-negative z. For Series4, tilt 1000 and zoom
                    // 4000 give 1000 + 12007 / 8 = 1000 + 1500 = 2500.
                    if (null != Application.Current && ((App)Application.Current).VideoSeries == ImageSizeForVBAdminTools.VideoSeriesType.Series4)
                    {
                        topValue = (tilt + ((zoom * 3) + 7) / 8);
                    }
                    else
                    {
                        // Other series, and the case where Application.Current is null, use
                        // ceiling(9z / 32): tilt 1000 and zoom 4000 give 1000 + 36031 / 32 = 1000
                        // + 1125 = 2125.
                        topValue = (tilt + ((zoom * 9) + 31) / 32);
                    }

                    // It is an error when the computed top exceeds the frame's Top, as a Top of
                    // 2000 does against 2125. The message shows tilt, zoom and the computed top in
                    // shown units.
                    if (VisibleAreaInfo.Top < topValue)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_TiltTopErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)tilt / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)topValue / 100.0, true));
                    }
                }
                #endregion

                #region 下
                if (int.MinValue != this.VisibleAreaInfo.Bottom)
                {
                    int bottomValue = int.MinValue;

                    if (null != Application.Current && ((App)Application.Current).VideoSeries == ImageSizeForVBAdminTools.VideoSeriesType.Series4)
                    {
                        // The bottom subtracts the same zoom term: for Series4, tilt 1000 and zoom
                        // 4000 give 1000 - 1500 = -500, and it is an error if Bottom is above
                        // -500.
                        bottomValue = (tilt - ((zoom * 3) + 7) / 8);
                    }
                    else
                    {
                        bottomValue = (tilt - ((zoom * 9) + 31) / 32);
                    }

                    if (VisibleAreaInfo.Bottom > bottomValue)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_TiltBottomErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)tilt / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)bottomValue / 100.0, true));
                    }
                }
                #endregion

                #region 左
                if (int.MinValue != this.VisibleAreaInfo.Left)
                {
                    // Half the zoom, rounded up for non-negative zoom, is taken from the pan: pan
                    // 0 and zoom 4001 give 0 - 4002 / 2 = -2001. It is an error when Left is
                    // greater.
                    int leftValue = pan - (zoom + 1) / 2;
                    if (VisibleAreaInfo.Left > leftValue)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_PanLeftErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)pan / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)leftValue / 100.0, true));
                    }
                }
                #endregion

                #region 右
                if (int.MinValue != this.VisibleAreaInfo.Right)
                {
                    // Mirror of the left edge: pan 0 and zoom 4001 give 2001, and it is an error
                    // when Right is smaller.
                    int rightValue = pan + (zoom + 1) / 2;
                    if (VisibleAreaInfo.Right < rightValue)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_PanRightErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)pan / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true),
                            DoubleForVBAdminTools.ConvertString((double)rightValue / 100.0, true));
                    }
                }
                #endregion

                #region Tele制限
                if (int.MinValue != this.VisibleAreaInfo.Tele)
                {
                    // A zoom below Tele is an error; for example, a Tele of 300 with a zoom of
                    // 250.
                    if (VisibleAreaInfo.Tele > zoom)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_ZoomTeleErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true));
                    }
                }
                #endregion

                #region Wide制限
                if (int.MinValue != this.VisibleAreaInfo.Wide)
                {
                    // A zoom above Wide is an error.
                    if (VisibleAreaInfo.Wide < zoom)
                    {
                        if (0 != statusMessage.Length)
                        {
                            statusMessage += "\n";
                        }

                        statusMessage += string.Format((string)Application.Current.FindResource("Other_ZoomWideErrorStatusMessage"),
                            DoubleForVBAdminTools.ConvertString((double)zoom / 100.0, true));
                    }
                }
                #endregion
            }
            #region ビュー制限枠範囲にはいっていない場合の例外処理
            catch
            {
                // Any exception while checking, such as an int.Parse failure or a missing
                // resource, returns false, and the message keeps whatever was built before the
                // failure.
                return false;
            }
            #endregion

            // True only when no edge added a message.
            return statusMessage.Length == 0;
        }
        #endregion

        #region Control_ComboBox_BacklightRevisionに設定するEnumの定数
        /// <summary>
        /// Control_ComboBox_BacklightRevisionに設定するEnumの定数
        /// </summary>
        private enum BacklightRevisionComboboxItemOrder
        {
            /// <summary>
            /// Control_ComboBox_BacklightRevision Enum[0] 標準
            /// </summary>
            Off,

            /// <summary>
            /// Control_ComboBox_BacklightRevision Enum[1] 逆光補正
            /// </summary>
            On
        }
        #endregion

        #region Control_ComboBox_Focusに設定するEnumの定数
        /// <summary>
        /// Control_ComboBox_Focusに設定するEnumの定数
        /// </summary>
        private enum FocusComboboxItemOrder
        {
            /// <summary>
            /// Control_ComboBox_Focus Enum[0] オート
            /// </summary>
            Auto,

            /// <summary>
            /// Control_ComboBox_Focus Enum[1] マニュアル
            /// </summary>
            Manual,

            /// <summary>
            /// Control_ComboBox_Focus Enum[2] 無限遠
            /// </summary>
            Infinity
        }
        #endregion

        #region Control_ComboBox_ShadeCorrectionに設定するEnumの定数
        /// <summary>
        /// Control_ComboBox_ShadeCorrectionに設定するEnumの定数
        /// </summary>
        private enum ShadeComboboxItemOrder
        {
            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[0] OFF
            /// </summary>
            Off,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[1] LV1
            /// </summary>
            LV1,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[2] LV2
            /// </summary>
            LV2,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[3] LV3
            /// </summary>
            LV3,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[4] LV4
            /// </summary>
            LV4,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[5] LV5
            /// </summary>
            LV5,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[6] LV6
            /// </summary>
            LV6,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[7] LV7
            /// </summary>
            LV7,

            /// <summary>
            /// Control_ComboBox_ShadeCorrection Enum[8] AUTO
            /// </summary>
            Auto
        }
        #endregion

        #region Control_ComboBox_Hazeに設定するEnumの定数
        /// <summary>
        /// Control_ComboBox_Hazeに設定するEnumの定数
        /// </summary>
        private enum HazeComboboxItemOrder
        {
            /// <summary>
            /// HAZE設定 Enum[0] OFF
            /// </summary>
            Off,

            /// <summary>
            /// HAZE設定 Enum[1] LV1
            /// </summary>
            LV1,

            /// <summary>
            /// HAZE設定 Enum[2] LV2
            /// </summary>
            LV2,

            /// <summary>
            /// HAZE設定 Enum[3] LV3
            /// </summary>
            LV3,

            /// <summary>
            /// HAZE設定 Enum[4] LV4
            /// </summary>
            LV4,

            /// <summary>
            /// HAZE設定 Enum[5] LV5
            /// </summary>
            LV5,

            /// <summary>
            /// HAZE設定 Enum[6] LV6
            /// </summary>
            LV6,

            /// <summary>
            /// HAZE設定 Enum[7] LV7
            /// </summary>
            LV7,

            /// <summary>
            /// HAZE設定 Enum[8] AUTO
            /// </summary>
            Auto
        }
        #endregion

        #region Control_ComboBox_WhiteBalanceに設定するEnumの定数
        /// <summary>
        /// Control_ComboBox_WhiteBalanceに設定するEnumの定数
        /// </summary>
        private enum WhiteBalanceComboboxItemOrder
        {
            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[0] オート
            /// </summary>
            Auto,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[1] マニュアル
            /// </summary>
            Manual,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[2] 蛍光灯H
            /// </summary>
            FluorescentH,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[3] 蛍光灯L
            /// </summary>
            FluorescentL,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[4] 蛍光灯W
            /// </summary>
            FluorescentW,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[5] 水銀灯
            /// </summary>
            Mercury,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[6] ナトリウム灯
            /// </summary>
            Sodium,

            /// <summary>
            /// Control_ComboBox_WhiteBalance Enum[7] ハロゲン灯
            /// </summary>
            Halogen
        }
        #endregion

        #region CameraInfoを取得した後に出てくる配列の意味と添え字のEnum定数
        /// <summary>
        /// CameraInfoを取得した後に出てくる配列の意味と添え字のEnum定数
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// 露出モード設定パラメータ
            /// </summary>
            Exp,

            /// <summary>
            /// AEブライトネス(明るさ)設定パラメータ
            /// </summary>
            Brightness,

            /// <summary>
            /// ホワイトバランスモード設定パラメータ
            /// </summary>
            WhiteBalance,

            /// <summary>
            /// ホワイトバランス値設定パラメータ
            /// </summary>
            WhiteBalanceValue,

            /// <summary>
            /// シェード補正設定パラメータ
            /// </summary>
            Shade,

            /// <summary>
            /// シェード補正値設定パラメータ
            /// </summary>
            ShadeParam,

            /// <summary>
            /// ヘイズ補正設定パラメータ
            /// </summary>
            Defog,

            /// <summary>
            /// ヘイズ補正値設定パラメータ
            /// </summary>
            DefogParam,

            /// <summary>
            ///フォーカスモード
            /// </summary>
            Focus,

            /// <summary>
            /// フォーカスマニュアル値
            /// </summary>
            FocusValue,

            /// <summary>
            /// ズーム位置設定パラメータ
            /// </summary>
            Zoom,

            /// <summary>
            /// ズーム可動範囲最小値設定パラメータ
            /// </summary>
            ZoomLimitMin,

            /// <summary>
            /// ズーム可動範囲最大値
            /// </summary>
            ZoomLimitMax,

            /// <summary>
            /// パン位置設定パラメータ
            /// </summary>
            Pan,

            /// <summary>
            /// パン可動範囲最小値設定パラメータ
            /// </summary>
            PanLimitMin,
            
            /// <summary>
            /// パン可動範囲最大値
            /// </summary>
            PanLimitMax,
            
            /// <summary>
            /// チルト可動範囲最小値設定パラメータ
            /// </summary>
            TiltLimitMin,

            /// <summary>
            /// チルト可動範囲最大値設定パラメータ
            /// </summary>
            TiltLimitMax,
            
            /// <summary>
            /// チルト位置設定パラメータ
            /// </summary>
            Tilt,
        }
        #endregion
    }
}
