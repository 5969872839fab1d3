/*
 * Shows and edits the day/night focus settings of a connected camera. Camera readings arrive
 * through CameraInformationCompleted, which fills currentCameraParameter and, on the first reading
 * after construction or CloseCameraProcess, uses the pan and tilt limits to decide whether a
 * light-source list is offered. Stored settings arrive through SetDayNightFocusSetting, and
 * SetControlStatus redraws the radio buttons, labels and enabled states from both objects. User
 * actions build a new DayNightFocusInformation and pass it to the SaveDayNightFocusSetting
 * delegate, mostly through SaveSetting, which may first offer to clear the registered positions. A
 * 12-second timer started by ExecutedOneShotAF keeps the register-position panel disabled while it
 * runs.
 */
namespace Selnevel.AdminTool.AdminViewer.Control {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using Selnevel.AdminTool.AdminViewer.Tool;
    using Selnevel.Common.NetWork.WVHttp;

    /// <summary>
    /// ユーザーコントロールを表すクラスです。ベースとなる<see cref="UserControl"/>を継承しています。
    /// </summary>
    public partial class DayNightFocus : UserControl {
        /// <summary>
        /// カメラ情報として取得するパラメータ名の配列：
        /// </summary>
        private string[] cameraInfoParameters = new string[5] 
        { "c.1.dn"
        , "c.1.focus"
        , "c.1.focus.value"
        , "c.1.pan.limit.max"
        , "c.1.tilt.limit.max"
        };

        /// <summary>
        /// <see cref="DayNightFocus.CameraInfoParameter"/>を<see cref="System.Type"/>オブジェクトで表現した配列：
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[5] 
        { typeof(string)
        , typeof(string)
        , typeof(int)
        , typeof(int)
        , typeof(int)
        };

        /// <summary>
        ///  この<see cref="Selnevel.AdminTool.AdminViewer.Control.DayNightFocus">Selnevel.AdminTool.AdminViewer.Control.DayNightFocus</see>のフォーカス操作設定などを変更したときに発生するイベント：
        /// </summary>
        public SaveDayNightFocusSettingDelegate SaveDayNightFocusSetting;

        /// <summary>
        /// 現在のカメラ状態：
        /// </summary>
        private ControlCameraParameter currentCameraParameter = new ControlCameraParameter();

        /// <summary>
        /// <see cref="DayNightFocusInformation"/>オブジェクト：
        /// </summary>
        private DayNightFocusInformation currentDayNightFocusInfo = new DayNightFocusInformation();

        /// <summary>
        /// 初回の処理かどうかを保持する内部変数："true"なら初回：
        /// </summary>
        private bool isFirstProcess = true;

        /// <summary>
        /// デイナイトフォーカスの設定メッセージ表示があるかどうかを保持する内部変数：
        /// </summary>
        public bool IsShowCheckMessage { get; set; }

        /// <summary>
        /// パン・チルト可能なカメラかどうかを保持する内部変数：
        /// </summary>
        private bool isPTZCamera;

        /// <summary>
        /// ワンショットAF実行後の待機用タイマー：12秒
        /// </summary>
        private DispatcherTimer checkOneShotAFTimer = new DispatcherTimer();
        
        /// <summary>
        /// レジストレーション状態を表すテキスト説明用配列：
        /// </summary>
        private string[] regStatuses = new string[Enum.GetValues(typeof(RegStatus)).Length];

        /// <summary>
        /// コンストラクタ：
        /// </summary>
        public DayNightFocus() {
            // InitializeComponent must come first because CloseCameraProcess ends in
            // SetControlStatus, which uses the named XAML controls. At this point regStatuses
            // holds only nulls, so the day and night labels get no text until the first camera
            // reading fills it.
            this.InitializeComponent();

            //初期化処理：
            this.CloseCameraProcess();

            // The timer is only started by ExecutedOneShotAF; it stops on its own Tick, when a
            // focus value arrives, or in CloseCameraProcess.
            this.checkOneShotAFTimer.Interval = TimeSpan.FromSeconds(12d);
            this.checkOneShotAFTimer.Tick += new EventHandler(this.checkOneShotAFTimer_Tick);
        }

