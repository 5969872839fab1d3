using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using System.Data;
using System.Windows.Threading;
using Selnevel.SXGATools.Common;
using Selnevel.SXGATools.Common.Tools;
using Selnevel.SXGATools.Common.NetWork;
using Selnevel.SXGATools.Common.NetWork.WVHttp;
using Selnevel.SXGATools.Common.Control;

namespace Selnevel.SXGATools.Intelligent
{
    public partial class IntelligentRuleControl : UserControl
    {
        /// <summary>
        /// Dialog host handed to IntelligentSettingToolMessageBox.ShowMessage for the preset,
        /// delete and preset-warning prompts; the invalid-rule prompt in
        /// Control_CheckBox_Valid_Unchecked uses the application's MsgBoxEx instead of this one.
        /// </summary>
        public MessageBoxEx MsgBoxEx { get; set; }   // ダイアログ
        #region デリゲート (Delegate)

        /// <summary>
        /// 矩形の作成
        /// </summary>
        /// <param name="isSendPreviewFlg">画像データを送信するか否かを示すフラグ、送信する場合は<c>true</c>、送信しない場合は<c>false</c></param>
        public delegate void CreateRectRegionDelegate(bool isSendPreviewFlg);
        /// <summary>
        /// Called with false by AddRuleList right after a new rule becomes the working copy, and
        /// with true by IncludeRectChecked when the user switches a rule from polygon to rectangle.
        /// </summary>
        public CreateRectRegionDelegate CreateRectRegion;

        /// <summary>
        /// 領域の削除
        /// </summary>
        public delegate void DeleteRegionDelegate();
        /// <summary>
        /// Invoked by ReadyReload and by DeleteListView before rows are removed, so the drawn
        /// region disappears before the rule it belongs to.
        /// </summary>
        public DeleteRegionDelegate DeleteRegion;

        /// <summary>
        /// 多角形の作成
        /// </summary>
        public delegate void CreatePoryRegionDelegate();
        /// <summary>
        /// Invoked when a rule switches to polygon mode and again after RegionClear has cleared the
        /// current region, so a fresh polygon can be drawn.
        /// </summary>
        public CreatePoryRegionDelegate CreatePoryRegion;

        /// <summary>
        /// ビデオ画像へルールパラメータ受け渡し
        /// </summary>
        /// <param name="param">設定中のルールパラメータ</param>
        public delegate void VideoReceiveParamDelegate(RuleInfo param);
        /// <summary>
        /// Main channel from this control to the video side: nearly every edit passes the current
        /// working copy through it. ReadyReload and ChangeRule can pass null, so the receiver has
        /// to accept a missing rule.
        /// </summary>
        public VideoReceiveParamDelegate VideoReceiveParam;

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        /// <param name="isAdd">追加かどうか</param>
        public delegate void EventHandlerManagerDelegate(bool isAdd);
        /// <summary>
        /// This control passes false before it replaces or reloads the selected rule, or while the
        /// add-rule dialog is open, and passes true once an active rule is selected again or a rule
        /// is re-enabled.
        /// </summary>
        public EventHandlerManagerDelegate EventHandlerManager;

        /// <summary>
        /// SettingMainPanelControlのRegionSettingEvent
        /// </summary>
        /// <param name="evtAdd">領域追加を行うか</param>
        public delegate void RegionSettingEventHandlerDelegate(bool evtAdd);
        /// <summary>
        /// Receives true when a polygon rule without a stored region is made valid, and false when
        /// a rule is made invalid.
        /// </summary>
        public RegionSettingEventHandlerDelegate RegionSettingEventHandler;

        /// <summary>
        /// 領域の無効化
        /// </summary>
        public delegate void DisableRegionDelegate();
        /// <summary>
        /// Invoked before the selected rule is swapped out in ChangeRule and before a colour
        /// change, so the previous region stops reacting while the canvas is redrawn.
        /// </summary>
        public DisableRegionDelegate DisableRegion;

        /// <summary>
        /// 領域のクリア
        /// </summary>
        /// <param name="isSendPreviewFlg">画像データを送信するか否かを示すフラグ、送信する場合は<c>true</c>、送信しない場合は<c>false</c></param>
        public delegate void ClearRegionDelegate(bool isSendPreviewFlg);
        /// <summary>
        /// The flag is false from IncludeRectChecked and RegionClear and true from
        /// IncludePolygonChecked, so only the switch to polygon asks the receiver to send preview
        /// data.
        /// </summary>
        public ClearRegionDelegate ClearRegion;

        /// <summary>
        /// Canvasの更新
        /// </summary>
        public delegate void UpdateCanvasDelegate();
        /// <summary>
        /// Invoked after a new rule is loaded into the working copy and after a colour change, so
        /// the canvas redraws with the current rule.
        /// </summary>
        public UpdateCanvasDelegate UpdateCanvas;

        /// <summary>
        /// 各コントロールの有効、無効
        /// </summary>
        /// <param name="isReadEnable">Readボタンの有効フラグ、有効は<c>true</c>、無効は<c>false</c></param>
        /// <param name="isSaveEnable">Saveボタンの有効フラグ、有効は<c>true</c>、無効は<c>false</c></param>
        public delegate void SetMainPageControlEnableDelegate(bool isReadEnable, bool isSaveEnable);
        /// <summary>
        /// SetEnableSaveButton is the only caller and always passes true for Read; the Save flag is
        /// true when the preset choice or any rule slot differs from the saved state.
        /// </summary>
        public SetMainPageControlEnableDelegate SetMainPageControlEnable;

        /// <summary>
        /// SettingMainPageのルール追加メソッド
        /// </summary>
        public delegate void SetMainPageAddRuleDelegete();
        /// <summary>
        /// AddRule invokes this only when it is assigned, and only then marks the add-rule dialog
        /// as open.
        /// </summary>
        public SetMainPageAddRuleDelegete SetMainPageAddRule;

        /// <summary>
        /// 最終取得のカメラ情報を取得
        /// </summary>
        /// <param name="cameraInfo">カメラ情報データ</param>
        /// <param name="parameter">パラメータ文字列</param>
        /// <param name="type">パラメータの型</param>
        /// <param name="camOperators">取得したパラメータの入力手段リスト</param>
        /// <returns>取得したパラメータの値</returns>
        public delegate object[] GetLastCameraInformationArrayDelegate(CameraInformation cameraInfo, string[] parameter, Type[] type, out CameraInformation.CameraOperator[] camOperators);
        /// <summary>
        /// The returned values line up with the parameter names passed in, so
        /// CameraInformationCompleted can read result i as parameter i and switch on it through
        /// CameraInfoParameter.
        /// </summary>
        public GetLastCameraInformationArrayDelegate GetLastCameraInformationArray;

        /// <summary>
        /// カメラの制御
        /// </summary>
        /// <param name="controlCameraParam">カメラ制御値</param>
        /// <returns>成功時<c>true</c></returns>
        public delegate bool ControlCameraDelegate(ControlCameraParameter controlCameraParam);
        /// <summary>
        /// ControlPreset passes the stored preset parameters to move the camera; the boolean result
        /// is not read in this class.
        /// </summary>
        public ControlCameraDelegate ControlCamera;

        /// <summary>
        /// カメラ制御の設定
        /// </summary>
        /// <param name="isEnable">制御権の取得可否、制御権を取得できたらtrue</param>
        public delegate void SetCameraControlLockDelegate(bool isEnable);
        /// <summary>
        /// SetEnablePreset decides the value: false whenever a valid specified preset is checked,
        /// otherwise the result of IsControled.
        /// </summary>
        public SetCameraControlLockDelegate SetCameraControlLock;

        /// <summary>
        /// カメラ情報の取得 
        /// </summary>
        public delegate void GetCameraRuleInfoDelegate();
        /// <summary>
        /// Only GetCameraRuleInfoToCreateRegion calls this, before it syncs the drawing-mode radio
        /// buttons to the working copy.
        /// </summary>
        public GetCameraRuleInfoDelegate GetCameraRuleInfo;

        /// <summary>
        /// コンテキストメニューの制御
        /// </summary>
        public delegate void SetEnableContextMenuDelegate();
        /// <summary>
        /// Invoked at the end of SetEnableRuleControl so the context menu follows the same enable
        /// state as the panel.
        /// </summary>
        public SetEnableContextMenuDelegate SetEnableContextMenu;

        /// <summary>
        /// 設定中のパラメータの送信
        /// </summary>
        public delegate void SendPreviewControlDelegate();
        /// <summary>
        /// Sends the working copy for preview; slider, text-box and delete paths call it directly,
        /// so it must be assigned before the user can edit values.
        /// </summary>
        public SendPreviewControlDelegate SendPreviewControl;

        /// <summary>
        /// 画面固定フラグの取得
        /// </summary>
        /// <returns>画面固定ボタンをチェック中の場合
        /// <c>true</c>、それ以外は<c>false</c></returns>
        public delegate bool ScreenLockButtonCheckedDelegate();
        /// <summary>
        /// Called without a null check from the preset checkbox handlers; together with
        /// KeyLockOnChecked it decides which cursor is shown after a preset change.
        /// </summary>
        public ScreenLockButtonCheckedDelegate ScreenLockButtonChecked;

        /// <summary>
        /// キー固定フラグの取得
        /// </summary>
        /// <returns>キー固定ボタンをチェック中の場合
        /// <c>true</c>、それ以外は<c>false</c></returns>
        public delegate bool KeyLockOnCheckedOnCheckedDelegate();
        /// <summary>
        /// Also called directly from the preset checkbox handlers; if either lock reports true, the
        /// cursor is switched after the preset decision.
        /// </summary>
        public KeyLockOnCheckedOnCheckedDelegate KeyLockOnChecked;

        /// <summary>
        /// Ctrlキー押下フラグの取得
        /// </summary>
        /// <returns>Ctrlキーを押下中の場合
        /// <c>true</c>、それ以外は<c>false</c></returns>
        public delegate bool CtrlKeyOnCheckedOnCheckedDelegate();
        /// <summary>
        /// Null-checked by its callers; while it reports true, rectangle mode skips the help
        /// display and the object-size slider skips the detection overlay.
        /// </summary>
        public CtrlKeyOnCheckedOnCheckedDelegate CtrlKeyOnChecked;

        /// <summary>
        /// カメラの画面固定
        /// </summary>
        public delegate void CameraFixedDelegate(bool isLock);
        /// <summary>
        /// True fixes the camera view when a specified preset is in use; false releases it. It is
        /// called directly, without a null check.
        /// </summary>
        public CameraFixedDelegate CameraFixed;

        /// <summary>
        /// Maps a colour index and rule number to the brush colour shown in each list row; the
        /// list-building paths call it inside try blocks, but the colour combobox handler calls it
        /// directly.
        /// </summary>
        public delegate Color SetRegionColorDelegate(int color, int ruleNo);
        public SetRegionColorDelegate SetRegionColor;

        /// <summary>
        /// 検知情報の表示
        /// </summary>
        /// <param name="ruleInfo">検知情報</param>
        public delegate void ChangeRatioRectDelegate(RuleInfo ruleInfo);
        /// <summary>
        /// Null clears the detection overlay (ChangeRule does this first); a rule shows it while
        /// the overlap sliders move.
        /// </summary>
        public ChangeRatioRectDelegate ChangeRatioRect;

        /// <summary>
        /// 画面説明の表示
        /// </summary>
        /// <param name="showBlock">表示する場合は<c>true</c></param>
        public delegate void IsShowBlockDelegate(bool showBlock);
        /// <summary>
        /// False hides the help block when the selected rule changes; true shows it when rectangle
        /// mode is chosen without Ctrl held.
        /// </summary>
        public IsShowBlockDelegate IsShowBlock;

        /// <summary>
        /// SettingMainPanelControlのRegionClearButtonCheck
        /// </summary>
        public delegate bool RegionClearButtonCheckDelegate();
        /// <summary>
        /// Its result becomes the Clear button's enabled state whenever a polygon rule is shown or
        /// its region is cleared.
        /// </summary>
        public RegionClearButtonCheckDelegate RegionClearButtonCheck;

        /// <summary>
        /// 領域描画中の画面説明タイマを開始する
        /// </summary>
        public delegate void BlockTimerStartDelegate();
        /// <summary>
        /// Called directly at the end of IncludeRectChecked, so it must be assigned whenever
        /// rectangle mode can be chosen.
        /// </summary>
        public BlockTimerStartDelegate BlockTimerStart;

        /// <summary>
        /// 領域描画中の重なり度合いに点滅表示を行う
        /// </summary>
        public delegate void IndicationTimerStartDelegate();
        /// <summary>
        /// Called directly when an overlap slider is released or changed, so it must be assigned
        /// once those sliders are visible.
        /// </summary>
        public IndicationTimerStartDelegate IndicationTimerStart;

        /// <summary>
        /// 領域描画中の重なり度合いに点滅表示を停止する
        /// </summary>
        public delegate void IndicationTimerStopDelegate();
        /// <summary>
        /// Called directly when a mouse press or arrow key starts on an overlap slider, stopping
        /// the blink for the duration of the edit.
        /// </summary>
        public IndicationTimerStopDelegate IndicationTimerStop;

        /// <summary>
        /// マウスカーソルの情報を設定
        /// </summary>
        /// <param name="cursor">指定マウスカーソル</param>
        public delegate void SetCursorDelegate(Cursor cursor);
        /// <summary>
        /// Besides direct calls from the preset handlers, CameraInformationCompleted marshals this
        /// delegate onto the UI thread to restore the arrow cursor.
        /// </summary>
        public SetCursorDelegate SetCursor;

        /// <summary>
        /// SettingMainPageのCopyDataDelete
        /// </summary>
        public delegate void CopyDataDeleteDelegate();
        /// <summary>
        /// Invoked at the end of DeleteRule after the row is removed and the slot is blanked.
        /// </summary>
        public CopyDataDeleteDelegate CopyDataDelete;

        /// <summary>
        /// SettingMainPanelControlのIsControled
        /// </summary>
        public delegate bool IsControledDelegate();
        /// <summary>
        /// Gates every camera move and the enable state of the preset controls; when it is
        /// unassigned, SetPreset and the checkbox handlers skip SetEnablePreset, and ControlPreset
        /// never moves the camera.
        /// </summary>
        public IsControledDelegate IsControled;

        /// <summary>
        /// SettingMainPageのIsReloaded
        /// </summary>
        public delegate bool IsReloadedDelegate();
        /// <summary>
        /// Combined with isFirstLoad, a true result makes SetEnableRuleControl and
        /// SetEnableSaveButton return without touching any control.
        /// </summary>
        public IsReloadedDelegate IsReloaded;

        /// <summary>
        /// SettingMainPageのIsIntelligentSettingFirstLoaded
        /// </summary>
        public delegate bool IsIntelligentSettingFirstLoadedDelegate();
        /// <summary>
        /// While this reports true, PresetComboBox_SelectionChanged ignores selection changes, so
        /// filling the preset combobox does not move the camera.
        /// </summary>
        public IsIntelligentSettingFirstLoadedDelegate IsIntelligentSettingFirstLoaded;

        /// <summary>
        /// 固定カメラのみの検知ルール制御
        /// </summary>
        public delegate bool IsCamTypeFixDelegate();
        /// <summary>
        /// Whether this delegate is assigned matters on its own: DiffRuleInfo compares Fopft and
        /// SetEnableRuleControl locks drawing mode only when it is set, while SetPreviewRule also
        /// passes its result to SetRuleType.
        /// </summary>
        public IsCamTypeFixDelegate IsCamTypeFix;
        #endregion

        #region private定数
        /// <summary>
        /// Decimal text of int.MinValue. SetPresetList converts each pan, tilt, zoom and
        /// visible-area limit to text and compares it with this, so a field holding int.MinValue
        /// counts as unset.
        /// </summary>
        private const string INT_EMPTY = "-2147483648";
        #endregion

        #region private変数

        /// <summary>
        /// プリセットリストテーブル
        /// </summary>
        private CameraPresetParameter[] presetList;

        /// <summary>
        /// ルール情報
        /// </summary>
        private List<RuleInfo> ruleInfoList = new List<RuleInfo>();

        /// <summary>
        /// プレビュールール情報
        /// プレビュー、領域描画モード左下のパラメータ編集を反映させる
        /// </summary>
        private List<RuleInfo> ruleInfoListPreview = new List<RuleInfo>();
        /// <summary>
        /// Working copy of the selected rule, null while none is selected. Sliders and action
        /// checkboxes replace it with an edited clone, while the valid, name and drawing-mode
        /// handlers change it in place; SetEnableSaveButton, ChangeRule and the valid handlers copy
        /// it into ruleInfoListPreview at RuleNo - 1.
        /// </summary>
        public RuleInfo ruleInfoForPreview = null;

        /// <summary>
        /// 表示カメラのプロトコル
        /// </summary>
        private int presetProtocol = -1;

        /// <summary>
        /// 音源ファイル名
        /// </summary>
        private string[] audioFileName = new string[3];

        /// <summary>
        /// メール送信先情報
        /// </summary>
        private string mailServerInfo = string.Empty;

        /// <summary>
        /// アップロード情報
        /// </summary>
        private int uploadInfo = 0;

        /// <summary>
        /// ルール表示No
        /// </summary>
        private int previewRuleNo = 1;

        /// <summary>
        /// 領域描画中、重なり度合いの点滅表示
        /// </summary>
        private DispatcherTimer indicationTimer = new DispatcherTimer();

        /// <summary>
        /// 領域描画中の中央固定の画面説明タイマ
        /// </summary>
        private DispatcherTimer blockTimer = new DispatcherTimer();

        /// <summary>
        /// 初回ロード中かどうか
        /// </summary>
        public bool isFirstLoad = true;

        /// <summary>
        /// 名前が空の有効ルールがあるかどうか
        /// </summary>
        public bool nameNullChk;

        /// <summary>
        /// 領域が未設定のルールがあるかどうか
        /// </summary>
        public bool regionNullChk;

        /// <summary>
        /// ルール追加ダイアログを開いているかどうか
        /// </summary>
        public bool openAddRuleDialog;

        /// <summary>
        /// 指定プリセットに関する注意を表示するかどうか
        /// </summary>
        private bool isShowDialogSpecifiedPresetFlg;

        /// <summary>
        /// プリセットコンボボックスでマウスホイールを操作したかどうか
        /// </summary>
        private bool isPresetMouseWheel;

        /// <summary>
        /// マウスホイール操作前のプリセット選択番号
        /// </summary>
        private int MouseWheelPresetNo;

        /// <summary>
        /// スライダ上でマウスを押下中かどうか
        /// </summary>
        private bool isMouseDown;

        /// <summary>
        /// スライダ上でマウスを押下しながら移動したかどうか
        /// </summary>
        private bool isMouseMove;

        /// <summary>
        /// 重なり度合いスライダを操作中かどうか
        /// </summary>
        private bool isObjectSizeSlider;
        #endregion


        #region ルールコントロール情報

        /// <summary>
        /// ルールの追加、変更などを行ったときに変化する内部パラメータリスト
        /// </summary>
        public List<RuleInfo> RuleInfoList
        {
            get
            {
                // Returns the live baseline list, not a copy; a caller that changes its entries
                // changes what DiffRuleList compares against.
                return ruleInfoList;
            }
        }

        /// <summary>
        /// ルールボタンを押してデータ移行したとき用の描画専用情報リスト
        /// </summary>
        public List<RuleInfo> RuleInfoListPreview
        {
            get
            {
                // Returns the live edited list, whereas GetParamListPreview wraps the same entries
                // in a new list.
                return ruleInfoListPreview;
            }
        }

        /// <summary>
        /// プレビュー画面に表示するルール情報のプロパティ
        /// </summary>
        public RuleInfo RuleInfoPreview
        {
            get
            {
                return ruleInfoForPreview;
            }
            set
            {
                // Assigning here does not update the list, the panel or the video side; the caller
                // has to follow up with those.
                ruleInfoForPreview = value;
            }
        }