        /// <summary>
        /// カメラとの接続終了時に状態を初期化する：
        /// </summary>
        public void CloseCameraProcess() {
            // Resetting this flag makes the next CameraInformationCompleted call repeat the
            // pan/tilt check and relabel the controls.
            this.isFirstProcess = true;
            this.isPTZCamera = false;
            this.IsShowCheckMessage = false;
            // New objects drop the previous camera's readings and stored settings before the
            // redraw below.
            this.currentCameraParameter = new ControlCameraParameter();
            this.currentDayNightFocusInfo = new DayNightFocusInformation();

            // With the timer stopped, the next redraw can enable the register-position panel again
            // if that mode is checked.
            this.checkOneShotAFTimer.Stop();

            //GUIの項目を更新する：
            this.SetControlStatus();
        }

        /// <summary>
        /// コントロールカメラ情報を取得して、<see cref="DayNightFocus.currentCameraParameter"/>を更新する：
        /// </summary>
        /// <param name="cameraInfo">カメラ情報が入った<see cref="CameraInformation"/>オブジェクト：</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo) {
            // Values come back in the order of cameraInfoParameters, converted to the types in
            // cameraInfoParametersType; null entries are skipped below.
            object[] parametersValue = cameraInfo.GetLastCameraInformationArray(
                        this.cameraInfoParameters,
                        this.cameraInfoParametersType,
                        out _);

            //GUIの項目を更新するかどうか：
            bool isUpdate = false;
            // Only whether the pan and tilt maximums are present matters; their values are never
            // read.
            bool isPanMaxUpdate = false;
            bool isTiltMaxUpdate = false;

            for (int index = 0; index < parametersValue.Length; index++) {
                if (parametersValue[index] != null) {
                    // The cast works only while CameraInfoParameter numbering matches the order of
                    // cameraInfoParameters.
                    switch ((CameraInfoParameter)index) {
                        case CameraInfoParameter.DayNight:
                            try {
                                // Parsing ignores case; a value that is not a string or not an
                                // OnOff name falls to Off in the catch. No redraw is requested
                                // because SetControlStatus shows nothing that depends on DayNight.
                                this.currentCameraParameter.DayNight = (ControlCameraParameter.OnOff)Enum.Parse(typeof(ControlCameraParameter.OnOff), (string)parametersValue[index], true);
                            }
                            catch {
                                this.currentCameraParameter.DayNight = ControlCameraParameter.OnOff.Off;
                            }

                            break;
                        case CameraInfoParameter.Focus:
                            if (parametersValue[index] is string) {
                                // The match is case-sensitive; any other string leaves Focus
                                // unchanged and requests no redraw.
                                switch ((string)parametersValue[index]) {
                                    case "auto":
                                        this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.OneShotAF;
                                        isUpdate = true;
                                        break;
                                    case "infinity":
                                        this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.InfinityFocus;
                                        isUpdate = true;
                                        break;
                                    case "manual":
                                        this.currentCameraParameter.Focus = ControlCameraParameter.FocusMode.ManualFocus;
                                        isUpdate = true;
                                        break;
                                }
                            }

                            break;
                        case CameraInfoParameter.FocusValue:
                            // Any arriving focus value ends the 12-second wait early, so the
                            // redraw below can enable the register-position panel again.
                            this.checkOneShotAFTimer.Stop();
                            // The reading is clamped to 0..65536, so -5 is stored as 0 and 70000
                            // as 65536; this is the value later registered as a day or night
                            // position.
                            this.currentCameraParameter.FocusValue = Math.Min(Math.Max((int)parametersValue[index], 0), 65536);
                            isUpdate = true;
                            break;
                        case CameraInfoParameter.PanMovableLimitMax:
                            isPanMaxUpdate = true;
                            break;
                        case CameraInfoParameter.TiltMovableLimitMax:
                            isTiltMaxUpdate = true;
                            break;
                    }
                }
            }

            //初回のみカメラ機種に応じてGUIを切り替える：
            if (this.isFirstProcess) {
                this.isFirstProcess = false;

                // Invoke runs the block on the UI thread and waits for it, so control changes are
                // safe even when this method is called from another thread.
                this.Dispatcher.Invoke((Action)(() => {
                    //カメラ機種を示す：
                    this.isPTZCamera = isPanMaxUpdate && isTiltMaxUpdate;
                    // A camera counts as pan/tilt capable only when both limits were present in
                    // this first reading; lacking either one, it gets the light-source list.
                    if (this.isPTZCamera) {
                        this.Control_RadioButton_Other.Content = (string)AdminViewerResource.GetResource("Other_DNFNotControl");
                        this.Control_ComboBox_LightList.Visibility = Visibility.Collapsed;
                    }
                    else {
                        this.Control_RadioButton_Other.Content = (string)AdminViewerResource.GetResource("Other_DNFForLightSrc");
                        this.Control_ComboBox_LightList.Visibility = Visibility.Visible;
                    }
                    // Slots follow RegStatus numbering: Registered is slot 0 and NotRegistered
                    // slot 1.
                    this.regStatuses[(int)RegStatus.Registered] = (string)AdminViewerResource.GetResource("Other_DNFRegistered");
                    this.regStatuses[(int)RegStatus.NotRegistered] = (string)AdminViewerResource.GetResource("Other_DNFNotRegistered");

                    //GUIの項目を更新する：
                    this.SetControlStatus();
                }));
            }

            //GUIの項目を更新する：
            if (isUpdate) {
                // This redraw also runs on the first reading, after the one inside the block
                // above, whenever focus data arrived.
                this.Dispatcher.Invoke((Action)(this.SetControlStatus));
            }
        }

        /// <summary>
        /// GUIの項目を更新する：
        /// </summary>
        private void SetControlStatus() {
            // Besides redrawing, the switch writes back to the stored settings: register-position
            // and one-shot AF modes force the light choice to None, and any mode other than the
            // listed ones is shown as one-shot AF.
            switch (this.currentDayNightFocusInfo.DayNightFocusMode) {
                case DayNightFocusInformation.DayNightFocusModeList.None:
                    this.Control_RadioButton_Other.IsChecked = true;

                    break;
                case DayNightFocusInformation.DayNightFocusModeList.RegisterFocusPosition:
                    this.Control_RadioButton_RegFocusPosition.IsChecked = true;

                    this.currentDayNightFocusInfo.DayNightLight = DayNightFocusInformation.DayNightLightList.None;

                    break;
                case DayNightFocusInformation.DayNightFocusModeList.OneShotAF:
                default:
                    this.Control_RadioButton_OneShotAF.IsChecked = true;

                    this.currentDayNightFocusInfo.DayNightLight = DayNightFocusInformation.DayNightLightList.None;
                    break;
            }

            // The panel is usable only while register-position is checked and no one-shot AF wait
            // runs; for example, 5 seconds after ExecutedOneShotAF it stays disabled until the
            // tick or a focus value arrives.
            this.Control_Grid_RegFocusPosition.IsEnabled = (this.Control_RadioButton_RegFocusPosition.IsChecked == true) && (this.checkOneShotAFTimer.IsEnabled == false);

            this.Control_ComboBox_LightList.IsEnabled = this.Control_RadioButton_Other.IsChecked == true;

            //ラベルの"デイモードFP/ナイトモードFP"を更新する：
            this.Control_Label_DayModeStatus.Content = this.regStatuses[this.currentDayNightFocusInfo.DayModeFocusPosition < 0 ? (int)RegStatus.NotRegistered : (int)RegStatus.Registered];
            // A negative position counts as not registered, so the int.MinValue written by
            // SaveSetting on reset shows as not registered, while 0 or more shows as registered.
            this.Control_Label_NightModeStatus.Content = this.regStatuses[this.currentDayNightFocusInfo.NightModeFocusPosition < 0 ? (int)RegStatus.NotRegistered : (int)RegStatus.Registered];

            // The list index is the numeric DayNightLightList value. The selection handler saves
            // nothing when this index is 0 or equals the stored light, so this write does not
            // trigger a save.
            this.Control_ComboBox_LightList.SelectedIndex = (int)this.currentDayNightFocusInfo.DayNightLight;

            //フォーカス操作設定を設定する：
            this.Control_Grid_ControlMode.IsEnabled = (this.currentCameraParameter.Focus == ControlCameraParameter.FocusMode.ManualFocus);
        }