        /// <summary>
        /// プレビュー画面に表示されているルール番号のプロパティ
        /// </summary>
        public int PreviewRuleNo
        {
            get
            {
                return previewRuleNo;
            }
            set
            {
                // SetRuleInfoList starts its search for the rule to show from this number and
                // lowers it until a rule is found.
                previewRuleNo = value;
            }
        }
        #endregion

        #region プリセット情報

        /// <summary>
        /// プリセットリスト
        /// </summary>
        public CameraPresetParameter[] PresetList
        {
            get
            {
                return presetList;
            }
        }

        /// <summary>
        /// プリセット選択番号
        /// </summary>
        public int SelectedPreset
        {
            get
            {
                // Result is -2 for the margin protocol, 0 when no preset is specified or nothing
                // is selected, otherwise the stored PresetNumber of the selected row, which is -1
                // for the home position entry.
                int presentNo = 0;

                // -2 is passed through unchanged because the preset list cannot be used in that
                // mode, and SetEnableSaveButton treats it as never differing from the saved
                // choice.
                if (presetProtocol == -2)
                {
                    // 「プリセット位置にマージン」のときは、プリセットリストの使用ができない
                    // そのためプロトコル情報を使用する
                    presentNo = presetProtocol;
                }
                else
                {
                    // プリセット指定チェック
                    if (bool.Parse(Control_CheckBox_SpecifiedPreset.IsChecked.ToString()))
                    {
                        // Combobox row i corresponds to presetList[i], because SetPresetList adds
                        // a row exactly when it stores an entry.
                        int index = Control_ComboBox_HomePreset.SelectedIndex;
                        if (index != -1)
                        {
                            // Example: presets 1 and 2 pass the checks and then the home position,
                            // so rows 0, 1 and 2 return 1, 2 and -1 respectively.
                            presentNo = presetList[index].PresetNumber;
                        }
                        else
                        {
                            // プリセットボックスがなし
                            presentNo = 0;
                        }
                    }
                    else
                    {
                        // プリセット非指定
                        presentNo = 0;
                    }
                }
                // Used by SetEnableSaveButton to detect a changed preset and by SaveCompleted to
                // record the saved one.
                return presentNo;
            }
        }

        /// <summary>
        /// プロトコル番号プロパティ
        /// </summary>
        public int PresetProtocol
        {
            get
            {
                return presetProtocol;
            }
        }
        #endregion

        #region コントローラ情報 (ControllerInformation)

        /// <summary>
        /// ルールリストされている中でのNo
        /// </summary>
        public int SelectedRuleNo
        {
            get
            {
                // Valid only while a row is selected; with no selection the cast yields null and
                // reading No throws, whereas GetSelectRuleNo returns -1 instead.
                return ((ListViewData)Control_ListView_Rule.SelectedItem).No;
            }
        }
        #endregion

        #region UserControlのコントロール