        /// <summary>
        ///  <see cref="DayNightFocusInformation"/>をもとにデイナイトフォーカスの設定を更新する：
        /// </summary>
        /// <param name="dayNightFocusInformation">デイナイトフォーカス設定が入った<see cref="DayNightFocusInformation"/>オブジェクト：</param>
        public void SetDayNightFocusSetting(DayNightFocusInformation dayNightFocusInformation) {
            // A null argument is ignored, so the current settings and display stay as they are.
            if (dayNightFocusInformation != null) {
                this.currentDayNightFocusInfo = dayNightFocusInformation;

                this.SetControlStatus();
            }
        }

        /// <summary>
        /// フォーカス操作設定パネルを変更する：
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト：</param>
        /// <param name="e">イベントパラメータ：</param>
        private void Control_RadioButton_ControlMode_Click(object sender, RoutedEventArgs e) {
            // Each click starts a new settings object that keeps both registered positions and
            // clears the light choice; only the mode is decided below.
            var info = new DayNightFocusInformation() {
                DayModeFocusPosition = this.currentDayNightFocusInfo.DayModeFocusPosition,
                NightModeFocusPosition = this.currentDayNightFocusInfo.NightModeFocusPosition,
                DayNightLight = DayNightFocusInformation.DayNightLightList.None
            };

            if (this.Control_RadioButton_Other.IsChecked == true) {
                //パンチルト可機器では光源の選択肢は存在しない：
                if (this.isPTZCamera) {
                    // On a pan/tilt camera, Other means no day/night focus control and is saved at
                    // once as mode None.
                    info.DayNightFocusMode = DayNightFocusInformation.DayNightFocusModeList.None;
                }
                else {
                    // On other cameras, choosing Other saves nothing yet: it only enables the
                    // light list at index 0, and the save happens in the selection handler once a
                    // light above index 0 is picked. If None is already stored, nothing changes.
                    if (this.currentDayNightFocusInfo.DayNightFocusMode != DayNightFocusInformation.DayNightFocusModeList.None) {
                        this.Control_Grid_RegFocusPosition.IsEnabled = false;
                        this.Control_ComboBox_LightList.IsEnabled = true;
                        this.Control_ComboBox_LightList.SelectedIndex = 0;
                    }
                    return;
                }
            }
            else if (this.Control_RadioButton_RegFocusPosition.IsChecked == true) {
                info.DayNightFocusMode = DayNightFocusInformation.DayNightFocusModeList.RegisterFocusPosition;
            }
            else {
                info.DayNightFocusMode = DayNightFocusInformation.DayNightFocusModeList.OneShotAF;
            }

            this.SaveSetting(info);
        }