        /// <summary>
        /// プリセットがロストしているかどうか
        /// </summary>
        private bool isLostPresetFlg = true;
        /// <summary>
        /// プリセットがロストしているかどうか
        /// </summary>
        public bool IsLostPresetFlg
        {
            get
            {
                // True in the normal state. SetPreset sets it to false when a specified preset was
                // found but the combobox could not select it, which silences the move prompts and
                // makes ShowDialogSpecifiedPreset show a warning.
                return isLostPresetFlg;
            }
            set
            {
                // Setting it back to true re-enables the move-to-preset prompts in the checkbox
                // handlers.
                isLostPresetFlg = value;
            }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// XAMLのロード
        /// </summary>
        public IntelligentRuleControl()
        {
            // Must run first, since the named controls used below are null until the XAML has been
            // loaded.
            InitializeComponent();

            // サポートする言語の取得
            string uiLanguage = "en";

            // Reading the UI culture can throw, in which case the English default stands and the
            // layout below is applied.
            try
            {
                // Only the two-letter language code is compared, so every English culture takes
                // the adjusted layout.
                uiLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            catch // 言語情報が取得できないときはデフォルトと同様に扱う
            {
            }

            // 英語のみマージンを調整
            if (uiLanguage == "en")
            {
                // [名前(UTF8)]項目を「非表示」に設定する
                Control_Grid_UtfName.Visibility = Visibility.Collapsed;

                // [描画モード]項目の位置をずらす
                Control_Grid_DrawingMode.Margin = new Thickness(3.0, 60.0, 0.0, 0.0);

                // [色]項目の位置をずらす
                Control_Grid_Color.Margin = new Thickness(3.0, (60.0 + 44.0), 0.0, 0.0);

                // ルールパラメータ項目の位置をずらす
                Control_StackPanel_RuleParam.Margin = new Thickness(3.0, (60.0 + 44.0 + 28.0), 0.0, 0.0);
            }

            // ルールタブ項目の初期化
            SetParamTabControl(null);
        }

        /// <summary>
        /// 初回ロード
        /// </summary>
        /// <param name="flg">初回ロードの際<c>true</c>、それ以外は<c>false</c></param>
        public void IsFirstLoad(bool flg)
        {
            // While this is true, SetEnableRuleControl and SetEnableSaveButton return at once, so
            // the owner must pass false after loading for the buttons to respond to edits.
            isFirstLoad = flg;
        }

        /// <summary>
        /// ルール画面のロック制御
        /// </summary>
        /// <param name="isEnable">ロック/アンロック</param>
        /// <param name="camType">カメラのタイプ</param>
        public void RuleBaseLock(bool isEnable, Selnevel.SXGATools.Common.NetWork.ConnectionData.CameraType camType)
        {
            // Disabling the whole user control also disables every child, so a locked page cannot
            // be edited at all.
            this.IsEnabled = isEnable;
            // Only fixed cameras lose the preset controls; other camera types keep the layout
            // unchanged.
            if (camType == Selnevel.SXGATools.Common.NetWork.ConnectionData.CameraType.fix)
            {
                // Hides the preset area and moves the rule areas up to fill the gap.
                RuleControlGuiControl();
            }
        }

        /// <summary>
        /// カメラ情報取得完了時の処理
        /// </summary>
        /// <param name="cameraInfo">カメラ情報データ</param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Does nothing when the owner has not assigned the lookup delegate.
            if (GetLastCameraInformationArray != null)
            {
                // Two parameters are requested together; the index of each name must match a
                // CameraInfoParameter value for the switch below.
                string[] controlRightCondition = new string[2] { "s.control", "c.1.ae.brightness" };    // 取得したいパラメータ
                Type[] conditionType = new Type[2] { typeof(string), typeof(int) };                 // 取得したいパラメータの型
                CameraInformation.CameraOperator[] camOperators;
                // camOperators is filled by the delegate but not read in this method.
                object[] cameraInfoValueArray = GetLastCameraInformationArray(cameraInfo, controlRightCondition, conditionType, out camOperators);

                // Entries come back in request order, so the loop index is also the parameter id
                // used in the switch.
                for (int conditionNo = 0; conditionNo < cameraInfoValueArray.Length; conditionNo++)
                {
                    // A null entry means the parameter was not in the response and is skipped.
                    if (cameraInfoValueArray[conditionNo] != null)
                    {
                        // 各取得パラメータの場合分け
                        switch ((CameraInfoParameter)conditionNo)
                        {
                            case CameraInfoParameter.ControlRight:
                                // A string value for the control right means it has been obtained.
                                // Dispatcher.Invoke runs SetCursor on the control's thread and
                                // waits for it, so this method can be called from a communication
                                // thread.
                                if (cameraInfoValueArray[conditionNo] is string)
                                {
                                    // カメラ制御権の取得後にカーソルを戻す
                                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        new SetCursorArrowDelegate(SetCursor.Invoke),
                                        Cursors.Arrow);
                                }
                                // Other parameter ids have no case and are ignored.
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プリセットリストの設定
        /// </summary>
        /// <param name="presetListInfos">プリセットリストインフォメーション</param>
        /// <param name="homeInfo">ホームインフォメーション</param>
        /// <param name="visibleAreaInfo">設定インフォメーション</param>
        public void SetPresetList(PresetInfo[] presetListInfos, HomeInfo homeInfo, VisibleAreaInfo visibleAreaInfo)
        {
            // プリセットリストが無かった場合は実行しない
            if (presetListInfos == null || homeInfo == null || visibleAreaInfo == null)
            {
                // With any input missing, the previous preset list and combobox contents stay
                // unchanged.
                return;
            }

            // プリセット
            string presetName = "Preset";

            // ホームポジション
            string homePositionTitle = "Home position";
            // Falls back to the English title when the resource is missing.
            try
            {
                homePositionTitle = (string)this.FindResource("Other_HomePositionTitle");
            }
            catch
            {
            }
            // Counts accepted entries; it is both the next free slot in presetList and the number
            // of combobox rows.
            int registIndex = 0;
            // One slot per preset plus one for the home position, which is handled on the last
            // pass.
            int comboBoxCount = presetListInfos.Length + 1;

            // A one-column table bound below through DisplayMemberPath, so each row's text becomes
            // one combobox item.
            DataTable comboBoxValue = new DataTable("PresetList");
            comboBoxValue.Columns.Add("Member", typeof(string));

            // Allocated for the largest possible count and trimmed by Array.Resize after the loop.
            presetList = new CameraPresetParameter[comboBoxCount];
            // On the final pass (cnt equal to the preset count) the home position is processed
            // instead of a preset.
            for (int cnt = 0; cnt < comboBoxCount; cnt++)
            {
                CameraPresetParameter savePresetParameter = new CameraPresetParameter();
                savePresetParameter.PresetParameter = new ControlCameraParameter();

                // Default focus and white balance settings, overwritten from the source entry; the
                // focus value and gains only reach the parameter in manual modes.
                FocusMode focusMode = FocusMode.Auto;
                // Remains -1 unless the source provides a value, and is only copied into the
                // parameter when the focus mode is Manual.
                int focusValue = -1;
                WhiteBalanceMode whiteBalanceMode = WhiteBalanceMode.Auto;
                int whiteBalanceRGain = 0;
                int whiteBalanceBGain = 0;

                // ホームポジション保存
                if (cnt == comboBoxCount - 1)
                {
                    // 値が不正なら保存しない
                    if (INT_EMPTY == Convert.ToString(homeInfo.Pan) || INT_EMPTY == Convert.ToString(homeInfo.Tilt) || INT_EMPTY == Convert.ToString(homeInfo.Zoom) ||
                        (visibleAreaInfo.IsApply
                        && ((INT_EMPTY != Convert.ToString(visibleAreaInfo.Left)
                        && visibleAreaInfo.Left > homeInfo.Pan - homeInfo.Zoom * 0.5)
                        || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Right)
                        && visibleAreaInfo.Right < homeInfo.Pan + homeInfo.Zoom * 0.5)
                        || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Top)
                        && visibleAreaInfo.Top < homeInfo.Tilt + homeInfo.Zoom * 0.375)
                        || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Bottom)
                        && visibleAreaInfo.Bottom > homeInfo.Tilt - homeInfo.Zoom * 0.375)
                        || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Tele)
                        && visibleAreaInfo.Tele > homeInfo.Zoom)
                        || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Wide)
                        && visibleAreaInfo.Wide < homeInfo.Zoom))))
                    {
                        // A rejected home position adds neither a row nor an array slot. Example
                        // of the view check: Pan 1000 and Zoom 4000 give edges at 1000 - 2000 =
                        // -1000 and 3000, so a visible-area Left of -500 rejects it; vertical
                        // edges use Zoom * 0.375, three quarters of the half width.
                        continue;
                    }

                    // Marks the entry as the home position; PresetNumber -1 is also the number
                    // SetPreset searches for to pick it.
                    savePresetParameter.IsHomePosition = true;
                    savePresetParameter.PresetNumber = -1;
                    savePresetParameter.PresetParameter.Pan = homeInfo.Pan.ToString();
                    savePresetParameter.PresetParameter.Tilt = homeInfo.Tilt.ToString();
                    savePresetParameter.PresetParameter.Zoom = homeInfo.Zoom.ToString();
                    // The stored brightness is doubled for the control parameter; a value of 3
                    // becomes 6.
                    savePresetParameter.PresetParameter.AEBrightness = homeInfo.Brightness * 2;
                    focusMode = homeInfo.Focus;
                    focusValue = homeInfo.FocusValue;
                    // Shade correction is On whenever the mode differs from none.
                    savePresetParameter.PresetParameter.Shade = homeInfo.ShadeCorrection != PTZInfo.ShadeCorrectionMode.none ? ControlCameraParameter.OnOff.On : ControlCameraParameter.OnOff.Off;
                    // Positive modes are shifted down by one and others are kept; a mode value of
                    // 2 gives 1, and 0 stays 0.
                    savePresetParameter.PresetParameter.ShadeParam = (int)homeInfo.ShadeCorrection > 0 ? (int)homeInfo.ShadeCorrection - 1 : (int)homeInfo.ShadeCorrection;
                    whiteBalanceMode = homeInfo.WhiteBalance;
                    whiteBalanceRGain = homeInfo.WhiteBalanceRGain;
                    whiteBalanceBGain = homeInfo.WhiteBalanceBGain;

                    // The home row uses the localized title, so its text does not depend on the
                    // preset name rules below.
                    comboBoxValue.Rows.Add(new object[] { homePositionTitle });
                }
                else
                {
                    // 値が不正なら保存しない
                    if (INT_EMPTY == Convert.ToString(presetListInfos[cnt].Pan) || INT_EMPTY == Convert.ToString(presetListInfos[cnt].Tilt) || INT_EMPTY == Convert.ToString(presetListInfos[cnt].Zoom) ||
                         (visibleAreaInfo.IsApply
                         && ((INT_EMPTY != Convert.ToString(visibleAreaInfo.Left)
                         && visibleAreaInfo.Left > presetListInfos[cnt].Pan - presetListInfos[cnt].Zoom * 0.5)
                         || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Right)
                         && visibleAreaInfo.Right < presetListInfos[cnt].Pan + presetListInfos[cnt].Zoom * 0.5)
                         || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Top)
                         && visibleAreaInfo.Top < presetListInfos[cnt].Tilt + presetListInfos[cnt].Zoom * 0.375)
                         || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Bottom)
                         && visibleAreaInfo.Bottom > presetListInfos[cnt].Tilt - presetListInfos[cnt].Zoom * 0.375)
                         || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Tele)
                         && visibleAreaInfo.Tele > presetListInfos[cnt].Zoom)
                         || (INT_EMPTY != Convert.ToString(visibleAreaInfo.Wide)
                         && visibleAreaInfo.Wide < presetListInfos[cnt].Zoom))))
                    {
                        // Same rule as for the home position: a preset with an unset pan, tilt or
                        // zoom, or whose view leaves the enabled visible area, gets no row and no
                        // slot, which keeps combobox indexes equal to array indexes.
                        continue;
                    }

                    savePresetParameter.IsHomePosition = false;
                    // Numbered from its position in the source list rather than its array slot, so
                    // skipped presets leave gaps; with preset 2 rejected the stored numbers are 1,
                    // 3 and so on, which is why SetPreset searches by number.
                    savePresetParameter.PresetNumber = cnt + 1;
                    savePresetParameter.PresetParameter.Pan = presetListInfos[cnt].Pan.ToString();
                    savePresetParameter.PresetParameter.Tilt = presetListInfos[cnt].Tilt.ToString();
                    savePresetParameter.PresetParameter.Zoom = presetListInfos[cnt].Zoom.ToString();
                    // Same doubling as for the home entry.
                    savePresetParameter.PresetParameter.AEBrightness = presetListInfos[cnt].Brightness * 2;
                    focusMode = presetListInfos[cnt].Focus;
                    focusValue = presetListInfos[cnt].FocusValue;
                    savePresetParameter.PresetParameter.Shade = presetListInfos[cnt].ShadeCorrection != PTZInfo.ShadeCorrectionMode.none ? ControlCameraParameter.OnOff.On : ControlCameraParameter.OnOff.Off;
                    savePresetParameter.PresetParameter.ShadeParam = (int)presetListInfos[cnt].ShadeCorrection > 0 ? (int)presetListInfos[cnt].ShadeCorrection - 1 : (int)presetListInfos[cnt].ShadeCorrection;
                    whiteBalanceMode = presetListInfos[cnt].WhiteBalance;
                    whiteBalanceRGain = presetListInfos[cnt].WhiteBalanceRGain;
                    whiteBalanceBGain = presetListInfos[cnt].WhiteBalanceBGain;

                    // Culture is read again for each preset, with the same fallback to English
                    // when reading fails.
                    string uiLanguage = "en";

                    try
                    {
                        uiLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    }
                    catch // 言語情報が取得できないときはデフォルトと同様に扱う
                    {
                    }

                    // プリセット名を格納
                    if ((uiLanguage != "en") && (presetListInfos[cnt].PresetNameML != string.Empty))
                    {
                        // Non-English UIs show the multilingual name when one exists.
                        comboBoxValue.Rows.Add(new object[] { presetListInfos[cnt].PresetNameML });
                    }
                    else
                    {
                        // English UIs, or presets without a multilingual name, use the plain name
                        // if it is not empty.
                        if (presetListInfos[cnt].PresetName != string.Empty)
                        {
                            comboBoxValue.Rows.Add(new object[] { presetListInfos[cnt].PresetName });
                        }
                        else
                        {
                            // Unnamed presets get a placeholder with their one-based number, for
                            // example "(Preset3)" for the third source entry.
                            comboBoxValue.Rows.Add(new object[] { "(" + presetName + (cnt + 1).ToString() + ")" });
                        }
                    }
                }

                // フォーカスモード
                switch (focusMode)
                {
                    // Dome and any other value fall to the default branch and become Auto.
                    case FocusMode.Infinity:
                        savePresetParameter.PresetParameter.Focus = ControlCameraParameter.FocusMode.Infinity;
                        break;
                    case FocusMode.Manual:
                        savePresetParameter.PresetParameter.Focus = ControlCameraParameter.FocusMode.Manual;
                        // The focus value is only carried over in manual mode; otherwise the
                        // parameter keeps its default.
                        savePresetParameter.PresetParameter.FocusValue = focusValue;
                        break;
                    default:
                        savePresetParameter.PresetParameter.Focus = ControlCameraParameter.FocusMode.Auto;
                        break;
                }

                // WB
                switch (whiteBalanceMode)
                {
                    // Only manual white balance copies the red and blue gains.
                    case WhiteBalanceMode.Manual:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Manual;
                        savePresetParameter.PresetParameter.WhiteBlanceRGain = whiteBalanceRGain;
                        savePresetParameter.PresetParameter.WhiteBlanceBGain = whiteBalanceBGain;
                        break;
                    case WhiteBalanceMode.FluorescentL:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentL;
                        break;
                    case WhiteBalanceMode.FluorescentH:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentH;
                        break;
                    case WhiteBalanceMode.FluorescentW:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.FluorescentW;
                        break;
                    case WhiteBalanceMode.Sodium:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Sodium;
                        break;
                    case WhiteBalanceMode.Halogen:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Halogen;
                        break;
                    case WhiteBalanceMode.Mercury:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Mercury;
                        break;
                    // Auto, WvhttpAuto and unknown values all map to Auto.
                    default:
                        savePresetParameter.PresetParameter.WhiteBlance = ControlCameraParameter.WhiteBalanceMode.Auto;
                        break;
                }
                // Reached only by accepted entries, since rejected ones left the loop through
                // continue above.
                presetList[registIndex++] = savePresetParameter;
            }
            // Shrinks the array to the accepted count; if every entry was rejected its length is
            // 0, which makes SetPreset raise the specified-preset warning.
            Array.Resize(ref presetList, registIndex);
            // Replacing ItemsSource resets the combobox items, so a selection has to be set again
            // by SetPreset.
            Control_ComboBox_HomePreset.ItemsSource = comboBoxValue.DefaultView;
            // Shows the Member column text for each row.
            Control_ComboBox_HomePreset.DisplayMemberPath = "Member";
        }

        #region SetDependenceInfo (依存性の情報)

        /// <summary>
        /// デリゲードメソッドによって以下を表示情報を登録
        /// 音源のファイル名、メール送信先情報、アップロード情報
        /// </summary>
        /// <param name="audio">音声ファイル</param>
        /// <param name="mail">メール送信先情報</param>
        /// <param name="upload">アップロード情報</param>
        public void SetDependenceInfo(string[] audio, string mail, int upload)
        {
            // ファイルの確認
            if (audio == null || mail == null)
            {
                // With audio or mail missing, the sound list, mail info and upload info all stay
                // unchanged.
                return;
            }

            // アラームサウンドNO
            string warningFileData = "Un-regist";
            // The sound combobox gets one row per slot, so row index equals AudioNo - 1.
            int audioLength = audio.Length;

            DataTable comboBoxValue = new DataTable("AudioNameList");
            comboBoxValue.Columns.Add("Member", typeof(string));

            for (int cnt = 0; cnt < audioLength; cnt++)
            {
                // Empty and null names both count as unregistered slots.
                if ((audio[cnt] != string.Empty) && (audio[cnt] != null))
                {
                    comboBoxValue.Rows.Add(new object[] { audio[cnt] });
                }
                else
                {
                    // The placeholder text comes from a format resource with the one-based slot
                    // number; FindResource throws if the key is missing.
                    warningFileData = string.Format((string)this.FindResource("Other_AudioNameTitle"), (cnt + 1));
                    comboBoxValue.Rows.Add(new object[] { warningFileData });
                }
            }
            // Replaces the sound list; a rule's AudioNo selects row AudioNo - 1.
            Control_ComboBox_AudioNo.ItemsSource = comboBoxValue.DefaultView;
            Control_ComboBox_AudioNo.DisplayMemberPath = "Member";
            // Keeps the array itself, and IsInputValueOK looks up names in it by AudioNo.
            audioFileName = audio;
            // An empty string here makes IsInputValueOK reject any rule that uses mail with an
            // event action.
            mailServerInfo = mail;
            // Zero here makes IsInputValueOK reject any rule that uses upload with an event
            // action.
            uploadInfo = upload;
        }

        /// <summary>
        /// 音声ファイルリストを設定
        /// </summary>
        /// <param name="audioNameInfos">登録済み音声ファイル名リストの配列</param>
        public void SetAudioList(string[] audioNameInfos)
        {
            // ファイルの確認
            if (audioNameInfos == null)
            {
                // A null list leaves the current sound rows untouched.
                return;
            }

            // アラームサウンドNO
            string warningFileData = "Un-regist";
            // Same row layout as SetDependenceInfo, but audioFileName is not updated, so
            // IsInputValueOK still checks the names given there.
            int audioLength = audioNameInfos.Length;

            DataTable comboBoxValue = new DataTable("AudioNameList");
            comboBoxValue.Columns.Add("Member", typeof(string));

            for (int cnt = 0; cnt < audioLength; cnt++)
            {
                if ((audioNameInfos[cnt] != string.Empty) && (audioNameInfos[cnt] != null))
                {
                    comboBoxValue.Rows.Add(new object[] { audioNameInfos[cnt] });
                }
                else
                {
                    // Unregistered slots get the same one-based placeholder as in
                    // SetDependenceInfo.
                    warningFileData = string.Format((string)this.FindResource("Other_AudioNameTitle"), (cnt + 1));
                    comboBoxValue.Rows.Add(new object[] { warningFileData });
                }
            }
            // Rebinding here drops the previous selection, so SetParamTabControl has to reselect
            // AudioNo - 1.
            Control_ComboBox_AudioNo.ItemsSource = comboBoxValue.DefaultView;
            Control_ComboBox_AudioNo.DisplayMemberPath = "Member";
        }
        #endregion

        /// <summary>
        /// プリセット情報を呼び出す
        /// </summary>
        /// <param name="number">プロトコル番号</param>
        public void SetPreset(int number)
        {
            // Saved protocol that SetEnableSaveButton compares the current choice against; -2
            // means the margin mode, 0 no preset, -1 the home position, and positive values a
            // preset number.
            presetProtocol = number;    //プロトコル番号の記憶

            DataTable dt = new DataTable();

            // In the margin mode the preset controls are left as they are.
            if (number == -2)
            {
                // プリセット位置にマージンのときは何もしない
            }
            else if (number == 0)
            {
                // Protocol 0 means no preset, so the checkbox is cleared and the first row
                // preselected.
                Control_CheckBox_SpecifiedPreset.IsChecked = false;
                // Setting the index raises PresetComboBox_SelectionChanged, which moves the camera
                // only when the preset checkbox is checked.
                Control_ComboBox_HomePreset.SelectedIndex = 0;

                // プリセットリストが未取得でプロトコルが0だった場合はメッセージ表示
                if (presetList == null)
                {
                    // Without a fetched list, the method also skips the preset enabling below.
                    return;
                }
                if (presetList.Length <= 0)
                {
                    // Recorded rather than shown here; ShowDialogSpecifiedPreset displays the
                    // warning later and clears the flag.
                    isShowDialogSpecifiedPresetFlg = true;
                }
            }
            else if (number > 0 || number == -1)
            {
                // プリセットリストが未取得でプロトコルがプリセットだった場合はメッセージ表示
                if (presetList != null && presetList.Length > 0)
                {
                    // プリセットが指定されているか確認する
                    int cnt = 0;
                    // Linear search by stored number, since gaps from rejected presets mean a
                    // number is not an index; -1 finds the home entry.
                    for (cnt = 0; cnt < presetList.Length; cnt++)
                    {
                        if (number == presetList[cnt].PresetNumber)
                        {
                            break;
                        }
                    }

                    // 指定プリセットが存在する
                    if (cnt < presetList.Length)
                    {
                        // Checking the box raises the Checked handler, which fixes the camera and
                        // may move it to the preset.
                        Control_CheckBox_SpecifiedPreset.IsChecked = true;
                        // Example: presets 1 and 3 stored at indexes 0 and 1 with protocol 3
                        // select row 1.
                        Control_ComboBox_HomePreset.SelectedIndex = cnt;

                        // コンボボックスに指定プリセット中のリストがない状態の場合
                        if (Control_ComboBox_HomePreset.SelectedIndex == -1)
                        {
                            // The search found the preset but the combobox has no row to select,
                            // so the preset counts as lost and the rule falls back to no specified
                            // preset.
                            isLostPresetFlg = false;
                            Control_CheckBox_SpecifiedPreset.IsChecked = false;
                            Control_ComboBox_HomePreset.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // A protocol naming a preset that is not in the list only triggers the
                        // deferred warning.
                        isShowDialogSpecifiedPresetFlg = true;
                    }
                }
                else
                {
                    // A preset protocol with no fetched or an empty list also triggers the
                    // deferred warning.
                    isShowDialogSpecifiedPresetFlg = true;
                }
            }
            // ユーザーロック中のプリセットの有効化はしない
            if (IsControled != null)
            {
                // Refreshes the enable state of the preset controls from the current control
                // right.
                SetEnablePreset(IsControled.Invoke());
            }
        }

        /// <summary>
        /// ルールコントロールの表示/非表示を制御
        /// </summary>
        public void RuleControlGuiControl()
        {
            // プリセット関連表示を非表示にする
            Control_Border_Preset.Visibility = Visibility.Hidden;
            // Hidden rather than collapsed, so the elements keep their layout slots while the
            // margins below overlap them.
            Control_Border_SelectPreset.Visibility = Visibility.Hidden;
            Control_Label_Preset.Visibility = Visibility.Hidden;
            Control_CheckBox_SpecifiedPreset.Visibility = Visibility.Hidden;
            Control_ComboBox_HomePreset.Visibility = Visibility.Hidden;

            // 各項目をプリセット関連の表示が無い状態の同位置に表示
            Control_Border_Rule.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
            // Stacks each area after the previous one: the list starts 25 below the rule header at
            // 4, and the info area 107 + 25 further, at 161.
            Control_Border_RuleList.Margin = new Thickness(0.0, (4.0 + 25.0), 0.0, 0.0);
            Control_Border_RuleInfo.Margin = new Thickness(0.0, 4.0 + 25.0 + 107.0 + 25.0, 0.0, 0.0);
        }

        /// <summary>
        /// ルール情報の読込み準備
        /// </summary>
        public void ReadyReload()
        {
            // EventHandlerManager
            if (EventHandlerManager != null)
            {
                // Passes false before the lists are cleared, as every path does before replacing
                // the selected rule.
                EventHandlerManager.Invoke(false);
            }

            // DeleteRegion
            if (DeleteRegion != null)
            {
                // Removes the drawn region while its rule still exists.
                DeleteRegion.Invoke();
            }

            // Control_ListView_Rule
            Control_ListView_Rule.Items.Clear();
            // Cleared together with the rows so no handler writes the old working copy back.
            ruleInfoForPreview = null;

            // RuleInfoList
            ruleInfoList.Clear();

            // RuleInfoListPreview
            ruleInfoListPreview.Clear();

            // VideoReceiveParam
            if (VideoReceiveParam != null)
            {
                // Passes null, because the working copy was just cleared.
                VideoReceiveParam.Invoke(ruleInfoForPreview);
            }
        }

        /// <summary>
        /// 既存検知情報の設定
        /// </summary>
        /// <param name="list">既存検知情報</param>
        public void SetRuleInfoList(List<RuleInfo> list)
        {
            // Snapshot of the caller's entries before RuleInvalidCheck changes them in place.
            List<RuleInfo> tmpRuleInfoList = new List<RuleInfo>(list);
            ruleInfoList = new List<RuleInfo>(list);
            for (int cnt = 0; cnt < tmpRuleInfoList.Count; cnt++)
            {
                // The baseline gets clones taken before normalisation, so any value
                // RuleInvalidCheck corrects differs from the baseline and makes DiffRuleList
                // enable Save.
                ruleInfoList[cnt] = (RuleInfo)tmpRuleInfoList[cnt].Clone();
            }
            // Changes the caller's RuleInfo objects in place and returns a new list holding those
            // same objects.
            list = RuleInvalidCheck(list);
            tmpRuleInfoList = new List<RuleInfo>(list);
            // Preview slots get clones of the normalised rules, so editing them never changes the
            // caller's objects.
            ruleInfoListPreview = new List<RuleInfo>(list);
            for (int cnt = 0; cnt < tmpRuleInfoList.Count; cnt++)
            {
                ruleInfoListPreview[cnt] = (RuleInfo)tmpRuleInfoList[cnt].Clone();
            }

            // 情報設定(ルール表示部分)
            RuleInfo tmpRule = new RuleInfo();
            // (リストビュー)
            for (int cnt = 0; cnt < list.Count; cnt++)
            {
                // Types 1 to 4 appear as rows; 0 is an empty slot and other values are cleared
                // below.
                if ((list[cnt].RuleType == 1)
                    || (list[cnt].RuleType == 2)
                    || (list[cnt].RuleType == 3)
                    || (list[cnt].RuleType == 4))
                {
                    // Row No equals RuleNo, which RuleInvalidCheck sets to index + 1, so No - 1
                    // addresses both lists.
                    ListViewData listViewData = new ListViewData();
                    listViewData.No = list[cnt].RuleNo;
                    // A missing resource or a failing colour lookup leaves the remaining row
                    // fields unset, but the row is still added.
                    try
                    {
                        if (list[cnt].IsActive)
                        {
                            listViewData.Active = (string)Application.Current.FindResource("Other_ValidLabel");
                        }
                        else
                        {
                            listViewData.Active = (string)Application.Current.FindResource("Other_InvalidLabel");
                        }

                        switch (list[cnt].RuleType)
                        {
                            case 1:
                                listViewData.Type = (string)Application.Current.FindResource("Other_PresenceDetectLabel");
                                break;
                            case 2:
                                listViewData.Type = (string)Application.Current.FindResource("Other_AbandoneDetectLabel");
                                break;
                            case 3:
                                listViewData.Type = (string)Application.Current.FindResource("Other_RemovalDetectLabel");
                                break;
                            case 4:
                                listViewData.Type = (string)Application.Current.FindResource("Other_TamperDetectLabel");
                                break;
                        }

                        // The row colour comes from the owner's mapping of colour index and rule
                        // number.
                        listViewData.Color = new SolidColorBrush(SetRegionColor(list[cnt].RuleColor, list[cnt].RuleNo));
                    }
                    catch
                    {
                        ;
                    }

                    Control_ListView_Rule.Items.Add(listViewData);
                }
                else
                {
                    // 空の設定は除去
                    if (list[cnt].RuleType != 0)
                    {
                        // A slot with an unknown type becomes a blank rule with the same number in
                        // both lists, so it neither shows up nor counts as a change.
                        tmpRule.RuleNo = cnt + 1;
                        ruleInfoList[cnt] = (RuleInfo)tmpRule.Clone();
                        ruleInfoListPreview[cnt] = (RuleInfo)tmpRule.Clone();
                    }
                }
            }
            // プレビュー画面に表示するルール番号をもとにルール情報をセット
            if (Control_ListView_Rule.Items.Count > 0)
            {
                // Tries PreviewRuleNo and then each lower number, one attempt per row. Example:
                // two rows for rules 1 and 3 with PreviewRuleNo 5 try 5 and 4, find nothing, and
                // fall back to the first row.
                bool beforeSelectRule = false;

                int setRuleNo = PreviewRuleNo;
                for (int cnt = 0; cnt < Control_ListView_Rule.Items.Count; cnt++)
                {
                    // プレビュー画面に表示させたいルールをセット
                    beforeSelectRule = BeforeSelectRule(setRuleNo);
                    // BeforeSelectRule has already pushed the found rule to the video side at this
                    // point.
                    if (beforeSelectRule == true)
                    {
                        PreviewRuleNo = setRuleNo;
                        break;
                    }
                    // 現在のルールNoをデクリメント
                    setRuleNo--;
                }

                // プレビュー画面に表示させたいルールで情報取得できない時
                if (beforeSelectRule == false)
                {
                    // Rows were added in slot order, so the first row holds the lowest rule
                    // number.
                    PreviewRuleNo = (int)((ListViewData)Control_ListView_Rule.Items[0]).No;

                    // ビデオ画像へルールパラメータ受け渡し
                    if (VideoReceiveParam != null)
                    {
                        // Indexes the preview list by rule number minus one, the layout every slot
                        // lookup in this class relies on.
                        VideoReceiveParam.Invoke(ruleInfoListPreview[PreviewRuleNo - 1]);
                    }
                }

                // Selects the row of the rule now shown; this raises the list's selection change,
                // which loads the rule through ChangeRule.
                for (int cnt = 0; cnt < Control_ListView_Rule.Items.Count; cnt++)
                {
                    if (PreviewRuleNo == ((ListViewData)Control_ListView_Rule.Items[cnt]).No)
                    {
                        Control_ListView_Rule.SelectedIndex = cnt;
                    }
                }
            }
            else
            {
                // With no rows there is nothing to select, so the selection stays empty.
                Control_ListView_Rule.SelectedIndex = 0;
            }
            // Redraws the rows so label and colour changes made above become visible.
            Control_ListView_Rule.Items.Refresh();
            Control_ListView_Rule.ScrollIntoView(Control_ListView_Rule.SelectedItem);
        }

        #region RuleInvalidCheck (ルール無効チェック)

        /// <summary>
        /// ルール無効チェック
        /// </summary>
        /// <param name="rule">ルール情報</param>
        /// <returns>ルール情報</returns>
        private List<RuleInfo> RuleInvalidCheck(List<RuleInfo> rule)
        {
            // The result is not used here; the call only runs the owner's delegate.
            if (IsCamTypeFix != null)
            {
                IsCamTypeFix.Invoke();
            }
            // Works on the caller's objects directly; only slots with types 1 to 4 are touched.
            for (int cnt = 0; cnt < rule.Count; cnt++)
            {
                if ((rule[cnt].RuleType == 1)
                    || (rule[cnt].RuleType == 2)
                    || (rule[cnt].RuleType == 3)
                    || (rule[cnt].RuleType == 4))
                {
                    // 最大値
                    rule[cnt].RegionCoveredMax = 10000;
                    rule[cnt].ObjectCoveredMax = 10000;
                    rule[cnt].SizeMax = 4800;
                    rule[cnt].AgeMax = 9000;
                    rule[cnt].HitcountRatioMax = 100;
                    rule[cnt].ObjectsMin = 1;
                    rule[cnt].ObjectsMax = 32;
                    rule[cnt].OverRapSizeMax = 10000;

                    // ルール番号
                    rule[cnt].RuleNo = cnt + 1;

                    // 優先度
                    if (rule[cnt].RuleType != 4)
                    {
                        // Type 4 gets priority 0 and every other type gets 1; the per-type cases
                        // below repeat the same rule.
                        rule[cnt].Priority = 1;
                    }
                    else
                    {
                        rule[cnt].Priority = 0;
                    }

                    // 色
                    if (0 > rule[cnt].RuleColor || rule[cnt].RuleColor > 14)
                    {
                        // Colours outside 0 to 14 fall back to the rule number minus one; rule 3
                        // with colour 20 gets colour 2.
                        rule[cnt].RuleColor = rule[cnt].RuleNo - 1;
                    }

                    // Each case forces the fixed minimums of its rule type; only values the user
                    // can edit, such as the overlap size for types 1 and 2 or the detection time,
                    // are left to the stored data.
                    switch (rule[cnt].RuleType)
                    {
                        case 1:
                            // 存在検知
                            // 優先度
                            if (rule[cnt].Priority != 1)
                            {
                                // Presence detection keeps every other minimum at zero as well.
                                rule[cnt].Priority = 1;
                            }
                            // 領域の割合率
                            if (rule[cnt].RegionCoveredMin != 0)
                            {
                                rule[cnt].RegionCoveredMin = 0;
                            }
                            // 物体が占める割合率
                            if (rule[cnt].ObjectCoveredMin != 0)
                            {
                                rule[cnt].ObjectCoveredMin = 0;
                            }
                            // 物体の大きさ
                            if (rule[cnt].SizeMin != 0)
                            {
                                rule[cnt].SizeMin = 0;
                            }
                            // 継続検知時間
                            if (rule[cnt].AgeMin != 0)
                            {
                                rule[cnt].AgeMin = 0;
                            }
                            // ヒットカウント率
                            if (rule[cnt].HitcountRatioMin != 0)
                            {
                                rule[cnt].HitcountRatioMin = 0;
                            }

                            // 「占位率」に変更
                            if (PseudoParameter.isSupportNewParam)
                            {
                                // Fopft is only reset when the newer parameter set is supported.
                                if (rule[cnt].Fopft != 0)
                                {
                                    rule[cnt].Fopft = 0;
                                }
                            }
                            break;
                        case 2:
                            // 置き去り検知
                            // 優先度
                            if (rule[cnt].Priority != 1)
                            {
                                rule[cnt].Priority = 1;
                            }
                            // 領域の割合率
                            if (rule[cnt].RegionCoveredMin != 0)
                            {
                                rule[cnt].RegionCoveredMin = 0;
                            }
                            // 物体が占める割合率
                            if (rule[cnt].ObjectCoveredMin != 0)
                            {
                                rule[cnt].ObjectCoveredMin = 0;
                            }
                            // 物体の大きさ
                            if (rule[cnt].SizeMin != 0)
                            {
                                rule[cnt].SizeMin = 0;
                            }
                            // ヒットカウント率
                            if (rule[cnt].HitcountRatioMin != 50)
                            {
                                // Abandoned-object detection requires a hit-count ratio of at
                                // least 50.
                                rule[cnt].HitcountRatioMin = 50;
                            }
                            // 「占位率」に変更
                            if (PseudoParameter.isSupportNewParam)
                            {
                                if (rule[cnt].Fopft != 0)
                                {
                                    rule[cnt].Fopft = 0;
                                }
                            }

                            // 継続検知時間
                            if (rule[cnt].AgeMin < 60)
                            {
                                // Times below 60 become 30, and longer times are truncated to
                                // whole 30-second steps: 45 gives 30, 95 gives 90, and 120 stays
                                // 120.
                                rule[cnt].AgeMin = 30;
                            }
                            else
                            {
                                // 30秒単位に切り捨て
                                rule[cnt].AgeMin = rule[cnt].AgeMin - (rule[cnt].AgeMin % 30);
                            }
                            break;
                        case 3:
                            // 持ち去り検知
                            // 優先度
                            if (rule[cnt].Priority != 1)
                            {
                                rule[cnt].Priority = 1;
                            }

                            // The required region and object ratios depend on the parameter set:
                            // 7000 and 3000 with the newer set, otherwise 8000 and 6500.
                            if (PseudoParameter.isSupportNewParam)
                            {
                                // 領域の割合率
                                if (rule[cnt].RegionCoveredMin != 7000)
                                {
                                    rule[cnt].RegionCoveredMin = 7000;
                                }
                                // 物体が占める割合率
                                if (rule[cnt].ObjectCoveredMin != 3000)
                                {
                                    rule[cnt].ObjectCoveredMin = 3000;
                                }
                                // 「占位率」に変更
                                if (rule[cnt].Fopft != 0)
                                {
                                    rule[cnt].Fopft = 0;
                                }
                            }
                            else
                            {
                                // 領域の割合率
                                if (rule[cnt].RegionCoveredMin != 8000)
                                {
                                    rule[cnt].RegionCoveredMin = 8000;
                                }
                                // 物体が占める割合率
                                if (rule[cnt].ObjectCoveredMin != 6500)
                                {
                                    rule[cnt].ObjectCoveredMin = 6500;
                                }
                            }
                            // 物体の大きさ
                            if (rule[cnt].SizeMin != 8)
                            {
                                // Removal detection fixes the object size minimum at 8.
                                rule[cnt].SizeMin = 8;
                            }
                            // ヒットカウント率
                            if (rule[cnt].HitcountRatioMin != 50)
                            {
                                rule[cnt].HitcountRatioMin = 50;
                            }
                            // 重なり度合い
                            if (rule[cnt].OverRapSizeMin != 0)
                            {
                                rule[cnt].OverRapSizeMin = 0;
                            }
                            // 継続検知時間
                            if (rule[cnt].AgeMin < 60)
                            {
                                // Same 30-second rounding as for type 2.
                                rule[cnt].AgeMin = 30;
                            }
                            else
                            {
                                // 30秒単位に切り捨て
                                rule[cnt].AgeMin = rule[cnt].AgeMin - (rule[cnt].AgeMin % 30);
                            }
                            break;
                        case 4:
                            // カメラ情報変更検知
                            // 優先度
                            if (rule[cnt].Priority != 0)
                            {
                                // Type 4 is the only type with priority 0.
                                rule[cnt].Priority = 0;
                            }
                            // 物体が占める割合率
                            if (rule[cnt].ObjectCoveredMin != 0)
                            {
                                rule[cnt].ObjectCoveredMin = 0;
                            }
                            // With the newer parameter set, size, time and hit-count minimums are
                            // zero and Fopft is 1; otherwise they are fixed at 1200, 90 and 90.
                            if (PseudoParameter.isSupportNewParam)
                            {
                                // 物体の大きさ
                                if (rule[cnt].SizeMin != 0)
                                {
                                    rule[cnt].SizeMin = 0;
                                }
                                // 継続検知時間
                                if (rule[cnt].AgeMin != 0)
                                {
                                    rule[cnt].AgeMin = 0;
                                }
                                // ヒットカウント率
                                if (rule[cnt].HitcountRatioMin != 0)
                                {
                                    rule[cnt].HitcountRatioMin = 0;
                                }
                                // カメラ向き変更
                                if (rule[cnt].Fopft != 1)
                                {
                                    rule[cnt].Fopft = 1;
                                }
                            }
                            else
                            {
                                // 物体の大きさ
                                if (rule[cnt].SizeMin != 1200)
                                {
                                    rule[cnt].SizeMin = 1200;
                                }
                                // 継続検知時間
                                if (rule[cnt].AgeMin != 90)
                                {
                                    rule[cnt].AgeMin = 90;
                                }
                                // ヒットカウント率
                                if (rule[cnt].HitcountRatioMin != 90)
                                {
                                    rule[cnt].HitcountRatioMin = 90;
                                }
                            }
                            // 重なり度合い
                            if (rule[cnt].OverRapSizeMin != 0)
                            {
                                rule[cnt].OverRapSizeMin = 0;
                            }
                            break;
                    }
                }
            }
            // 情報のコピー
            List<RuleInfo> ret = new List<RuleInfo>(rule);
            // The returned list holds the same objects that were just changed, not copies.
            return ret;
        }
        #endregion

        /// <summary>
        /// ルールプレビューのルール選択
        /// </summary>
        /// <param name="beforeSelectRuleNo">選択前のルール番号</param>
        /// <returns><c>true</c>：ルールが存在、<c>false</c>：ルールが存在しない</returns>
        private bool BeforeSelectRule(int beforeSelectRuleNo)
        {
            // Stays false when VideoReceiveParam is unassigned, because the match condition
            // includes it, so the caller then falls back to the first row.
            bool flag = false;

            for (int cnt = 0; cnt < ruleInfoListPreview.Count; cnt++)
            {
                // ルール番号が設定値かつ設定情報で取得できた場合
                if (beforeSelectRuleNo == ruleInfoListPreview[cnt].RuleNo
                    && ruleInfoListPreview[cnt].RuleType != 0
                    && VideoReceiveParam != null)
                {
                    // Pushes the matching rule to the video side as a side effect of the search.
                    VideoReceiveParam.Invoke(ruleInfoListPreview[cnt]);
                    flag = true;
                    break;
                }
                else
                {
                    // Only the final result of the loop matters; an earlier true always leaves the
                    // loop through break.
                    flag = false;
                }
            }
            return flag;
        }

        #region PresetControl (プリセットの制御)

        /// <summary>
        /// プリセット指定チェック("はい"を選択した後のイベント)
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_CheckBox_SpecifiedPreset_Checked(object sender, RoutedEventArgs e)
        {
            // カメラの画面固定
            CameraFixed(true);

            // Without IsControled the camera is neither moved nor are the preset controls
            // re-enabled, although the view was fixed just above.
            if (IsControled != null)
            {
                SetEnablePreset(IsControled.Invoke());
                // Moves the camera to the selected preset when control is held and the box is
                // checked.
                ControlPreset();
            }
            // A checked preset changes the current preset choice, which SetEnableSaveButton
            // compares with the saved protocol.
            SetEnableSaveButton();
            // With either lock active, the cursor returns to the arrow once the preset has been
            // set.
            if (ScreenLockButtonChecked() || KeyLockOnChecked())
            {
                SetCursor.Invoke(Cursors.Arrow);
            }
        }

        /// <summary>
        /// プリセット指定チェック(チェックを外したときのイベント)
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_CheckBox_SpecifiedPreset_Unchecked(object sender, RoutedEventArgs e)
        {
            // プリセットを持っている場合
            if (presetList != null && presetList.Length > 0 && isLostPresetFlg)
            {
                // プリセットに移動しますか？
                MessageBoxResult messageBoxResult = IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                    IntelligentSettingToolMessageBox.MessageCode.Information_CameraPosition2, null); // 確認画面
                // Only shown when presets exist and the preset is not marked as lost; otherwise
                // the box simply stays cleared.
                if (messageBoxResult == MessageBoxResult.No)
                {
                    // No keeps the preset: the view is fixed again and the box rechecked, which
                    // raises the Checked handler once more.
                    CameraFixed(true);
                    Control_CheckBox_SpecifiedPreset.IsChecked = true;

                    // 「いいえ」の場合、画面固定フラグに従う
                    if (ScreenLockButtonChecked() || KeyLockOnChecked())
                    {
                        SetCursor.Invoke(Cursors.Arrow);
                    }                        
                }
                else
                {
                    // Yes releases the view so the camera can be moved freely, with the cross
                    // cursor while a lock is active.
                    CameraFixed(false);
                    if (ScreenLockButtonChecked() || KeyLockOnChecked())
                    {
                        SetCursor.Invoke(Cursors.Cross);
                    }
                }
            }

            // Runs whichever way the prompt was answered, and also when no prompt was shown.
            if (IsControled != null)
            {
                SetEnablePreset(IsControled.Invoke());
            }
            // Clearing the box changes the preset choice to 0, which may enable Save.
            SetEnableSaveButton();
        }

        /// <summary>
        /// プリセットチェックボックス指定チェック
        /// </summary>
        /// <param name="isEnable">活性/非活性を制御するフラグ,活性は<c>true</c></param>
        public void SetCheckSpecifiedPresetCheckBox(bool isEnable)
        {
            // プリセットを持っているとき
            if (presetList != null && presetList.Length > 0)
            {
                // プリセットが指定されていない
                if (Control_CheckBox_SpecifiedPreset.IsChecked == false && isEnable && isLostPresetFlg)
                {
                    // 指定プリセットに移動しますか？
                    MessageBoxResult messageBoxResult = IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                        IntelligentSettingToolMessageBox.MessageCode.Information_CameraPosition1, null);
                    // Offered only when presets exist, none is specified, the caller enables the
                    // controls and the preset is not lost; every other case simply re-applies the
                    // current preset.
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        // はい
                        Control_CheckBox_SpecifiedPreset.IsChecked = true;
                        // Checking the box has already raised the Checked handler, so the view is
                        // fixed and the camera may have moved.
                        CameraFixed(true);
                    }
                    else
                    {
                        // いいえ
                        CameraFixed(false);
                    }
                }
                else
                {
                    // プリセットの制御
                    ControlPreset();
                }
            }

            // プリセット指定チェック
            SetEnablePreset(isEnable);

            // セーブボタン有効化欄
            SetEnableSaveButton();
        }

        /// <summary>
        /// コントロール活性／非活性制御
        /// </summary>
        /// <param name="isEnable">コントロールの制御を決定するフラグ、活性は<c>true</c>、非活性は<c>false</c></param>
        private void SetEnablePreset(bool isEnable)
        {
            // An empty combobox disables the checkbox whatever the caller requests.
            if (Control_ComboBox_HomePreset.Items.Count < 1)
            {
                // プリセットにリストがない場合は、チェックボックスを無効にする
                Control_CheckBox_SpecifiedPreset.IsEnabled = false;
            }
            else
            {
                // Otherwise the checkbox follows the requested state.
                Control_CheckBox_SpecifiedPreset.IsEnabled = isEnable;
            }

            // プリセットボックスの活性/非活性
            if ((bool)Control_CheckBox_SpecifiedPreset.IsChecked && isEnable == true)
            {
                // The combobox can only be used while a preset is specified and the controls are
                // enabled.
                Control_ComboBox_HomePreset.IsEnabled = true;
            }
            else
            {
                Control_ComboBox_HomePreset.IsEnabled = false;
            }

            // The lock value follows from this index: a valid checked preset gives false,
            // otherwise the value comes from IsControled.
            int index = Control_ComboBox_HomePreset.SelectedIndex;

            // カメラ制御権
            if (SetCameraControlLock != null)
            {
                // カメラ制御及び指定プリセットが有効の場合
                if (ControlCamera != null && index >= 0
                    && presetList != null && presetList.Length > index && presetList[index] != null
                    && presetList[index].PresetParameter != null)
                {
                    // The lock is released only while no preset is specified, so manual camera
                    // control is only possible when the preset is not in use.
                    if (Control_CheckBox_SpecifiedPreset.IsChecked == true)
                    {
                        if (IsControled != null)
                        {
                            if (IsControled.Invoke())
                            {
                                SetCameraControlLock.Invoke(false);
                            }
                            else
                            {
                                SetCameraControlLock.Invoke(false);
                            }
                        }
                    }
                    else
                    {
                        // With the preset box cleared, the lock follows the control right.
                        if (IsControled != null)
                        {
                            if (IsControled.Invoke())
                            {
                                // 制御可能
                                SetCameraControlLock.Invoke(true);
                            }
                            else
                            {
                                SetCameraControlLock.Invoke(false);
                            }
                        }
                    }
                }
                else
                {
                    // No valid selected preset: the lock follows the control right as well.
                    if (IsControled != null)
                    {
                        if (IsControled.Invoke())
                        {
                            // 制御可能
                            SetCameraControlLock.Invoke(true);
                        }
                        else
                        {
                            SetCameraControlLock.Invoke(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プリセットの制御
        /// </summary>
        private void ControlPreset()
        {
            // The index addresses presetList directly, relying on the row-to-slot alignment kept
            // by SetPresetList.
            int index = Control_ComboBox_HomePreset.SelectedIndex;
            // 制御フラグが有効の場合
            if (ControlCamera != null && index >= 0 && IsControled != null && IsControled.Invoke())
            {               
                // 指定プリセットでパラメータを上書きするかどうか
                if (Control_CheckBox_SpecifiedPreset.IsChecked == true)
                {
                    #region ControlCamera
                    // プリセットへアクセス
                    ControlCamera(presetList[index].PresetParameter);
                    #endregion
                }
            }
        }

        /// <summary>
        /// プリセットで選択アイテム処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void PresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // プリセットが移動されるのを防ぐ
            if (IsIntelligentSettingFirstLoaded != null && IsIntelligentSettingFirstLoaded.Invoke())
            {
                // Selection changes while the owner reports its first load are ignored, so filling
                // the list does not move the camera.
                return;
            }
            // マウスホイールで移動されるのを防ぐ
            if (isPresetMouseWheel)
            {
                // Clears the flag before restoring the index, so the nested selection change that
                // follows runs ControlPreset and the Save check for the restored preset.
                isPresetMouseWheel = false;
                // Restores the row that was selected before the wheel turned, undoing the change.
                Control_ComboBox_HomePreset.SelectedIndex = MouseWheelPresetNo;
                return;
            }

            // プリセットの制御
            ControlPreset();

            // セーブボタン有効化欄
            SetEnableSaveButton();
        }
        #endregion

        #region AddRule (ルール追加)

        /// <summary>
        /// ルール追加
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void AddRule(object sender, RoutedEventArgs e)
        {
            // The dialog flag is only raised when the owner can open the add-rule page;
            // AddRuleList or CancelRuleList lowers it again.
            if (SetMainPageAddRule != null)
            {
                openAddRuleDialog = true;
                SetMainPageAddRule.Invoke();
            }

            // EventHandlerMneager
            if (EventHandlerManager != null)
            {
                // Passes false while the dialog is open; CancelRuleList passes true if the user
                // cancels.
                EventHandlerManager.Invoke(false);
            }
            // SetEnableSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// リストへのルール追加
        /// </summary>
        /// <param name="ruleNo">追加するルール番号</param>
        /// <param name="ruleType">追加するルール種別</param>
        public void AddRuleList(int ruleNo, int ruleType)
        {
            // A rule number that already has a row is ignored, leaving the existing rule
            // untouched.
            for (int cnt = 0; cnt < Control_ListView_Rule.Items.Count; cnt++)
            {
                if (ruleNo == ((ListViewData)Control_ListView_Rule.Items[cnt]).No)
                {
                    return;
                }
            }
            // SetPreviewRule
            SetPreviewRule(ruleNo, ruleType);

            // Stores the working object itself, not a clone, in slot ruleNo - 1; the preview list
            // must already have that many slots.
            ruleInfoListPreview[ruleInfoForPreview.RuleNo - 1] = ruleInfoForPreview;

            // VideoReceiveParam
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(ruleInfoForPreview);
            }

            // CreateRectRegion
            if (CreateRectRegion != null)
            {
                // Passes false, so the new rectangle does not send preview image data.
                CreateRectRegion.Invoke(false);
            }

            // SetListViewData
            SetListViewData();

            // SetParamTabControl
            SetParamTabControl(ruleInfoForPreview);

            // SetEnableSaveButton
            SetEnableRuleControl();

            // Lowered only after the rule has been added, shown and selected.
            openAddRuleDialog = false;
        }

        /// <summary>
        /// ルールリスト追加キャンセル
        /// </summary>
        public void CancelRuleList()
        {
            // EventHandlerManager
            if (EventHandlerManager != null)
            {
                // Undoes the false passed by AddRule while the dialog was open.
                EventHandlerManager.Invoke(true);
            }
            openAddRuleDialog = false;
        }

        /// <summary>
        /// ルール追加ダイアログの開放状態を確認
        /// </summary>
        /// <returns>開放されている場合は<c>true</c>、それ以外は<c>false</c></returns>
        public bool OpenAddRuleDialog()
        {
            // Lets the owner check whether a rule addition is in progress.
            return openAddRuleDialog;
        }
        #endregion

        #region DeleteRule (ルール削除)

        /// <summary>
        /// ルールの削除
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DeleteRule(object sender, RoutedEventArgs e)
        {
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;
            if (selectedItem == null)
            {
                // The delete button does nothing when no row is selected.
                return;
            }

            // Confirms only when the baseline slot holds a rule; a rule that was added but never
            // saved is deleted without asking.
            if (ruleInfoList[selectedItem.No - 1].RuleType != 0)
            {
                MessageBoxResult messageBoxResult = MessageBoxResult.None;
                messageBoxResult = IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                    IntelligentSettingToolMessageBox.MessageCode.Information_DeleteRule, null);
                if (messageBoxResult == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Keeps the slot's number so the blank rule stays in the same position.
            int ruleNo = ruleInfoListPreview[selectedItem.No - 1].RuleNo;

            ruleInfoListPreview[selectedItem.No - 1] = null;
            // The slot becomes a blank rule (type 0) rather than being removed, so list positions
            // stay tied to rule numbers and DiffRuleList sees the deletion as a change.
            ruleInfoListPreview[selectedItem.No - 1] = new RuleInfo();
            ruleInfoListPreview[selectedItem.No - 1].RuleNo = ruleNo;
            // Cleared before the selection moves, so ChangeRule does not write the deleted rule
            // back into its slot.
            ruleInfoForPreview = null;

            // Deleting the last remaining row sends the preview now, since no other rule will be
            // selected afterwards.
            if (Control_ListView_Rule.Items.Count <= 1)
            {
                if (SendPreviewControl != null)
                {
                    SendPreviewControl();
                }
            }

            // ListViewの削除
            DeleteListView(selectedItem);
            // Updates the buttons and the Save state after the row is gone.
            SetEnableRuleControl();

            if (CopyDataDelete != null)
            {
                CopyDataDelete();
            }
        }

        /// <summary>
        /// ListViewの削除
        /// </summary>
        /// <param name="listViewData">削除するルール情報</param>
        private void DeleteListView(ListViewData listViewData)
        {
            // 領域を削除
            if (DeleteRegion != null)
            {
                // Removes the drawn region of the deleted rule before the selection moves to
                // another rule.
                DeleteRegion.Invoke();
            }

            // The selection moves to a neighbour before the row is removed. Example: rows for
            // rules 1, 3 and 5; deleting index 2 selects index 1, and deleting index 0 selects
            // index 1.
            if (Control_ListView_Rule.Items.Count > 1)
            {
                int index = Control_ListView_Rule.SelectedIndex;
                if (index == Control_ListView_Rule.Items.Count - 1)
                {
                    Control_ListView_Rule.SelectedIndex = index - 1;
                }
                else
                {
                    Control_ListView_Rule.SelectedIndex = index + 1;
                }
            }

            // Removing the row after the selection has moved keeps a rule selected.
            Control_ListView_Rule.Items.Remove(listViewData);
            Control_ListView_Rule.Items.Refresh();
            // Keeps the newly selected row visible.
            Control_ListView_Rule.ScrollIntoView(Control_ListView_Rule.SelectedItem);
        }
        #endregion
        /// <summary>
        /// True while ChangeRule runs; the owner reads it through IsChangeRule, and the overlap
        /// slider handlers reset it to false.
        /// </summary>
        public bool isChangeRule = false;

        #region ChangeRule (ルール変更)

        /// <summary>
        /// ルールの変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void ChangeRule(object sender, RoutedEventArgs e)
        {
            // Hides the help block before another rule is shown.
            if (IsShowBlock != null)
            {
                IsShowBlock(false);
            }

            // 検知情報の表示をクリア
            if (ChangeRatioRect != null)
            {
                // Clears the detection overlay of the previously selected rule.
                ChangeRatioRect.Invoke(null);
            }

            isChangeRule = true;

            // Null when the selection was cleared, for example while rows are removed or the list
            // is refreshed.
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            // With no selection the working copy is kept and pushed again, and the matching row is
            // selected once more.
            if (selectedItem == null)
            {
                // 登録するルール情報
                if (EventHandlerManager != null)
                {
                    EventHandlerManager.Invoke(false);
                }

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    // Passes the unchanged working copy, which may be null.
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                if (ruleInfoForPreview != null)
                {
                    // 領域の無効化
                    if (DisableRegion != null)
                    {
                        DisableRegion.Invoke();
                    }
                    // The row whose No matches the rule is reselected. Setting it re-enters this handler.
                    int previewNo = ruleInfoForPreview.RuleNo;
                    // If no row matches the rule number, FirstOrDefault yields null and nothing is
                    // selected.
                    Control_ListView_Rule.SelectedItem = Control_ListView_Rule.Items.Cast<ListViewData>().FirstOrDefault(item => item.No == previewNo);
                }
                // Ctrlキー押下中は以下の処理を行わない
                if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) != KeyStates.Down && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) != KeyStates.Down)
                {
                    // ルールタブ
                    SetParamTabControl(null);
                }
                // This return skips the reset at the end of the method, so isChangeRule stays true
                // until SetIsChangeRule or an overlap slider handler clears it.
                return;
            }
            else if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) != KeyStates.Down && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) != KeyStates.Down)
            {
                // Ctrlキーを押下していない場合
                if (ruleInfoForPreview != null)
                {
                    // Before another rule is loaded, the edits to the previously selected rule are
                    // written back to its slot as a clone.
                    ruleInfoListPreview[ruleInfoForPreview.RuleNo - 1] = (RuleInfo)ruleInfoForPreview.Clone();

                    // 登録するルール情報
                    if (EventHandlerManager != null)
                    {
                        EventHandlerManager.Invoke(false);
                    }

                    // ビデオ画像へルールパラメータ受け渡し
                    if (VideoReceiveParam != null)
                    {
                        VideoReceiveParam.Invoke(ruleInfoForPreview);
                    }

                    // 領域の無効化
                    if (DisableRegion != null)
                    {
                        DisableRegion.Invoke();
                    }
                }

                // Example: moving from rule 2 to rule 5 writes the working copy to slot 1 above
                // and loads a clone of slot 4 here.
                ruleInfoForPreview = null;
                ruleInfoForPreview = new RuleInfo();
                // A clone, so edits to the working copy stay out of the preview list until they
                // are written back.
                ruleInfoForPreview = (RuleInfo)ruleInfoListPreview[selectedItem.No - 1].Clone();

                // ルールパラメータ
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // Canvasの更新
                if (UpdateCanvas != null)
                {
                    // Redraws the canvas for the newly loaded rule.
                    UpdateCanvas.Invoke();
                }

                // ビデオ画像へルールパラメータ受け取る
                if (ruleInfoForPreview.IsActive && EventHandlerManager != null)
                {
                    // Events are only turned back on for an active rule; an inactive rule stays
                    // without them.
                    EventHandlerManager.Invoke(true);
                }

                // ルールタブ
                SetParamTabControl(ruleInfoForPreview);

                // SetEnableSaveButton
                SetEnableRuleControl();

                // SendPreviewControl
                if (SendPreviewControl != null)
                {
                    // Sends the newly selected rule for preview once the panel shows it.
                    SendPreviewControl.Invoke();
                }
            }
            else
            {
                // With Ctrl held, the selected rule is loaded without writing back the previous
                // one, without disabling regions and without a canvas update or preview send.
                if (selectedItem != null)
                {
                    // 設定中のプレビュー情報を一時的に渡し保存状態のみを変更
                    ruleInfoForPreview = (RuleInfo)ruleInfoListPreview[selectedItem.No - 1].Clone();
                }
                if (ruleInfoForPreview != null)
                {
                    // 登録するルール情報
                    if (EventHandlerManager != null)
                    {
                        EventHandlerManager.Invoke(false);
                    }

                    // ビデオ画像へルールパラメータ受け渡し
                    if (VideoReceiveParam != null)
                    {
                        VideoReceiveParam.Invoke(ruleInfoForPreview);
                    }

                    // ルールタブ
                    SetParamTabControl(ruleInfoForPreview);

                    // SetEnableSaveButton
                    SetEnableRuleControl();
                }
            }
            // Reached on the selection and Ctrl paths but not on the empty-selection path, which
            // returns earlier.
            isChangeRule = false;
        }

        /// <summary>
        /// ルールが変更されているかどうか
        /// </summary>
        /// <returns>ルールが変更されている場合<c>true</c>、
        /// ルールが変更されていない場合<c>false</c></returns>
        public bool IsChangeRule()
        {
            // Set by ChangeRule and cleared by it, by the overlap slider handlers or by
            // SetIsChangeRule.
            return isChangeRule;
        }

        /// <summary>
        /// ルールが変更されているかどうか
        /// </summary>
        /// <param name="isChange">ルールが変更されているかの判定フラグ</param>
        public void SetIsChangeRule(bool isChange)
        {
            isChangeRule = isChange;
        }

        /// <summary>
        /// 追加したルールを設定中のプレビュー情報に格納
        /// </summary>
        /// <param name="no">追加するルール番号</param>
        /// <param name="type">追加するルール種別</param>
        private void SetPreviewRule(int no, int type)
        {
            // Builds the new rule from scratch instead of taking a slot from the preview list.
            ruleInfoForPreview = new RuleInfo();

            ruleInfoForPreview.RuleNo = no;
            ruleInfoForPreview.IsActive = true;

            // 自動設定のルール名称
            ruleInfoForPreview.Name = AutoSettingRuleName(no);
            ruleInfoForPreview.RuleType = type;
            // The first colour goes to rule 1, the second to rule 2, and so on.
            ruleInfoForPreview.RuleColor = no - 1;

            // 非表示/表示優先度
            if (type != 4)
            {
                // Type 4 keeps the RuleInfo default priority; every other type gets 1.
                ruleInfoForPreview.Priority = 1;
            }

            // カメラ種別に応じたルール種別の設定
            if (IsCamTypeFix != null)
            {
                // Lets RuleInfo adjust its type settings depending on whether the camera type is
                // fixed; without the delegate false is passed.
                ruleInfoForPreview.SetRuleType(IsCamTypeFix.Invoke());
            }
            else
            {
                ruleInfoForPreview.SetRuleType(false);
            }

        }

        /// <summary>
        /// 自動設定のルール名称
        /// </summary>
        /// <param name="no">ルールNo</param>
        /// <returns>ルール名称</returns>
        private string AutoSettingRuleName(int no)
        {
            // Becomes 1 if any preview slot already uses the candidate as its name.
            int ruleNameflag = 0;
            string ret;

            for (int cnt = 0; cnt < ruleInfoListPreview.Count; cnt++)
            {
                // Exact string comparison, so only names written exactly like the number count as
                // taken.
                if (no.ToString() == ruleInfoListPreview[cnt].Name)
                {
                    ruleNameflag = 1;
                }
            }

            if (ruleNameflag == 0)
            {
                // The candidate is free and becomes the name.
                ret = no.ToString();
            }
            else
            {
                no++;
                // Tries the next number. Example: adding rule 3 while rules are named "3" and "4"
                // returns "5". This ends because the list has finitely many names.
                ret = AutoSettingRuleName(no);
            }

            return ret;
        }


        /// <summary>
        /// リストビュー情報の設定
        /// </summary>
        private void SetListViewData()
        {
            // Builds the row for the new rule the same way SetRuleInfoList does.
            ListViewData listViewData = new ListViewData();
            listViewData.No = ruleInfoForPreview.RuleNo;
            // As in SetRuleInfoList, a missing resource or colour failure leaves fields unset but
            // the row is still added.
            try
            {
                if (ruleInfoForPreview.IsActive)
                {
                    listViewData.Active = (string)Application.Current.FindResource("Other_ValidLabel");
                }
                else
                {
                    listViewData.Active = (string)Application.Current.FindResource("Other_InvalidLabel");
                }

                switch (ruleInfoForPreview.RuleType)
                {
                    case 1:
                        listViewData.Type = (string)Application.Current.FindResource("Other_PresenceDetectLabel");
                        break;
                    case 2:
                        listViewData.Type = (string)Application.Current.FindResource("Other_AbandoneDetectLabel");
                        break;
                    case 3:
                        listViewData.Type = (string)Application.Current.FindResource("Other_RemovalDetectLabel");
                        break;
                    case 4:
                        listViewData.Type = (string)Application.Current.FindResource("Other_TamperDetectLabel");
                        break;
                }

                listViewData.Color = new SolidColorBrush(SetRegionColor(ruleInfoForPreview.RuleColor, ruleInfoForPreview.RuleNo));
            }
            catch
            {
                ;
            }
            // Appended at the end before sorting.
            Control_ListView_Rule.Items.Add(listViewData);
            // Selecting the new row raises the list's selection change, which writes the working
            // copy to its slot and reloads it through ChangeRule.
            Control_ListView_Rule.SelectedItem = listViewData;
            // Restores ascending rule-number order after the append.
            ListViewRuleSort();
        }
        #endregion

        /// <summary>
        /// ルール情報の設定
        /// </summary>
        /// <param name="ruleInfo">ルールタブの情報</param>
        public void SetParamTabControl(RuleInfo ruleInfo)
        {
            // Parameterがnullの場合は初期化して終了
            if (ruleInfo == null)
            {
                // 初期化処理
                Control_CheckBox_Valid.IsChecked = false;

                // Clears every field so no values of the previous rule remain visible.
                Control_TextBox_Name.Text = string.Empty;
                Control_TextBox_UtfName.Text = string.Empty;
                // Checking this radio raises IncludeRectChecked, which returns at once because
                // there is no working copy to change.
                Control_RadioButton_Rect.IsChecked = true;
                Control_Label_RuleNoDisp.Content = string.Empty;
                Control_Label_RuleTypeDisp.Content = string.Empty;
                // -1 leaves the colour combobox without a selection.
                Control_ComboBox_Color.SelectedIndex = -1;

                Control_Grid_ObjectSize.Visibility = Visibility.Collapsed;
                Control_Grid_DetectTime.Visibility = Visibility.Collapsed;
                Control_Grid_RegionCovered.Visibility = Visibility.Collapsed;

                // アクション
                Control_CheckBox_OnEventAction.IsChecked = false;
                Control_CheckBox_OffEventAction.IsChecked = false;
                Control_CheckBox_ContinuousMotionAction.IsChecked = false;
                Control_CheckBox_Mail.IsChecked = false;
                Control_CheckBox_Upload.IsChecked = false;
                Control_CheckBox_OnEventAudio.IsChecked = false;
                Control_CheckBox_OffEventAudio.IsChecked = false;
                Control_ComboBox_AudioNo.SelectedIndex = -1;
                // Sets the volume slider back to its default of 50, raising
                // AudioVolumeSlider_ValueChanged, which only touches the rule if a working copy
                // exists.
                Control_Slider_AudioVolume.Value = 50;

                // The rest of the method assumes a rule is given.
                return;
            }

            // ルール情報の設定
            if (ruleInfo.IsActive == true)
            {
                // Set programmatically, so the Valid handlers return at once because the box has
                // no focus.
                Control_CheckBox_Valid.IsChecked = true;
            }
            else
            {
                Control_CheckBox_Valid.IsChecked = false;
            }

            // The rule number is shown as plain text.
            Control_Label_RuleNoDisp.Content = ruleInfo.RuleNo.ToString();
            Control_TextBox_Name.Text = ruleInfo.Name;
            // Programmatic text changes raise the name handlers too, which write the text into the
            // working copy when a row is selected.
            Control_TextBox_UtfName.Text = ruleInfo.UTFName;

            // 色コンボボックスの範囲は0～14
            int colorNo = ruleInfo.RuleColor;
            if (0 > colorNo || colorNo > 14)
            {
                // Same fallback as RuleInvalidCheck: an out-of-range colour shows as rule number
                // minus one.
                colorNo = ruleInfo.RuleNo - 1;
            }
            // Changes made here are ignored by the colour handler, since the combobox has no focus
            // and no open drop-down.
            Control_ComboBox_Color.SelectedIndex = colorNo;

            // Parity decides the drawing mode: even values such as 0 or 2 are rectangles and odd
            // values such as 1 or 3 are polygons.
            if (ruleInfo.SettingToolInfo % 2 == 0)
            {
                Control_RadioButton_Rect.IsChecked = true;
                // The Clear button only applies to polygons.
                Control_Button_Clear.IsEnabled = false;
            }
            else
            {
                // 多角形
                Control_RadioButton_Polygon.IsChecked = true;

                if (RegionClearButtonCheck != null)
                {
                    // For polygons the owner decides whether there is anything to clear.
                    Control_Button_Clear.IsEnabled = RegionClearButtonCheck.Invoke();
                }
            }

            // A missing resource leaves the previous type label in place.
            try
            {
                switch (ruleInfo.RuleType)
                {
                    case 1:
                        Control_Label_RuleTypeDisp.Content = (string)(Application.Current.FindResource("Other_PresenceDetectLabel"));
                        break;
                    case 2:
                        Control_Label_RuleTypeDisp.Content = (string)(Application.Current.FindResource("Other_AbandoneDetectLabel"));
                        break;
                    case 3:
                        Control_Label_RuleTypeDisp.Content = (string)(Application.Current.FindResource("Other_RemovalDetectLabel"));
                        break;
                    case 4:
                        Control_Label_RuleTypeDisp.Content = (string)(Application.Current.FindResource("Other_TamperDetectLabel"));
                        break;
                }
            }
            catch
            {
                ;
            }

            // Detection time is shown in 30-second steps with at least one step.
            int timeAgeMin = 1;

            switch (ruleInfo.RuleType)
            {
                case 1:
                    // Assigns the control's own Visibility, so the grid is shown exactly when this
                    // control is shown.
                    Control_Grid_ObjectSize.Visibility = Visibility;
                    Control_Slider_ObjectSize.Value = ruleInfo.OverRapSizeMin;
                    // The slider stores hundredths; the text shows OverRapSizeMin / 100, so 2550
                    // gives 25.5 before DoubleForVBAdminTools formats it.
                    Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString(ruleInfo.OverRapSizeMin / 100.0, true);

                    Control_Grid_DetectTime.Visibility = Visibility.Collapsed;
                    Control_Grid_RegionCovered.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    Control_Grid_ObjectSize.Visibility = this.Visibility;
                    Control_Grid_DetectTime.Visibility = this.Visibility;

                    Control_Slider_ObjectSize.Value = ruleInfo.OverRapSizeMin;
                    Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString(ruleInfo.OverRapSizeMin / 100.0, true);

                    if (ruleInfo.AgeMin >= 60)
                    {
                        // Example: an AgeMin of 90 puts the slider at 3 and 120 at 4.
                        timeAgeMin = ruleInfo.AgeMin / 30;
                    }
                    else
                    {
                        // Times below 60 leave the slider at 1 and set the working copy to 30
                        // seconds; this line requires a working copy to exist.
                        ruleInfoForPreview.AgeMin = 30;
                    }

                    // Raises DetectTimeSlider_ValueChanged, which sets AgeMin to the slider value
                    // times 30 when a row is selected.
                    Control_Slider_DetectTime.Value = timeAgeMin;

                    Control_Grid_RegionCovered.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    Control_Grid_DetectTime.Visibility = this.Visibility;
                    if (ruleInfo.AgeMin >= 60)
                    {
                        timeAgeMin = ruleInfo.AgeMin / 30;
                    }
                    else
                    {
                        // Same handling as for type 2; removal detection shows only the detection
                        // time.
                        ruleInfoForPreview.AgeMin = 30;
                    }
                    Control_Slider_DetectTime.Value = timeAgeMin;

                    Control_Grid_ObjectSize.Visibility = Visibility.Collapsed;
                    Control_Grid_RegionCovered.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    Control_Grid_RegionCovered.Visibility = this.Visibility;
                    // Region coverage is stored in hundredths, like the object size.
                    Control_Slider_RegionCovered.Value = ruleInfo.RegionCoveredMin;
                    Control_TextBox_RegionCovered.Text = DoubleForVBAdminTools.ConvertString(ruleInfo.RegionCoveredMin / 100.0, true);
                    Control_Grid_ObjectSize.Visibility = Visibility.Collapsed;
                    Control_Grid_DetectTime.Visibility = Visibility.Collapsed;
                    break;
            }

            // 通知 On
            Control_CheckBox_OnEventAction.IsChecked = ruleInfo.IsOnEventAction;

            // 通知 Off
            Control_CheckBox_OffEventAction.IsChecked = ruleInfo.IsOffEventAction;

            // 連続動体検知
            Control_CheckBox_ContinuousMotionAction.IsChecked = ruleInfo.IsContinuousMotionAction;

            // メール送信
            Control_CheckBox_Mail.IsChecked = ruleInfo.IsMailAction;

            // アップロード
            Control_CheckBox_Upload.IsChecked = ruleInfo.IsUploadAction;

            // 音声通知 On
            Control_CheckBox_OnEventAudio.IsChecked = ruleInfo.IsOnEventAudio;

            // 音声通知 Off
            Control_CheckBox_OffEventAudio.IsChecked = ruleInfo.IsOffEventAudio;

            // 音声NO
            if (ruleInfo.AudioNo >= 1)
            {
                // Keeps the sound number consistent with the audio checkboxes: AudioNo 2 with both
                // audio flags off becomes 0, and AudioNo 0 with one flag on becomes 1; both the
                // given rule and the working copy change.
                if (ruleInfo.IsOnEventAudio == false && ruleInfo.IsOffEventAudio == false)
                {
                    ruleInfo.AudioNo = 0;
                    ruleInfoForPreview.AudioNo = 0;
                    if (VideoReceiveParam != null)
                    {
                        // Pushes the corrected sound number to the video side right away.
                        VideoReceiveParam.Invoke(ruleInfoForPreview);
                    }
                }
            }
            else
            {
                if (ruleInfo.IsOnEventAudio == true || ruleInfo.IsOffEventAudio == true)
                {
                    ruleInfo.AudioNo = 1;
                    ruleInfoForPreview.AudioNo = 1;
                    if (VideoReceiveParam != null)
                    {
                        VideoReceiveParam.Invoke(ruleInfoForPreview);
                    }
                }
            }
            // AudioNo 0 gives index -1, leaving the sound combobox empty.
            Control_ComboBox_AudioNo.SelectedIndex = ruleInfo.AudioNo - 1;

            // 音量
            Control_Slider_AudioVolume.Value = ruleInfo.AudioVolume;
        }

        #region IsCheckedControl (チェックボックス項目の変更)

        /// <summary>
        /// ルール有効処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_CheckBox_Valid_Checked(object sender, RoutedEventArgs e)
        {
            // フォーカスがない場合(ユーザー操作以外)は処理しない
            if (!Control_CheckBox_Valid.IsFocused)
            {
                // Programmatic changes from SetParamTabControl arrive without focus and are
                // ignored, so only a user click changes the rule.
                return;
            }

            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null)
            {
                ruleInfoForPreview.IsActive = true;

                // Writes the change into the rule's slot immediately, so DiffRuleList sees it even
                // before the working copy is committed again.
                ruleInfoListPreview[ruleInfoForPreview.RuleNo - 1] = (RuleInfo)ruleInfoForPreview.Clone();

                // SetEnableRuleControl reads validity from this label text, so the label has to
                // change before it runs.
                selectedItem.Active = (string)Application.Current.FindResource("Other_ValidLabel");
                Control_ListView_Rule.SelectedItem = selectedItem;
                Control_ListView_Rule.Items.Refresh();

                // SetSaveButton
                SetEnableRuleControl();

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // ビデオ画像へルールパラメータ受け取る
                if (EventHandlerManager != null)
                {
                    // An active rule gets its events back.
                    EventHandlerManager.Invoke(true);
                }

                // 保存済みの領域がない場合、範囲設定を有効にする
                if (ruleInfoForPreview.Region == null && ruleInfoForPreview.SettingToolInfo % 2 == 1)
                {
                    if (RegionSettingEventHandler != null)
                    {
                        // A polygon rule without a stored region starts region setting as soon as
                        // it becomes valid.
                        RegionSettingEventHandler.Invoke(true);
                    }
                }
            }
        }

        /// <summary>
        /// ルール無効処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_CheckBox_Valid_Unchecked(object sender, RoutedEventArgs e)
        {
            // フォーカスがない場合(ユーザー操作以外)は処理しない
            if (!Control_CheckBox_Valid.IsFocused)
            {
                // As in the Checked handler, only focused, user-driven changes are handled.
                return;
            }

            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null)
            {
                // 無効化の確認ダイアログ表示
                if ((selectedItem.Active == (string)Application.Current.FindResource("Other_ValidLabel") && ruleInfoList[selectedItem.No - 1].IsActive)
                    || (selectedItem.Active == (string)Application.Current.FindResource("Other_ValidLabel") && ruleInfoList[selectedItem.No - 1].RuleType == 0))
                {
                    // Asks for confirmation when the row is labelled valid and either the saved
                    // rule is active or the saved slot is empty (a rule that was never saved).
                    MessageBoxResult messageBoxResult = IntelligentSettingToolMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx,
                        IntelligentSettingToolMessageBox.MessageCode.Information_InvalidRule, null);

                    if (messageBoxResult == MessageBoxResult.No)
                    {
                        // Rechecking raises the Checked handler, which runs fully because the box
                        // still has focus and marks the rule active again.
                        Control_CheckBox_Valid.IsChecked = true;
                        return;
                    }
                }

                ruleInfoForPreview.IsActive = false;

                // Writes the inactive state into the slot right away, as the Checked handler does
                // for the active state.
                ruleInfoListPreview[ruleInfoForPreview.RuleNo - 1] = (RuleInfo)ruleInfoForPreview.Clone();

                // The label change makes SetEnableRuleControl disable the rule's parameter
                // controls.
                selectedItem.Active = (string)Application.Current.FindResource("Other_InvalidLabel");
                Control_ListView_Rule.SelectedItem = selectedItem;
                Control_ListView_Rule.Items.Refresh();

                // SetSaveButton
                SetEnableRuleControl();

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // ビデオ画像へルールパラメータ受け取る
                if (EventHandlerManager != null)
                {
                    // An invalid rule gets no events.
                    EventHandlerManager.Invoke(false);
                }

                // 範囲設定を無効
                if (RegionSettingEventHandler != null)
                {
                    // Region setting stops for an invalid rule.
                    RegionSettingEventHandler.Invoke(false);
                }
            }
        }
        #endregion

        #region RuleNameEditControl (ルール名称項目の変更)

        /// <summary>
        /// ルール名称テキスト変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void RuleNameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs for programmatic text changes as well; with a row selected the working copy
            // must not be null.
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null)
            {
                // Changes the working copy in place; the slot is updated later by
                // SetEnableSaveButton.
                ruleInfoForPreview.Name = Control_TextBox_Name.Text;

                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // SetSaveButton
                SetEnableRuleControl();
            }
        }

        /// <summary>
        /// ルールUTF8テキスト変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void RuleUtfNameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null)
            {
                // Same handling as the plain name.
                ruleInfoForPreview.UTFName = Control_TextBox_UtfName.Text;

                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // SetSaveButton
                SetEnableRuleControl();
            }
        }
        #endregion

        #region IncludeChangedControl (領域描画の処理)

        /// <summary>
        /// 矩形処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void IncludeRectChecked(object sender, RoutedEventArgs e)
        {
            // Shows the help block only when Ctrl is not held.
            if (CtrlKeyOnChecked != null && !CtrlKeyOnChecked())   // ctrlボタンを押してない状態でのみ有効
            {
                // 画面説明を表示する
                if (IsShowBlock != null)
                {
                    IsShowBlock.Invoke(true);
                }
            }

            // Without a rule, or when the rule is already a rectangle, the region is left alone;
            // this is why SetParamTabControl can check the radio without clearing anything.
            if (ruleInfoForPreview == null || ruleInfoForPreview.SettingToolInfo % 2 == 0)
            {
                return;
            }

            // ClearRegion
            if (ClearRegion != null)
            {
                // 現在の領域をクリア
                ClearRegion.Invoke(false);
            }

            // CreateRectRegion
            if (CreateRectRegion != null)
            {
                // 矩形の作成
                CreateRectRegion.Invoke(true);
            }

            // ControlButtonClear
            Control_Button_Clear.IsEnabled = false;
            // Rectangle mode is stored as 0, the even value SetParamTabControl reads back as a
            // rectangle.
            ruleInfoForPreview.SettingToolInfo = 0;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(ruleInfoForPreview);
            }

            // SetSaveButton
            SetEnableRuleControl();

            // 領域描画中の中央固定の画面説明タイマ
            BlockTimerStart();
        }

        /// <summary>
        /// 多角形処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void IncludePolygonChecked(object sender, RoutedEventArgs e)
        {
            // 既に多角形の場合は処理しない
            if (ruleInfoForPreview.SettingToolInfo % 2 == 1)
            {
                // This handler dereferences the working copy without a null check, so it relies on
                // a rule being selected whenever the polygon radio is checked.
                return;
            }

            // ClearRegion
            if (ClearRegion != null)
            {
                // 現在の領域をクリア
                ClearRegion.Invoke(true);
            }

            // CreatePoryRegion
            if (CreatePoryRegion != null)
            {
                // 多角形の作成
                CreatePoryRegion.Invoke();
            }

            // Polygon mode is stored as 1, the odd value read back as a polygon.
            ruleInfoForPreview.SettingToolInfo = 1;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(ruleInfoForPreview);
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// クリアボタンの活性制御
        /// </summary>
        public void ControlButtonClearEnabled(bool isEnabled)
        {
            // Lets the owner update the Clear button when the polygon state changes elsewhere.
            Control_Button_Clear.IsEnabled = isEnabled;
        }

        /// <summary>
        /// 領域クリア
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        public void RegionClear(object sender, RoutedEventArgs e)
        {
            // ClearRegion
            if (ClearRegion != null)
            {
                // 現在の領域をクリア
                ClearRegion.Invoke(false);
            }
            // CreatePoryRegion
            if (CreatePoryRegion != null)
            {
                // 多角形の作成
                CreatePoryRegion.Invoke();
            }

            // ControlButtonClear
            if (RegionClearButtonCheck != null)
            {
                // After clearing, the owner decides whether the Clear button stays enabled.
                Control_Button_Clear.IsEnabled = RegionClearButtonCheck.Invoke();
            }

            // 設定中のパラメータを送信
            if (ruleInfoForPreview != null)
            {
                // Called without a null check whenever a working copy exists.
                SendPreviewControl.Invoke();
            }

            // RegionClear
            SetEnableRuleControl();
        }

        /// <summary>
        /// 色の変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_ComboBox_Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ユーザー操作以外では処理しない
            if (Control_ComboBox_Color.IsFocused == false && Control_ComboBox_Color.IsDropDownOpen == false)
            {
                // Programmatic selection changes arrive without focus and with the drop-down
                // closed, and are ignored.
                return;
            }
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null && ruleInfoForPreview != null)
            {
                // 領域の無効化
                if (DisableRegion != null)
                {
                    // Disables the region before its colour changes.
                    DisableRegion.Invoke();
                }
                int selectedIndex = Control_ComboBox_Color.SelectedIndex;

                // The combobox index is the colour number, so colour 0 is the first entry.
                ruleInfoForPreview.RuleColor = selectedIndex;
                // Uses the same owner mapping as the list building to recolour the row.
                selectedItem.Color = new SolidColorBrush(SetRegionColor(ruleInfoForPreview.RuleColor, ruleInfoForPreview.RuleNo));

                Control_ListView_Rule.SelectedItem = selectedItem;
                Control_ListView_Rule.Items.Refresh();

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(ruleInfoForPreview);
                }

                // Canvasの更新
                if (UpdateCanvas != null)
                {
                    // Redraws the region in the new colour.
                    UpdateCanvas.Invoke();
                }
            }
            SetEnableRuleControl();
        }
        #endregion

        #region SliderControl (スライダ)

        /// <summary>
        /// マウスを左クリック中の処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the start of a press; MouseMove records a drag only while this is set.
            isMouseDown = true;
            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered) // 隠れ度合い、重なり度合い
            {
                // Stops the overlap blink while one of the overlap sliders is being pressed.
                IndicationTimerStop();

            }

            if (sender == Control_Slider_ObjectSize) // 重なり度合い
            {
                // Tells the object-size handler not to restart the blink while its own slider is
                // held.
                isObjectSizeSlider = true;
            }
        }

        /// <summary>
        /// マウスを左クリックしながら移動
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_Slider_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                // Any movement during the press counts as a drag, which cancels the jump-to-click
                // below.
                isMouseMove = true;
            }
        }

        /// <summary>
        /// マウスを左クリック離すときの処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click without movement sets the value to the clicked point instead of stepping.
            if (!isMouseMove)
            {
                Slider slider = sender as Slider;
                // Linear mapping of the click position: with Minimum 0, Maximum 10000 and a width
                // of 200, a click at x = 50 gives 0 + 10000 * 50 / 200 = 2500.
                double percent = slider.Minimum + (Math.Abs(slider.Maximum - slider.Minimum) * e.GetPosition(slider).X / slider.ActualWidth);

                ((Slider)sender).Value = percent;
            }
            // Resets the press state for the next interaction.
            isMouseDown = false;
            isMouseMove = false;

            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered) // 隠れ度合い、重なり度合い
            {
                // Restarts the blink once an overlap slider is released.
                IndicationTimerStart();
                
            }

            // 隠れ度合い(ObjectSize)、重なり度合い(RegionCover)、継続検知時間(DetectTime)の場合は設定中のパラメータを送信
            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered || sender == Control_Slider_DetectTime)
            {
                // Sends the preview once per release rather than for every value change during a
                // drag.
                SendPreviewControl();
            }

            if (sender == Control_Slider_ObjectSize) // 重なり度合い
            {
                // Lets the object-size handler restart the blink on later changes.
                isObjectSizeSlider = false;
            }
        }

        /// <summary>
        /// キーを押したときの処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_Slider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only arrow keys change a slider value, so other keys are ignored.
            if (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down)
            {
                return;
            }

            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered)  // 隠れ度合い/重なり度合い
            {
                // Stops the blink while an arrow key changes an overlap slider.
                IndicationTimerStop();
            }
        }

        /// <summary>
        /// キーを離したときの処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_Slider_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down)
            {
                return;
            }

            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered) // 重なり度合い/隠れ度合い
            {
                // Restarts the blink when the key is released.
                IndicationTimerStart();
            }

            // 隠れ度合い(ObjectSize)、重なり度合い(RegionCover)、継続検知時間(DetectTime)の場合は設定中のパラメータを送信
            if (sender == Control_Slider_ObjectSize || sender == Control_Slider_RegionCovered || sender == Control_Slider_DetectTime) // 隠れ度合いと重なり度合いと継続検知時間
            {
                // Sends the preview once per key release.
                SendPreviewControl();
            }
        }

        /// <summary>
        /// 隠れ度合い/重なり度合いの入力値を整数値に変換
        /// </summary>
        /// <param name="inputValue">入力値</param>
        /// <param name="convertValue">変換後の値</param>
        /// <param name="decimalCnt">小数点以下の桁数</param>
        private void ConvertToIntValue(string inputValue, ref int convertValue, ref int decimalCnt)
        {
            // Result: the number scaled by the count of decimals kept, with that count in
            // decimalCnt. "25" gives 25 and 0, "25.5" gives 255 and 1, "25.555" is cut to "25.55"
            // and gives 2555 and 2, and "25." gives 25 and 0.
            double intTmp = 0;
            convertValue = 0;
            decimalCnt = 0;

            // More than one point gives three or more parts and matches neither branch, so the
            // result stays 0 with no decimals.
            string[] inputStr = inputValue.Split('.');
            // テキストボックスから入力した値が整数のとき
            if (inputStr.Count() == 1)
            {
                if (inputStr[0].Length == 0)
                {
                    // Empty text leaves the value at 0.
                    return;
                }
                // Non-numeric text fails to parse and yields 0.
                int.TryParse(inputValue, out convertValue);
            }
            // テキストボックスから入力した値が小数点が入力された時
            else if (inputStr.Count() == 2)
            {
                // 小数点以下が3桁以上入力
                if (inputStr[1].Length > 2)
                {
                    // 3桁以上入力された時は切り捨て
                    string strTmp = inputStr[0] + '.' + inputStr[1].Substring(0, 2);
                    // Extra decimals are cut off rather than rounded before parsing.
                    DoubleForVBAdminTools.TryParse(strTmp, ref intTmp);

                    // Rounds away from zero, so binary fractions such as 25.55 * 100 still give
                    // 2555.
                    convertValue = (int)Math.Round((intTmp * 100), MidpointRounding.AwayFromZero);
                    decimalCnt = 2;
                }
                // 小数点以下に文字が入力されていない
                else if (inputStr[1].Length < 1)
                {
                    // A trailing point is treated as an integer.
                    int.TryParse(inputStr[0], out convertValue);
                    return;
                }
                // 小数点以下1～2桁入力
                else
                {
                    // The parsed text decides the decimal count below, so "25.50" parses to 25.5
                    // and ends with one decimal and the value 255.
                    DoubleForVBAdminTools.TryParse(inputValue, ref intTmp);

                    // 小数点以下の桁数を確認
                    int index = intTmp.ToString().IndexOf('.');
                    // Without a point in the parsed text (such as "25.0") the integer part is
                    // taken first; the length check below can still change it.
                    if (index == -1)
                    {
                        int.TryParse(inputStr[0], out convertValue);
                    }

                    if (intTmp.ToString().Substring(index + 1).Length == 1)
                    {
                        // Values outside 0 to 100 keep only the integer part with no decimals, so
                        // "150.5" gives 150.
                        if (intTmp < 0 || intTmp > 100)
                        {
                            int.TryParse(inputStr[0], out convertValue);
                            return;
                        }
                        // One decimal gives tenths: 25.5 becomes 255.
                        convertValue = (int)Math.Round((intTmp * 10), MidpointRounding.AwayFromZero);
                        decimalCnt = 1;
                    }
                    else if (intTmp.ToString().Substring(index + 1).Length == 2)
                    {
                        if (intTmp < 0 || intTmp > 100)
                        {
                            int.TryParse(inputStr[0], out convertValue);
                            return;
                        }
                        // Two decimals give hundredths: 25.55 becomes 2555.
                        convertValue = (int)Math.Round((intTmp * 100), MidpointRounding.AwayFromZero);
                        decimalCnt = 2;
                    }
                }
            }
        }

        /// <summary>
        /// 隠れ度合いのテキスト変更 (LostKeyboardFocusイベントで実行)
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void ObjectSizeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Value scaled as returned by ConvertToIntValue.
            int val = 0;
            int decimalCnt = 0;

            // The slider stores hundredths, so its limits become whole units here; 0 to 10000
            // gives 0 to 100.
            int sliderMin = (int)Control_Slider_ObjectSize.Minimum / 100;
            int sliderMax = (int)Control_Slider_ObjectSize.Maximum / 100;

            ConvertToIntValue(Control_TextBox_ObjectSize.Text, ref val, ref decimalCnt);

            if (decimalCnt != 0)
            {
                // With decimals the limits go back to hundredths.
                sliderMin = sliderMin * 100;
                sliderMax = sliderMax * 100;
            }

            // 値に最大値、最小値制限をかける
            val = Math.Max(val, sliderMin);
            // Clamps to the slider range.
            val = Math.Min(val, sliderMax);

            // テキストボックスに情報を表示
            if (decimalCnt == 1)
            {
                // Tenths: the text shows one decimal and the value is raised to hundredths. "25.5"
                // gives 255, shown as 25.5 and stored as 2550.
                Control_TextBox_ObjectSize.Text = Convert.ToString(Convert.ToDouble(val) / 10.0); // 小数点第1位まで表示
                val = val * 10;
            }
            else if (decimalCnt == 2)
            {
                // Hundredths are already the stored scale.
                Control_TextBox_ObjectSize.Text = Convert.ToString(Convert.ToDouble(val) / 100.0); // 小数点第2位まで表示
            }
            else
            {
                Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString(val, true);  // 小数点なし
                // Whole numbers: "25" is shown as 25 and stored as 2500.
                val = val * 100;
            }

            // Sends the preview only when the value really changed, using a fresh clone as the
            // working copy.
            if (ruleInfoForPreview.OverRapSizeMin != val)
            {
                // 元となるルール情報と切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();

                // プレビュー画面に反映
                temporaryRule.OverRapSizeMin = val;
                ruleInfoForPreview = temporaryRule;
                SendPreviewControl();
            }

            // Moving the slider raises ObjectSizeSlider_ValueChanged, which pushes the value to
            // the video side and refreshes the text.
            Control_Slider_ObjectSize.Value = val;
        }

        /// <summary>
        /// 隠れ度合いスライダ変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void ObjectSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes while no rule is selected, for example when SetParamTabControl sets
            // the slider.
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null && ruleInfoForPreview != null)
            {
                // スライダを移動させた際にルール情報も移動させる
                Control_Slider_ObjectSize.Value = (int)e.NewValue;

                // 元となるルール情報を切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
                // Stored in hundredths, the slider's own scale.
                temporaryRule.OverRapSizeMin = (int)(Control_Slider_ObjectSize.Value);
                // The earlier working object is no longer changed, so a rule already handed out
                // keeps its value.
                ruleInfoForPreview = temporaryRule;

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(temporaryRule);
                }

                // 連動してテキストボックスも変更
                Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString((ruleInfoForPreview.OverRapSizeMin) / 100.0, true);

                //SetSaveButton
                SetEnableRuleControl();

                // Shows the detection overlay only while Ctrl is not held.
                if (CtrlKeyOnChecked != null && !CtrlKeyOnChecked())   // ctrlボタンを押してない状態でのみ検知情報を表示する
                {
                    // 検知情報の表示
                    if (ChangeRatioRect != null)
                    {
                        ChangeRatioRect.Invoke(ruleInfoForPreview);

                        // 領域描画中の重なり度合いに点滅表示を行う
                        if (!isMouseDown || !isObjectSizeSlider)
                        {
                            // Restarts the blink unless this slider is currently held down with
                            // the mouse.
                            IndicationTimerStart();
                        }
                    }
                }
                // Marks that the rule change has been handled.
                isChangeRule = false;
            }
        }

        /// <summary>
        /// 継続検知時間変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DetectTimeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            int val = 0;
            // The text counts 30-second steps; non-numeric text gives 0 before clamping.
            int.TryParse(Control_TextBox_DetectTime.Text, out val);

            // 値に最大値、最小値制限をかける
            val = Math.Max(val, (int)Control_Slider_DetectTime.Minimum);
            // Clamps to the slider range.
            val = Math.Min(val, (int)Control_Slider_DetectTime.Maximum);

            // Example: "4" gives AgeMin 120; the preview is sent only when that differs from the
            // working copy.
            if (ruleInfoForPreview.AgeMin != val * 30)
            {
                // 元となるルール情報と切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();

                // プレビュー画面に反映
                temporaryRule.AgeMin = val * 30;
                ruleInfoForPreview = temporaryRule;
                SendPreviewControl();
            }

            // Writes back the clamped value; the slider itself is not moved here.
            Control_TextBox_DetectTime.Text = val.ToString();
        }

        /// <summary>
        /// 継続検知時間スライダ変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DetectTimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null && ruleInfoForPreview != null)
            {
                // Whole steps only.
                Control_Slider_DetectTime.Value = (int)e.NewValue;

                // 元となるルール情報を切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
                // Each slider step is 30 seconds, so 3 gives 90.
                temporaryRule.AgeMin = (int)Control_Slider_DetectTime.Value * 30;
                ruleInfoForPreview = temporaryRule;

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(temporaryRule);
                }

                //SetSaveButton
                SetEnableRuleControl();
            }
        }

        /// <summary>
        /// 重なり度合い変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void Control_TextBox_RegionCovered_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same conversion and clamping as the object-size text.
            int val = 0;
            int decimalCnt = 0;

            // Slider limits converted from hundredths to whole units.
            int sliderMin = (int)Control_Slider_RegionCovered.Minimum / 100;
            int sliderMax = (int)Control_Slider_RegionCovered.Maximum / 100;

            ConvertToIntValue(Control_TextBox_RegionCovered.Text, ref val, ref decimalCnt);

            if (decimalCnt != 0)
            {
                // With decimals the limits go back to hundredths.
                sliderMin = sliderMin * 100;
                sliderMax = sliderMax * 100;
            }

            // 値に最大値、最小値制限をかける
            val = Math.Max(val, sliderMin);
            // Clamps to the slider range.
            val = Math.Min(val, sliderMax);

            // テキストボックスに情報を表示
            if (decimalCnt == 1)
            {
                Control_TextBox_RegionCovered.Text = Convert.ToString(Convert.ToDouble(val) / 10.0); // 小数点第1位まで表示
                // Tenths raised to hundredths.
                val = val * 10;
            }
            else if (decimalCnt == 2)
            {
                Control_TextBox_RegionCovered.Text = Convert.ToString(Convert.ToDouble(val) / 100.0); // 小数点第2位まで表示
            }
            else
            {
                Control_TextBox_RegionCovered.Text = DoubleForVBAdminTools.ConvertString(val, true);  // 小数点なし
                // Whole numbers raised to hundredths.
                val = val * 100;
            }

            // Sends the preview only when the value changed.
            if (ruleInfoForPreview.RegionCoveredMin != val)
            {
                // 元となるルール情報と切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();

                // プレビュー画面に反映
                temporaryRule.RegionCoveredMin = val;

                ruleInfoForPreview = temporaryRule;
                SendPreviewControl();
            }

            // Moving the slider raises RegionCoveredSlider_ValueChanged, which pushes the value
            // and refreshes the text.
            Control_Slider_RegionCovered.Value = val;
        }

        /// <summary>
        /// 重なり度合いスライダ変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void RegionCoveredSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes while no rule is selected.
            ListViewData selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;

            if (selectedItem != null && ruleInfoForPreview != null)
            {
                // スライダを移動させた際にルール情報も移動させる
                Control_Slider_RegionCovered.Value = (int)e.NewValue;

                // 元となるルール情報を切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
                // Stored in hundredths like the slider.
                temporaryRule.RegionCoveredMin = (int)Control_Slider_RegionCovered.Value;
                ruleInfoForPreview = temporaryRule;

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(temporaryRule);
                }

                // 連動してテキストボックスも変更
                Control_TextBox_RegionCovered.Text = DoubleForVBAdminTools.ConvertString(ruleInfoForPreview.RegionCoveredMin / 100.0, true);

                //SetSaveButton
                SetEnableRuleControl();

                // 検知情報の表示
                if (ChangeRatioRect != null)
                {
                    // Called directly once ChangeRatioRect is known to be assigned.
                    ChangeRatioRect(ruleInfoForPreview);

                    // Unlike the object-size slider, the blink restarts only when no slider is
                    // pressed at all.
                    if (!isMouseDown)
                    {
                        IndicationTimerStart();
                    }
                }

                // Marks the rule change as handled.
                isChangeRule = false;
            }
        }
        #endregion

        #region ActionControl (アクション)

        /// <summary>
        /// アクションの変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void ActionSetting(object sender, RoutedEventArgs e)
        {
            // 元となるルール情報を切り離すためにクローンを作成
            RuleInfo temporaryRule = new RuleInfo();
            // Requires a working copy; the checkboxes are only usable while a rule is selected.
            temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
            temporaryRule.IsOnEventAction = (bool)Control_CheckBox_OnEventAction.IsChecked;
            temporaryRule.IsOffEventAction = (bool)Control_CheckBox_OffEventAction.IsChecked;
            temporaryRule.IsContinuousMotionAction = (bool)Control_CheckBox_ContinuousMotionAction.IsChecked;
            // いずれのイベント通知もチェックされていない場合
            if (Control_CheckBox_OnEventAction.IsChecked == false
                && Control_CheckBox_OffEventAction.IsChecked == false
                && Control_CheckBox_ContinuousMotionAction.IsChecked == false)
            {
                // Mail and upload depend on an event action, so clearing all three actions also
                // clears them, both on screen and in the rule.
                Control_CheckBox_Mail.IsChecked = false;
                Control_CheckBox_Upload.IsChecked = false;
                temporaryRule.IsMailAction = false;
                temporaryRule.IsUploadAction = false;
            }
            // Replaces the working copy with the edited clone.
            ruleInfoForPreview = temporaryRule;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(temporaryRule);
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// メールチェックボックス変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void MailCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // 元となるルール情報を切り離すためにクローンを作成
            RuleInfo temporaryRule = new RuleInfo();
            temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
            // Takes the checkbox state directly; SetEnableActionSetting keeps this box disabled
            // without an event action.
            temporaryRule.IsMailAction = (bool)Control_CheckBox_Mail.IsChecked;
            ruleInfoForPreview = temporaryRule;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(temporaryRule);
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// アップロードチェックボックス変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void UploadCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // 元となるルール情報を切り離すためにクローンを作成
            RuleInfo temporaryRule = new RuleInfo();
            temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
            // Same handling as the mail checkbox.
            temporaryRule.IsUploadAction = (bool)Control_CheckBox_Upload.IsChecked;
            ruleInfoForPreview = temporaryRule;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(temporaryRule);
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// 音声通知変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void AudioSetting(object sender, RoutedEventArgs e)
        {
            RuleInfo temporaryRule = new RuleInfo();
            // Cloned before the combobox is changed, so the sound number set here wins over the
            // one written by the combobox handler.
            temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
            // Checks the old flags in the clone to detect the moment audio is first switched on.
            if (Control_CheckBox_OnEventAudio.IsChecked == true || Control_CheckBox_OffEventAudio.IsChecked == true)
            {
                if (temporaryRule.IsOnEventAudio == false && temporaryRule.IsOffEventAudio == false)
                {
                    // Selecting a row raises AudioNoComboBox_SelectionChanged, which replaces the
                    // working copy; the assignment below overwrites it again with this clone.
                    Control_ComboBox_AudioNo.SelectedIndex = 0;
                    // First enabling picks sound 1.
                    temporaryRule.AudioNo = Control_ComboBox_AudioNo.SelectedIndex + 1;
                }
            }
            else
            {
                Control_ComboBox_AudioNo.SelectedIndex = -1;
                // Turning both audio flags off clears the sound number.
                temporaryRule.AudioNo = 0;
            }
            temporaryRule.IsOnEventAudio = (bool)Control_CheckBox_OnEventAudio.IsChecked;
            temporaryRule.IsOffEventAudio = (bool)Control_CheckBox_OffEventAudio.IsChecked;
            // Replaces the working copy, including any sound number set by the combobox handler.
            ruleInfoForPreview = temporaryRule;

            // ビデオ画像へルールパラメータ受け渡し
            if (VideoReceiveParam != null)
            {
                VideoReceiveParam.Invoke(temporaryRule);
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// 音声番号変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void AudioNoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes made while no rule is loaded, such as when the list is
            // rebound.
            if (ruleInfoForPreview != null)
            {
                // 元となるルール情報を切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
                // Index -1 (no selection) gives AudioNo 0.
                temporaryRule.AudioNo = Control_ComboBox_AudioNo.SelectedIndex + 1;
                ruleInfoForPreview = temporaryRule;

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(temporaryRule);
                }

                // SetSaveButton
                SetEnableRuleControl();
            }
        }

        /// <summary>
        /// 音声音量のテキスト変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void AudioVolumeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            int val = 0;
            // Non-numeric text becomes 0 before clamping.
            int.TryParse(Control_TextBox_AudioVolume.Text, out val);

            // 値に最大値、最小値制限をかける
            val = Math.Max(val, (int)Control_Slider_AudioVolume.Minimum);
            // Clamps to the slider range.
            val = Math.Min(val, (int)Control_Slider_AudioVolume.Maximum);

            // Only the text is normalised; in this class the rule's volume is set only by
            // AudioVolumeSlider_ValueChanged.
            Control_TextBox_AudioVolume.Text = val.ToString();
        }

        /// <summary>
        /// 音声音量スライダ変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void AudioVolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Whole values only, even when no rule is loaded.
            Control_Slider_AudioVolume.Value = (int)e.NewValue;

            if (ruleInfoForPreview != null)
            {
                // 元となるルール情報を切り離すためにクローンを作成
                RuleInfo temporaryRule = new RuleInfo();
                temporaryRule = (RuleInfo)ruleInfoForPreview.Clone();
                // Copies the slider value into the edited clone.
                temporaryRule.AudioVolume = (int)Control_Slider_AudioVolume.Value;
                ruleInfoForPreview = temporaryRule;

                // ビデオ画像へルールパラメータ受け渡し
                if (VideoReceiveParam != null)
                {
                    VideoReceiveParam.Invoke(temporaryRule);
                }

                // SetSaveButton
                SetEnableRuleControl();
            }
        }
        #endregion

        /// <summary>
        /// 入力値のチェック
        /// </summary>
        /// <param name="statusMessage">エラーメッセージ</param>
        /// <returns>正常なら<c>true</c>、それ以外は<c>false</c></returns>
        public bool IsInputValueOK(out string statusMessage)
        {
            // Stops at the first problem, so the message holds one warning.
            statusMessage = string.Empty;

            #region 名前、UTF8名が重複しない確認

            // Checks a fixed 15 slots, so the preview list must hold at least 15 entries.
            for (int cnt = 0; cnt < 15; cnt++)
            {
                for (int cntB = cnt + 1; cntB < 15; cntB++)
                {
                    // Only non-empty names count, so blank slots do not clash with each other.
                    if (ruleInfoListPreview[cnt].Name == ruleInfoListPreview[cntB].Name
                        && !string.IsNullOrEmpty(ruleInfoListPreview[cnt].Name)
                        && !string.IsNullOrEmpty(ruleInfoListPreview[cntB].Name))
                    {
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        // The label text without its colon is inserted into the warning.
                        statusMessage += string.Format((string)System.Windows.Application.Current.FindResource("Warning_DuplicateRuleName"), ((string)Control_Label_Name.Content).Replace(":", ""));
                        return false;
                    }
                }
            }

            for (int cnt = 0; cnt < 15; cnt++)
            {
                for (int cntB = cnt + 1; cntB < 15; cntB++)
                {
                    // UTF-8 names are checked the same way, in a separate pass.
                    if (ruleInfoListPreview[cnt].UTFName == ruleInfoListPreview[cntB].UTFName
                        && !string.IsNullOrEmpty(ruleInfoListPreview[cnt].UTFName)
                        && !string.IsNullOrEmpty(ruleInfoListPreview[cntB].UTFName))
                    {
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Warning_DuplicateRuleName"), ((string)Control_Label_UtfName.Content).Replace(":", ""));
                        return false;
                    }
                }
            }
            #endregion

            #region メールの確認
            // Mail counts only for rules with an event action; such a rule needs mail server info.
            for (int cnt = 0; cnt < 15; cnt++)
            {
                if (ruleInfoListPreview[cnt].IsOnEventAction
                    || ruleInfoListPreview[cnt].IsOffEventAction
                    || ruleInfoListPreview[cnt].IsContinuousMotionAction)
                {
                    if (ruleInfoListPreview[cnt].IsMailAction && mailServerInfo == string.Empty)
                    {
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Warning_Mail"));
                        return false;
                    }
                }
            }
            #endregion

            #region アップロードの確認
            // Upload counts only for rules with an event action; such a rule needs nonzero upload
            // info.
            for (int cnt = 0; cnt < 15; cnt++)
            {
                if (ruleInfoListPreview[cnt].IsOnEventAction
                    || ruleInfoListPreview[cnt].IsOffEventAction
                    || ruleInfoListPreview[cnt].IsContinuousMotionAction)
                {
                    if (ruleInfoListPreview[cnt].IsUploadAction && uploadInfo == 0)
                    {
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Warning_Upload"));
                        return false;
                    }
                }
            }
            #endregion

            //アラームサウンドの確認
            string comparisonFile = string.Empty;
            // Only rules with audio notification on are checked.
            for (int cnt = 0; cnt < 15; cnt++)
            {
                if (ruleInfoListPreview[cnt].IsOnEventAudio ||
                    ruleInfoListPreview[cnt].IsOffEventAudio)
                {
                    if (ruleInfoListPreview[cnt].AudioNo == 0)
                    {
                        // AudioNo 0 with audio on reads the first file name.
                        comparisonFile = audioFileName[ruleInfoListPreview[cnt].AudioNo];
                    }
                    else
                    {
                        // Other numbers are one-based: AudioNo 2 reads audioFileName[1].
                        comparisonFile = audioFileName[ruleInfoListPreview[cnt].AudioNo - 1];
                    }

                    // An empty file name means the chosen sound is not registered.
                    if (comparisonFile == string.Empty)
                    {
                        if (statusMessage.Length != 0)
                        {
                            statusMessage += "\n";
                        }
                        statusMessage += string.Format((string)Application.Current.FindResource("Warning_AudioFile"));
                        return false;
                    }
                }
            }

            // Every check passed.
            return true;
        }

        #region SetEnableRuleControl (ルールコントロールの活性制御)
        /// <summary>
        /// ルールコントロールの活性制御
        /// </summary>
        public void SetEnableRuleControl()
        {
            // While the owner is reloading, or during the first load, nothing is changed.
            bool isReloaded = false;
            if (IsReloaded != null)
            {
                isReloaded = IsReloaded.Invoke();
            }
            // 初回ロード又は再読込の時は以下の処理を行わない
            if (isFirstLoad || isReloaded)
            {
                return;
            }

            // ルール追加ボタン
            if (Control_ListView_Rule.Items.Count >= 15)
            {
                // At most 15 rules, matching the 15 slots IsInputValueOK checks.
                Control_Button_AddRule.IsEnabled = false;
            }
            else
            {
                Control_Button_AddRule.IsEnabled = true;
            }

            Boolean ruleValid = false;

            // Only whether a row is selected and its label matter here; the rule data itself is
            // not read.
            ListViewData ruleInfo = (ListViewData)Control_ListView_Rule.SelectedItem;

            // ルールが選択されていないとき
            if (ruleInfo == null)
            {
                // Without a selection the rule controls are disabled and ruleValid stays false.
                Control_Button_DeleteRule.IsEnabled = false;
                Control_Grid_RuleNo.IsEnabled = false;
                Control_Grid_RuleType.IsEnabled = false;
                Control_Grid_Active.IsEnabled = false;
                ruleValid = false;
            }
            else
            {
                Control_Button_DeleteRule.IsEnabled = true;
                Control_Grid_RuleNo.IsEnabled = true;
                Control_Grid_RuleType.IsEnabled = true;
                Control_Grid_Active.IsEnabled = true;

                // 表示するルールが有効かどうか
                try
                {
                    // Validity comes from the row label, which the Valid handlers update before
                    // calling this method.
                    if (ruleInfo.Active == (string)Application.Current.FindResource("Other_ValidLabel"))
                    {
                        ruleValid = true;
                    }
                    else
                    {
                        ruleValid = false;
                    }
                }
                catch
                {
                    ;
                }
            }

            // 検知設定コントロール
            Control_TabItem_DetectSetting.IsEnabled = true;
            Control_Grid_Name.IsEnabled = ruleValid;
            Control_Grid_UtfName.IsEnabled = ruleValid;
            Control_Grid_DrawingMode.IsEnabled = ruleValid;
            // With the newer parameter set, type 4 rules keep their drawing mode fixed; this only
            // applies while IsCamTypeFix is assigned.
            if (IsCamTypeFix != null
                    && ruleInfoForPreview != null
                    && PseudoParameter.isSupportNewParam
                    && ruleInfoForPreview.RuleType == 4)
            {
                // カメラ情報変更検知は描画モードを変更不可にする
                Control_Grid_DrawingMode.IsEnabled = false;
            }
            // Every parameter grid follows the rule's validity.
            Control_Grid_Color.IsEnabled = ruleValid;
            Control_Grid_ObjectSize.IsEnabled = ruleValid;
            Control_Grid_DetectTime.IsEnabled = ruleValid;
            Control_Grid_RegionCovered.IsEnabled = ruleValid;

            // アクションコントロール
            Control_TabItem_ActionSetting.IsEnabled = true;
            Control_CheckBox_OnEventAction.IsEnabled = ruleValid;
            Control_CheckBox_OffEventAction.IsEnabled = ruleValid;
            Control_CheckBox_ContinuousMotionAction.IsEnabled = ruleValid;
            Control_CheckBox_OnEventAudio.IsEnabled = ruleValid;
            Control_CheckBox_OffEventAudio.IsEnabled = ruleValid;
            // Mail, upload and audio controls have their own rules; they read checkbox states that
            // are already up to date.
            SetEnableActionSetting();
            SetEnableAudioSetting();

            // Updates the Save button last, after the controls reflect the current rule.
            SetEnableSaveButton();

            // コンテキストメニューの制御
            if (SetEnableContextMenu != null)
            {
                // Updates the context menu after every control state change.
                SetEnableContextMenu.Invoke();
            }
        }
        #endregion

        #region SetEnableSaveButton (セーブボタン有効化)

        /// <summary>
        /// セーブボタンの有効化
        /// </summary>
        public void SetEnableSaveButton()
        {
            // Same skip as SetEnableRuleControl during loads.
            bool isReloaded = false;
            if (IsReloaded != null)
            {
                isReloaded = IsReloaded.Invoke();
            }
            // 初回ロード又は再読込の時は以下の処理を行わない
            if (isFirstLoad || isReloaded)
            {
                return;
            }

            bool saveFlag = false;
            // The current preset choice is 0 when no preset is specified, otherwise
            // SelectedPreset.
            int nowSpecifiedPreset = -1;

            if (Control_CheckBox_SpecifiedPreset.IsChecked == false)
            {
                nowSpecifiedPreset = 0;
            }
            else
            {
                nowSpecifiedPreset = SelectedPreset;
            }

            // Example: protocol 3 saved and preset 5 selected gives 5 != 3, so Save is enabled;
            // the margin mode -2 never counts as a change.
            if (presetProtocol != -2 && presetProtocol != nowSpecifiedPreset)
            {
                saveFlag = true;
            }

            // 設定中のルール情報をプレビューリストに反映
            if (ruleInfoForPreview != null)
            {
                // Every caller of this method also commits the working copy to its slot as a
                // clone.
                ruleInfoListPreview[ruleInfoForPreview.RuleNo - 1] = (RuleInfo)ruleInfoForPreview.Clone();
            }
            // 保存済みのルール情報との差分を比較
            if (DiffRuleList() != 0)
            {
                // Any changed slot enables Save.
                saveFlag = true;
            }

            if (SetMainPageControlEnable != null)
            {
                // Read stays enabled; only Save depends on the result.
                SetMainPageControlEnable.Invoke(true, saveFlag);
            }

        }

        /// <summary>
        /// ルール情報の差分比較
        /// </summary>
        /// <returns>ルール種別なしのルールに差異があった場合は1、それ以外のルールに差異があった場合は2、
        /// 差異がない場合は0</returns>
        public int DiffRuleList()
        {
            // Counts changed slots whose baseline rule is empty (new rules); the other counter
            // holds changed slots with a saved rule.
            int paramDiffCount = 0;
            int noRuleDiffCount = 0;
            // Compares by index up to the baseline count, so the preview list must be at least as
            // long.
            for (int cnt = 0; cnt < ruleInfoList.Count; cnt++)
            {
                if (DiffRuleInfo(ruleInfoList[cnt], ruleInfoListPreview[cnt]))
                {
                    // Marks the slot as changed; this method never clears the flag, SaveCompleted
                    // does.
                    ruleInfoListPreview[cnt].IsDiff = true;

                    // NoRuleとそれ以外を分類する
                    if (ruleInfoList[cnt].RuleType == 0)
                    {
                        paramDiffCount++;
                    }
                    else
                    {
                        noRuleDiffCount++;
                    }
                }
            }

            if (paramDiffCount > 0)
            {
                // A new rule takes precedence: 1 when any changed slot was empty in the baseline.
                return 1;
            }
            else if (noRuleDiffCount > 0)
            {
                // 2 when only saved rules changed.
                return 2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 変更前と変更後のルール情報の内容が同じかを判定する
        /// </summary>
        /// <param name="beforeRuleInfo">変更前のルール情報</param>
        /// <param name="afterRuleInfo">変更後のルール情報</param>
        /// <returns>内容が異なっていた場合は<c>true</c>、
        /// 同じ場合は<c>false</c></returns>
        private bool DiffRuleInfo(RuleInfo beforeRuleInfo, RuleInfo afterRuleInfo)
        {
            // Only zero versus nonzero matters to the result.
            int diff = 0;

            // ルール状態
            if (beforeRuleInfo.IsActive != afterRuleInfo.IsActive)
            {
                diff++;
            }

            // ルール名称
            if (beforeRuleInfo.Name != afterRuleInfo.Name)
            {
                diff++;
            }

            // Side effect: an active rule with an empty name sets nameNullChk. Name must not be
            // null for an active rule, and this class only ever sets the flag to true.
            if (afterRuleInfo.IsActive && afterRuleInfo.Name.Length <= 0)
            {
                nameNullChk = true;
            }

            // ルールUTF8
            if (beforeRuleInfo.UTFName != afterRuleInfo.UTFName)
            {
                diff++;
            }

            // 描画モード
            if (beforeRuleInfo.SettingToolInfo != afterRuleInfo.SettingToolInfo)
            {
                diff++;
            }

            // 色
            if (beforeRuleInfo.RuleColor != afterRuleInfo.RuleColor)
            {
                diff++;
            }

            // 物体の大きさ
            if (beforeRuleInfo.SizeMin != afterRuleInfo.SizeMin)
            {
                diff++;
            }

            // 継続検知時間
            if (beforeRuleInfo.AgeMin != afterRuleInfo.AgeMin)
            {
                diff++;
            }

            // 領域の割合率
            if (beforeRuleInfo.RegionCoveredMin != afterRuleInfo.RegionCoveredMin)
            {
                diff++;
            }

            // ヒットカウント率
            if (beforeRuleInfo.HitcountRatioMin != afterRuleInfo.HitcountRatioMin)
            {
                diff++;
            }

            // 物体が占める割合率
            if (beforeRuleInfo.ObjectCoveredMin != afterRuleInfo.ObjectCoveredMin)
            {
                diff++;
            }

            // 隠れ度合い,重なり度合い
            if (beforeRuleInfo.OverRapSizeMin != afterRuleInfo.OverRapSizeMin)
            {
                diff++;
            }

            // 描画領域
            if (beforeRuleInfo.PolyXy != afterRuleInfo.PolyXy)
            {
                // Different arrays with equal points count as unchanged; a null on one side or a
                // different point count counts as a change.
                if ((beforeRuleInfo.PolyXy == null || afterRuleInfo.PolyXy == null)
                    || (beforeRuleInfo.PolyXy.Count() != afterRuleInfo.PolyXy.Count()))
                {
                    diff++;
                }
                else
                {
                    for (int i = 0; i < beforeRuleInfo.PolyXy.Count(); i++)
                    {
                        // Counts each differing point.
                        if (beforeRuleInfo.PolyXy[i] != afterRuleInfo.PolyXy[i])
                        {
                            diff++;
                        }
                    }
                }
            }

            // Side effect: a rule with a type but no region sets regionNullChk; like nameNullChk,
            // it is only ever set to true here.
            if (afterRuleInfo.Region == null && afterRuleInfo.RuleType != 0)
            {
                regionNullChk = true;
            }

            //イベント通知グループ
            //通知 On
            if (beforeRuleInfo.IsOnEventAction != afterRuleInfo.IsOnEventAction)
            {
                diff++;
            }

            // 通知 Off
            if (beforeRuleInfo.IsOffEventAction != afterRuleInfo.IsOffEventAction)
            {
                diff++;
            }

            // 連続動体検知
            if (beforeRuleInfo.IsContinuousMotionAction != afterRuleInfo.IsContinuousMotionAction)
            {
                diff++;
            }

            // メール送信
            if (beforeRuleInfo.IsMailAction != afterRuleInfo.IsMailAction)
            {
                diff++;
            }

            // アップロード
            if (beforeRuleInfo.IsUploadAction != afterRuleInfo.IsUploadAction)
            {
                diff++;
            }

            // 音声通知 On
            if (beforeRuleInfo.IsOnEventAudio != afterRuleInfo.IsOnEventAudio)
            {
                diff++;
            }

            // 音声通知 Off
            if (beforeRuleInfo.IsOffEventAudio != afterRuleInfo.IsOffEventAudio)
            {
                diff++;
            }

            // 音声番号
            if (beforeRuleInfo.AudioNo != afterRuleInfo.AudioNo)
            {
                diff++;
            }

            // 音声音量
            if (beforeRuleInfo.AudioVolume != afterRuleInfo.AudioVolume)
            {
                diff++;
            }

            // 音声音量
            if (beforeRuleInfo.AudioVolume != afterRuleInfo.AudioVolume)
            {
                diff++;
            }
            // 非表示/表示
            if (beforeRuleInfo.Priority != afterRuleInfo.Priority)
            {
                // Priority changes count, so the priority fix in RuleInvalidCheck is treated as an
                // edit.
                diff++;
            }
            // 最大値
            if (beforeRuleInfo.RegionCoveredMax != afterRuleInfo.RegionCoveredMax)
            {
                // The fixed maxima from RuleInvalidCheck count as edits when the saved values
                // differ.
                diff++;
            }
            if (beforeRuleInfo.ObjectCoveredMax != afterRuleInfo.ObjectCoveredMax)
            {
                diff++;
            }
            if (beforeRuleInfo.SizeMax != afterRuleInfo.SizeMax)
            {
                diff++;
            }
            if (beforeRuleInfo.AgeMax != afterRuleInfo.AgeMax)
            {
                diff++;
            }
            if (beforeRuleInfo.HitcountRatioMax != afterRuleInfo.HitcountRatioMax)
            {
                diff++;
            }
            if (beforeRuleInfo.OverRapSizeMax != afterRuleInfo.OverRapSizeMax)
            {
                diff++;
            }

            // Fopft is compared only when IsCamTypeFix is assigned and the newer parameter set is
            // supported.
            if (IsCamTypeFix != null && PseudoParameter.isSupportNewParam && beforeRuleInfo.Fopft != afterRuleInfo.Fopft)
            {
                diff++;
            }

            // 差異あり
            if (diff != 0)
            {
                // Any difference makes the rule count as changed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存完了時の処理
        /// </summary>
        public void SaveCompleted()
        {
            // 現在の状態を保存
            presetProtocol = SelectedPreset;

            // ルール情報渡し
            for (int cnt = 0; cnt < ruleInfoListPreview.Count; cnt++)
            {
                // Clears the change markers set by DiffRuleList.
                ruleInfoListPreview[cnt].IsDiff = false;
            }
            // The new baseline holds the same objects as the preview list, not copies; the editing
            // paths replace preview slots with new clones, which leaves the shared objects holding
            // the saved state.
            ruleInfoList = new List<RuleInfo>(ruleInfoListPreview);
        }

        /// <summary>
        /// アクション設定活性化
        /// </summary>
        public void SetEnableActionSetting()
        {
            // Mail and upload are enabled only with a selected row, at least one event action
            // checked and the rule valid.
            bool isEnable = false;

            ListViewData ruleInfo = (ListViewData)Control_ListView_Rule.SelectedItem;

            // ルールが選択されていないとき
            if (ruleInfo == null)
            {
                isEnable = false;
            }
            else if (Control_CheckBox_OnEventAction.IsChecked == true
                || Control_CheckBox_OffEventAction.IsChecked == true
                || Control_CheckBox_ContinuousMotionAction.IsChecked == true)
            {
                // An invalid rule keeps mail and upload disabled.
                if ((bool)Control_CheckBox_Valid.IsChecked == true)
                {
                    isEnable = true;
                }
            }

            // Both follow the same condition.
            Control_CheckBox_Mail.IsEnabled = isEnable;
            Control_CheckBox_Upload.IsEnabled = isEnable;
        }

        /// <summary>
        /// 音声設定活性化
        /// </summary>
        public void SetEnableAudioSetting()
        {
            // Sound choice and volume are enabled only with a selected row, an audio flag checked
            // and the rule valid.
            bool isEnable = false;

            ListViewData ruleInfo = (ListViewData)Control_ListView_Rule.SelectedItem;

            // ルールが選択されていないとき
            if (ruleInfo == null)
            {
                isEnable = false;
            }
            else if (Control_CheckBox_OnEventAudio.IsChecked == true
                || Control_CheckBox_OffEventAudio.IsChecked == true)
            {
                if ((bool)Control_CheckBox_Valid.IsChecked == true)
                {
                    isEnable = true;
                }
            }

            // Both follow the same condition.
            Control_Grid_AudioNo.IsEnabled = isEnable;
            Control_Grid_AudioVolume.IsEnabled = isEnable;
        }

        /// <summary>
        /// 保存済みの検知情報を渡す
        /// </summary>
        /// <returns>検知情報リスト</returns>
        public List<RuleInfo> GetParamList()
        {
            // Returns the live baseline, not a copy.
            return ruleInfoList;
        }

        /// <summary>
        /// 編集中の検知情報を渡す
        /// </summary>
        /// <returns>検知情報プレビューリスト</returns>
        public List<RuleInfo> GetParamListPreview()
        {
            // 全ての保存用データを渡す
            List<RuleInfo> ret = new List<RuleInfo>(ruleInfoListPreview);
            // A new list over the same RuleInfo objects, so changing the list leaves this
            // control's list alone but changing an entry does not.
            return ret;
        }

        /// <summary>
        /// プレビューで現在表示している検知情報を渡す
        /// </summary>
        /// <returns>検知情報を複製したデータ</returns>
        public RuleInfo GetParamForPreview()
        {
            // Requires a working copy; with none selected the clone call fails.
            return (RuleInfo)ruleInfoForPreview.Clone();
        }

        /// <summary>
        /// 現在選択中のルールのインデックスを返す
        /// </summary>
        /// <returns>選択しているルールのインデックス(0始まり)　
        ///     ルールを選択していない場合は-1</returns>
        public int GetSelectRuleNo()
        {
            var selectedItem = (ListViewData)Control_ListView_Rule.SelectedItem;
            if (selectedItem != null)
            {
                // Zero-based, so it also indexes ruleInfoList and ruleInfoListPreview directly.
                return selectedItem.No - 1;
            }
            else
            {
                // -1 when no row is selected.
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// ルールリスト並び順変更
        /// </summary>
        private void ListViewRuleSort()
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            string sortKey = "No";
            // Clears older sort settings so only the rule number orders the rows.
            Control_ListView_Rule.Items.SortDescriptions.Clear();

            Control_ListView_Rule.Items.SortDescriptions.Add(new SortDescription(sortKey, direction));
            // Applies the sort at once.
            Control_ListView_Rule.Items.Refresh();
            // Keeps the selected row visible after reordering.
            Control_ListView_Rule.ScrollIntoView(Control_ListView_Rule.SelectedItem);
        }

        #region ルール情報受け取り
        /// <summary>
        /// ルール情報受け取り
        /// </summary>
        /// <param name="param">ルール情報</param>
        public void RuleReceiveParam(RuleInfo param)
        {
            // Null drops the working copy, so later handlers see no rule.
            if (param == null)
            {
                ruleInfoForPreview = null;
            }
            else
            {
                // Stores a clone, so later edits here do not change the caller's object.
                ruleInfoForPreview = (RuleInfo)param.Clone();
            }

            // SetSaveButton
            SetEnableRuleControl();
        }

        /// <summary>
        /// ルール情報リスト受け取り
        /// </summary>
        /// <param name="param">ルール情報リスト</param>
        public void RuleReceiveParamList(List<RuleInfo> param)
        {
            if (param == null)
            {
                // Null drops the whole preview list.
                ruleInfoListPreview = null;
            }
            else
            {
                // Copies into existing slots, so the given list must not be longer than the
                // current preview list.
                for (int cnt = 0; cnt < param.Count; cnt++)
                {
                    ruleInfoListPreview[cnt] = (RuleInfo)param[cnt].Clone();
                }
            }
        }

        /// <summary>
        /// 指定プリセットに関する注意を表示する
        /// </summary>
        /// <returns>注意を表示した場合は<c>true</c>、
        /// 注意を表示しない場合は<c>false</c></returns>
        public bool ShowDialogSpecifiedPreset()
        {
            // True when a warning was shown.
            bool flag = false;

            string message = string.Empty;

            // ①プリセットがセットされていない
            if (isShowDialogSpecifiedPresetFlg)
            {
                // The flag is consumed once, so each pending warning is shown at most once.
                isShowDialogSpecifiedPresetFlg = false;

                // 1. プリセット0
                if (presetProtocol == 0)
                {
                    // Protocol 0: the plain no-preset message.
                    IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                        IntelligentSettingToolMessageBox.MessageCode.Information_NoPreset, null);
                }
                // 2. プリセット0以外
                else
                {
                    // Other protocols: the formatted no-preset text, with a line break as its
                    // argument, is embedded in the camera position message.
                    message = string.Format((string)Application.Current.FindResource("Information_NoPreset"), "\n");
                    IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                        IntelligentSettingToolMessageBox.MessageCode.Information_NoSetCameraPosition, message);
                }

                // カメラの画面固定解除
                CameraFixed(false);

                // After the warning the preset is reset to none.
                Control_CheckBox_SpecifiedPreset.IsChecked = false;
                // Index -1 leaves the combobox empty; the resulting selection change cannot move
                // the camera, since ControlPreset needs an index of at least 0.
                Control_ComboBox_HomePreset.SelectedIndex = -1;

                if (IsControled != null)
                {
                    // Re-applies the preset enable state after the reset.
                    SetEnablePreset(IsControled.Invoke());
                }

                flag = true;
            }
            // ②プリセット情報無し
            else if (!isLostPresetFlg)
            {
                // A lost preset shows the same camera position warning, but the checkbox and
                // combobox are left as they are.
                message = string.Format((string)Application.Current.FindResource("Information_NoPreset"), "\n");
                IntelligentSettingToolMessageBox.ShowMessage(MsgBoxEx,
                    IntelligentSettingToolMessageBox.MessageCode.Information_NoSetCameraPosition, message);
                // カメラの画面固定解除
                CameraFixed(false);
                // Re-applies the preset enable state.
                if (IsControled != null)
                {
                    SetEnablePreset(IsControled.Invoke());
                }
                // A warning was shown.
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// カメラ情報の取得 
        /// </summary>
        public void GetCameraRuleInfoToCreateRegion()
        {
            // Lets the owner fetch camera rule data before the drawing mode is synced.
            if (GetCameraRuleInfo != null)
            {
                GetCameraRuleInfo();
            }

            // 領域設定の取得
            if (ruleInfoForPreview != null)
            {
                // Syncs the radio buttons with the working copy; the resulting Include*Checked
                // events return at once because the mode already matches.
                if (ruleInfoForPreview.SettingToolInfo % 2 == 0)
                {
                    Control_RadioButton_Rect.IsChecked = true;
                    // Clear only applies to polygons.
                    Control_Button_Clear.IsEnabled = false;
                }
                else
                {
                    // 多角形
                    Control_RadioButton_Polygon.IsChecked = true;

                    if (RegionClearButtonCheck != null)
                    {
                        // The owner decides whether a polygon has something to clear.
                        Control_Button_Clear.IsEnabled = RegionClearButtonCheck.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// マウスホイールによるプリセット変更を防ぐ
        /// </summary>
        private void Control_ComboBox_HomePreset_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Records the row before the wheel changes it; the selection handler restores that
            // row.
            isPresetMouseWheel = true;
            // Captured in Preview, before the combobox applies the wheel change.
            MouseWheelPresetNo = Control_ComboBox_HomePreset.SelectedIndex;
        }

        /// <summary>
        /// マウスクリックによるプリセット変更を許可する
        /// </summary>
        private void Control_ComboBox_HomePreset_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse click is a deliberate choice, so the wheel guard is removed.
            isPresetMouseWheel = false;
            // Resets the saved row.
            MouseWheelPresetNo = 0;
        }

        /// <summary>
        /// 矢印キーによるプリセット変更を防ぐ
        /// </summary>
        private void Control_ComboBox_HomePreset_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Non-arrow keys pass through normally.
            if (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down)
            {
                return;
            }

            // Marking the arrow keys handled stops them from changing the preset.
            e.Handled = true;
            // Clears any pending wheel guard.
            isPresetMouseWheel = false;
            MouseWheelPresetNo = 0;
        }

        /// <summary>
        /// 通信完了時のデリゲート
        /// </summary>
        private delegate void CommunicationCompleted();

        /// <summary>
        /// カメラ情報取得パラメータ
        /// </summary>
        private enum CameraInfoParameter : int
        {
            /// <summary>
            /// s.control
            /// </summary>
            ControlRight = 0,
        }

        /// <summary>
        /// フォーカスモード定数
        /// </summary>
        private enum FocusMode : int
        {
            /// <summary>
            /// 自動。
            /// </summary>
            Auto = 0,
            /// <summary>
            /// 固定焦点(遠景)。
            /// </summary>
            Infinity = 1,
            /// <summary>
            /// 固定焦点(近接)。
            /// </summary>
            Dome = 2,
            /// <summary>
            /// 固定焦点(手動)。
            /// </summary>
            Manual = 3
        }

        /// <summary>
        /// ホワイトバランス定数
        /// </summary>
        private enum WhiteBalanceMode : int
        {
            /// <summary>
            /// オート。
            /// </summary>
            Auto = 0,
            /// <summary>
            /// WvHttpオート。
            /// </summary>
            WvhttpAuto = 1,
            /// <summary>
            /// マニュアル。
            /// </summary>
            Manual = 2,
            /// <summary>
            /// ライト蛍光灯１。
            /// </summary>
            FluorescentL = 3,
            /// <summary>
            /// ライト蛍光灯２。
            /// </summary>
            FluorescentH = 4,
            /// <summary>
            /// ライト蛍光灯３。
            /// </summary>
            FluorescentW = 5,
            /// <summary>
            /// ソーダ灯。
            /// </summary>
            Sodium = 6,
            /// <summary>
            /// ハロゲン灯。
            /// </summary>
            Halogen = 7,
            /// <summary>
            /// 水銀灯。
            /// </summary>
            Mercury = 8,
        }

        /// <summary>
        /// カーソル設定
        /// </summary>
        private delegate void SetCursorArrowDelegate(Cursor cursor);

        /// <summary>
        /// プリセット位置マージンの取得
        /// </summary>
        public delegate bool PresetPosMarginDelegate();

        /// <summary>
        /// プリセットチェックボックス指定チェック
        /// </summary>
        private delegate void SetCheckSpecifiedPresetCheckBoxDelegate(bool isEnable);
        #endregion
    }
}