        /// <summary>
        /// 現在位置をデイナイトフォーカス設定の合焦位置に設定する：
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト：</param>
        /// <param name="e">イベントパラメータ：</param>
        private void Control_Button_RegFocusPosition_Click(object sender, RoutedEventArgs e) {
            // The copy keeps the current mode and both positions; below, only the position for the
            // camera's current day/night state is overwritten.
            var info = new DayNightFocusInformation() {
                DayNightFocusMode = this.currentDayNightFocusInfo.DayNightFocusMode,
                DayModeFocusPosition = this.currentDayNightFocusInfo.DayModeFocusPosition,
                NightModeFocusPosition = this.currentDayNightFocusInfo.NightModeFocusPosition,
                DayNightLight = DayNightFocusInformation.DayNightLightList.None
            };

            //合焦位置を登録したかどうか：
            bool isRegister = false;

            // With DayNight Off, the current focus value becomes the day position, and with On it
            // becomes the night one; for example, On with FocusValue 1200 sets only
            // NightModeFocusPosition to 1200. Any other value registers nothing.
            switch (this.currentCameraParameter.DayNight) {
                case ControlCameraParameter.OnOff.Off:
                    info.DayModeFocusPosition = this.currentCameraParameter.FocusValue;
                    isRegister = true;

                    break;
                case ControlCameraParameter.OnOff.On:
                    info.NightModeFocusPosition = this.currentCameraParameter.FocusValue;
                    isRegister = true;

                    break;
            }

            //デイナイトフォーカス設定を保存する：
            if (isRegister && this.SaveDayNightFocusSetting != null) {
                // The delegate is called directly instead of through SaveSetting, so there is no
                // reset prompt and no redraw here, and its bool result is ignored.
                this.SaveDayNightFocusSetting(info);
            }
        }

        /// <summary>
        /// コンボボックスで選択している項目を変更する：
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト：</param>
        /// <param name="e">イベントパラメータ：</param>
        private void Control_ComboBox_LightList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Saving needs a listener, a real light (index above 0) and a choice that differs from
            // the stored one. For example, with stored light 2, picking item 2 does nothing, while
            // picking item 3 saves mode None with light 3 and the current positions.
            if (this.SaveDayNightFocusSetting != null && this.Control_ComboBox_LightList.SelectedIndex > 0 && (int)this.currentDayNightFocusInfo.DayNightLight != this.Control_ComboBox_LightList.SelectedIndex) {
                //保存する為のデイナイトフォーカス設定の情報を纏める：
                var info = new DayNightFocusInformation() {
                    DayNightFocusMode = DayNightFocusInformation.DayNightFocusModeList.None,
                    DayModeFocusPosition = this.currentDayNightFocusInfo.DayModeFocusPosition,
                    NightModeFocusPosition = this.currentDayNightFocusInfo.NightModeFocusPosition,
                    DayNightLight = (DayNightFocusInformation.DayNightLightList)this.Control_ComboBox_LightList.SelectedIndex
                };

                //設定を保存する：
                this.SaveSetting(info);
            }
        }

        /// <summary>
        /// "アクティブフォーカスを実行"ボタンをクリックしたときに行われる動作を指定する：
        /// </summary>
        public void ExecutedOneShotAF() {
            // Starting the timer before redrawing makes SetControlStatus see it running and
            // disable the register-position panel.
            this.checkOneShotAFTimer.Start();
            this.SetControlStatus();
        }

        /// <summary>
        /// 待機12秒後に行われる動作を指定する：
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト：</param>
        /// <param name="e">イベントパラメータ：</param>
        private void checkOneShotAFTimer_Tick(object sender, EventArgs e) {
            // Stopping first sets IsEnabled to false, which SetControlStatus reads to enable the
            // panel again.
            this.checkOneShotAFTimer.Stop();
            this.SetControlStatus();
        }

        /// <summary>
        /// 設定を保存する：
        /// </summary>
        /// <param name="saveInfo">デイナイトフォーカスに関する設定：</param>
        private void SaveSetting(DayNightFocusInformation saveInfo) {
            // Without a listener, nothing is saved and nothing is redrawn. The redraw inside uses
            // the stored settings, not saveInfo.
            if (this.SaveDayNightFocusSetting != null) {
                //項目を更新する：
                this.SetControlStatus();

                //現在設定していたモードが"合焦位置を登録する"なら合焦位置をリセットできるかどうかを確認する：
                if (this.currentDayNightFocusInfo.DayNightFocusMode == DayNightFocusInformation.DayNightFocusModeList.RegisterFocusPosition &&
                    saveInfo.DayNightFocusMode != DayNightFocusInformation.DayNightFocusModeList.RegisterFocusPosition) {
                    // The reset question comes up only when leaving register-position mode while
                    // at least one position is 0 or above; any answer but Yes keeps both
                    // positions.
                    if (this.currentDayNightFocusInfo.DayModeFocusPosition >= 0 || this.currentDayNightFocusInfo.NightModeFocusPosition >= 0) {
                        // Asking needs a running App with a message box; without one, the
                        // positions are kept and the save still goes ahead.
                        if (Application.Current != null && ((App)Application.Current).MsgBoxEx != null && 
                            (AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_DNFPositionClear) == MessageBoxResult.Yes)) {
                            //デイモードFP/ナイトモードFPをリセットする：
                            saveInfo.DayModeFocusPosition = int.MinValue;
                            // int.MinValue is negative, so both positions then show as not
                            // registered.
                            saveInfo.NightModeFocusPosition = int.MinValue;
                        }
                    }
                }

                // The delegate's bool result is ignored.
                this.SaveDayNightFocusSetting(saveInfo);
            }
        }

        /// <summary>
        /// （上のメッセージを出力した後で）決定した操作に従って後処理を行う：
        /// </summary>
        /// <returns>現在のウィンドウを閉じるなら"true"：</returns>
        public bool DayNightFocusWindow_ClosingEvent() {
            // Without an App message box there is no check, and closing is always allowed.
            if (Application.Current != null && ((App)Application.Current).MsgBoxEx != null) {
                //メッセージを出力するのが指定されていると"合焦位置を登録する"が選択されている場合で初期値かどうかを確認する：
                if (this.IsShowCheckMessage &&
                    this.currentDayNightFocusInfo.DayNightFocusMode == DayNightFocusInformation.DayNightFocusModeList.RegisterFocusPosition &&
                    (this.currentDayNightFocusInfo.DayModeFocusPosition < 0 || this.currentDayNightFocusInfo.NightModeFocusPosition < 0)) {
                    this.SetControlStatus();

                    // The warning needs IsShowCheckMessage, a stored register-position mode and at
                    // least one negative position; for example, day 300 with night int.MinValue
                    // prompts, and answering No keeps the window open.
                    if (AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_DNFPositionNotRegisterd) == MessageBoxResult.No) {
                        //"いいえ"を押したときは現在のウィンドウを閉じない：
                        return false;
                    }
                }
            }

            // Any answer other than No, and every case with no warning, allows closing.
            return true;
        }

        /// <summary>
        /// カメラ情報アクセサリの項目分けデータ型：
        /// </summary>
        private enum CameraInfoParameter {
            /// <summary>
            /// These values must equal the positions in cameraInfoParameters and
            /// cameraInfoParametersType, because CameraInformationCompleted casts each array index
            /// to this enum.
            /// </summary>
            DayNight = 0,
            Focus = 1,
            FocusValue = 2,
            PanMovableLimitMax = 3,
            TiltMovableLimitMax = 4
        }

        /// <summary>
        /// レジストレーション状態を表す定数型：
        /// </summary>
        private enum RegStatus {
            /// <summary>
            /// These are indexes into regStatuses, whose length is the number of members, here two.
            /// </summary>
            Registered = 0,
            NotRegistered = 1,
        }

        /// <summary>
        /// デイナイトフォーカス設定を保存するためのデリゲート：
        /// </summary>
        /// <param name="dayNightFocusInformation">保存するデイナイトフォーカス設定：</param>
        /// <returns>処理結果：</returns>
        public delegate bool SaveDayNightFocusSettingDelegate(DayNightFocusInformation dayNightFocusInformation);
    }
}
