/*
 * Displays camera video frames in a WPF user control and turns mouse presses and drags on the
 * picture into camera control requests, while its context menu mirrors and drives viewer-wide
 * options. Camera state arrives through public notification methods, which update private fields
 * and then rebuild menu enablement and the cursor through SetControlStatus, run on the UI thread
 * with Dispatcher.Invoke. Which path a press takes depends on cropMode, isEnabledPTZ and
 * CurrentOperationMode: a click centres the camera, a vector drag sends pan/tilt speeds from a
 * repeating 100 ms timer, and a box zoom sends one centring-and-zoom parameter from a 10 ms timer.
 * Requests to the rest of the viewer leave through the public delegate fields and events, and any
 * that are unassigned are skipped. The drag handlers are attached only while isDragging is true,
 * so that setter and isCameraControlTypeNormal together hold the state of any mouse operation in
 * progress.
 */
namespace Selnevel.AdminTool.AdminViewer.Control
{
    #region using句
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Selnevel.AdminTool.AdminViewer.Network.WVHttp;
    using Selnevel.AdminTool.AdminViewer.Tool;
    using System.Windows.Media.Animation;
    using Selnevel.Common.NetWork.WVHttp;
    using Selnevel.Common.Control;
    using Selnevel.Common.Tools;
    #endregion

    /// <summary>
    /// VideoControl.xaml の相互作用ロジック
    /// </summary>
    public partial class VideoControl : UserControl
    {
        #region パブリックフィールド
        /// <summary>濃い青色</summary>
        public static SolidColorBrush COLOR_BLUE = new SolidColorBrush(new Color() { A = 255, R = 0x00, G = 0xCC, B = 0xFF });
        /// <summary>黒色</summary>
        public static SolidColorBrush COLOR_BLACK = new SolidColorBrush(new Color() { A = 255, R = 0x00, G = 0x00, B = 0x00 });
        #endregion

        #region 定数定義

        #region メニューのチェック状態管理用定数
        /// <summary>
        /// パノラマ表示状態
        /// </summary>
        public static readonly DependencyProperty IsOpenPanoramaProperty =
            DependencyProperty.Register("IsOpenPanorama",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// パノラマの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledPanoramaProperty =
            DependencyProperty.Register("IsEnabledPanorama",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// デジタルPTZモードの状態
        /// </summary>
        public static readonly DependencyProperty IsDigitalPTZModeProperty =
            DependencyProperty.Register("IsDigitalPTZMode",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// デジタルPTZモードの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledDigitalPTZModeProperty =
            DependencyProperty.Register("IsEnabledDigitalPTZMode",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// ビューワーPTZモードの状態
        /// </summary>
        public static readonly DependencyProperty IsViewerPTZModeProperty =
            DependencyProperty.Register("IsViewerPTZMode",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// ビューワーPTZモードの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledViewerPTZModeProperty =
            DependencyProperty.Register("IsEnabledViewerPTZMode",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// カメラコントロールの表示状態
        /// </summary>
        public static readonly DependencyProperty IsOpenCameraControlProperty =
            DependencyProperty.Register("IsOpenCameraControl",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// カメラコントロールの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledCameraControlProperty =
            DependencyProperty.Register("IsEnabledCameraControl",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// パンチルトスライダーの表示状態
        /// </summary>
        public static readonly DependencyProperty IsOpenPanTiltSliderProperty =
            DependencyProperty.Register("IsOpenPanTiltSlider",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// アドメンコントロールの表示状態
        /// </summary>
        public static readonly DependencyProperty IsOpenAdminControlProperty =
            DependencyProperty.Register("IsOpenAdminControl",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// アドメンコントロールの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledAdminControlProperty =
            DependencyProperty.Register("IsEnabledAdminControl",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// 受信画像サイズ
        /// </summary>
        public static readonly DependencyProperty ReceiveImageSizeProperty =
            DependencyProperty.Register("ReceiveImageSize",
                                         typeof(Size), typeof(VideoControl),
                                         new PropertyMetadata(new Size(0, 0)));


        /// <summary>
        /// 音声受信状態
        /// </summary>
        public static readonly DependencyProperty IsOpenRecvAudioProperty =
            DependencyProperty.Register("IsOpenRecvAudio",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// 音声受信の使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledRecvAudioProperty =
            DependencyProperty.Register("IsEnabledRecvAudio",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// 音声送信状態
        /// </summary>
        public static readonly DependencyProperty IsOpenSendAudioProperty =
            DependencyProperty.Register("IsOpenSendAudio",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// 音声送信の使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledSendAudioProperty =
            DependencyProperty.Register("IsEnabledSendAudio",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));



        /// <summary>
        /// 受信画像サイズ変更の使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledReceiveImageSizeProperty =
            DependencyProperty.Register("IsEnabledReceiveImageSize",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// イベントの表示状態
        /// </summary>
        public static readonly DependencyProperty IsOpenEventProperty =
            DependencyProperty.Register("IsOpenEvent",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));

        /// <summary>
        /// イベントの使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledEventProperty =
            DependencyProperty.Register("IsEnabledEvent",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// ノーマルモードへ戻る使用可能状態
        /// </summary>
        public static DependencyProperty IsEnabledChenageNormalModeProperty =
            DependencyProperty.Register("IsEnabledChenageNormalMode",
                                         typeof(bool), typeof(VideoControl),
                                         new PropertyMetadata(true));


        /// <summary>
        /// フルスクリーン状態(null=全てのメニューを非表示)
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty =
            DependencyProperty.Register("IsFullScreenMode",
                                         typeof(bool?),
                                         typeof(VideoControl),
                                         new PropertyMetadata(false));
        #endregion

        #region ドラッグ状態開始判定の閾値
        /// <summary>Y座標、X座標のドラッグ状態開始判定の閾値</summary>
        private const int DRAG_THRESHOLD_VALUE = 5;
        #endregion

        /// <summary>手動プリセットメニューアイテムの幅</summary>
        private const int PRESET_MENUITEM_WIDTH = 376;

        /// <summary>プリセットが登録されている数がこの値より大きかったらスクロールバー掲示</summary>
        private const int NUMBER_OF_PRESETS_TO_ENABLE_SCROLL_BAR = 20;

        /// <summary>プリセットの登録が多い場合のメニューの高さ</summary>
        private const int HEIGHT_OF_MENU_MAX_PRESETS_REGISTERED = 482;

        #region タイマーの割り込み間隔
        /// <summary>ドラッグ時の状態更新タイマー割り込み間隔(ms)</summary>
        private const int UPDATE_VECTOR_DRAG_STATE_TIMER_INTERVAL = 100;

        /// <summary>ボックスズーム時の状態更新タイマー割り込み間隔(ms)</summary>
        private const int UPDATE_BOXZOOM_STATE_TIMER_INTERVAL = 10;
        #endregion

        #region 座標計算用の値
        /// <summary>半分にするための除数(整数演算用)</summary>
        private const int TWO = 2;

        /// <summary>画面中心を求めるための除数</summary>
        private const double DEVIDE_VALUE = 2.0;

        /// <summary>操作量(%)とピクセルの換算値</summary>
        private const double JOYSTICK_PER_TO_PIXELS = 100.0;

        /// <summary>ベクトルドラッグの遊び角度の基準値</summary>
        private const double BEGINNING_ANGLE_CAN_DRAG = 5.0;

        /// <summary>デジタルPTZでのクリック移動量の最大値</summary>
        private const double DEFAULT_MOVABLE_VALUE = 100.0;

        /// <summary>ボックスズーム表示領域の最小幅</summary>
        private const double BOXZOOM_VISIBLEAREA_MIN_WIDTH = 5.0;

        /// <summary>ボックスズーム表示領域の最小高さ</summary>
        private const double BOXZOOM_VISIBLEAREA_MIN_HEIGHT = 5.0;

        /// <summary>角度(度)からパン・チルト値への換算値</summary>
        private const int TO_PT = 100;
        #endregion

        #endregion

        #region ディレゲート
        /// <summary>操作状態切替通知</summary>
        public delegate void ChangeControlStateDelegate(bool isControl);
        /// <summary>ビデオ操作権取得要求</summary>
        public delegate bool ClaimControlRightDelegate();
        /// <summary>ビデオ操作権開放要求</summary>
        public delegate bool YieldControlRightDelegate();
        /// <summary>カメラ制御失敗通知</summary>
        public delegate void FailControlCameraDelegate(StatusMessageControl.StatusMessageCode statusMessageCode, AdminViewerMessageBox.MessageCode messageCode);

        /// <summary>操作モード切替通知</summary>
        public VideoControl.ChangeControlStateDelegate ChangeControlState;
        /// <summary>受信画像サイズ変更要求通知</summary>
        public MainPage.ChangeReceiveJpegImageSizeDelegate ChangeReceiveJpegImageSize;
        /// <summary>H264受信画像サイズ変更要求通知</summary>
        public MainPage.ChangeReceiveH264ImageSizeDelegate ChangeReceiveH264ImageSize;
        /// <summary>ビデオ操作権取得要求通知</summary>
        public VideoControl.ClaimControlRightDelegate ClaimControlRight;
        /// <summary>ビデオ操作権開放要求通知</summary>
        public VideoControl.YieldControlRightDelegate YieldControlRight;
        /// <summary>カメラ制御通知（全般用）</summary>
        public MainPage.ControlCameraDelegate ControlCamera;
        /// <summary>カメラ制御通知（ベクトルドラッグ、ボックスズーム用）</summary>
        public MainPage.ControlCameraDelegate ControlCameraForPTZControl;
        /// <summary>カメラエラー通知</summary>
        public VideoControl.FailControlCameraDelegate FailControlCamera;
        /// <summary>トリミング座標設定通知</summary>
        public ViewerPTZControl.SetTrimCoordinatesDelegate SetTrimCoordinates;
        #endregion

        #region 列挙型
        /// <summary>
        /// 操作モード
        /// </summary>
        public enum OperationMode
        {
            /// <summary>ベクトルドラッグ</summary>
            VectorDrag,
            /// <summary>ボックスズーム</summary>
            BoxZoom,
        }
        #endregion

        #region プロパティ

        #region コントロール有効/無効
        /// <summary>
        /// コントロールの有効/無効を設定する
        /// </summary>
        public new bool IsEnabled
        {
            // Hides the base IsEnabled with a write-only property, so writing it both sets
            // base.IsEnabled and switches between the live picture and the disconnect image.
            set
            {
                // The assignment inside the condition stores value into base.IsEnabled and then
                // tests that same value, so the first branch runs exactly when the control is
                // being enabled.
                if (base.IsEnabled = value)
                {
                    // On enabling, the previous frame is dropped, so nothing stale is shown until
                    // the next Source or BmpSource write arrives.
                    this.Control_Image_Video.Source = null;
                    this.Control_Image_DisconnectImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Disabling shows the disconnect image and leaves Control_Image_Video.Source
                    // as it was.
                    this.Control_Image_DisconnectImage.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        /// <summary>
        /// 画面クリックイベント許可
        /// </summary>
        public bool IsScreenClickEvent
        {
            // Settable from outside only. The left-button-down handler reads it, and false makes
            // that handler ignore every press; CloseCameraProcess sets it back to true.
            private get;
            set;
        }

        /// <summary>
        /// H.264使用フラグ
        /// </summary>
        public bool IsEnableH264 
        {
            // Decides whether the two H.264 size items may be shown. ChangeH264StatusCompleted
            // sets it, and the constructor and CloseCameraProcess clear it.
            private get;
            set; 
        }

        /// <summary>
        /// JPEGの受信フラグ
        /// </summary>
        public bool IsReceiveJpeg
        {
            // Wraps the isReceiveJpeg field, which ChangeSessionCompleted and
            // ChangeDigitalPTZState also write directly. The ReceiveImageSize setter moves
            // checkmarks only while this is true.
            set
            {
                isReceiveJpeg = value;
            }
            private get
            {
                return isReceiveJpeg;
            }
        }

        /// <summary>
        /// 現在選択中の受信画像サイズ指定(jpg(3) + h264(2))
        /// </summary>
        private int selectedReceiveImageIndex
        {
            // Gives the checked receive-size item as a position in menu order: 0 to 2 are the JPEG
            // small, middle and large items, and 3 and 4 are the two H.264 items.
            // ChangeDigitalPTZState saves this position on entry and maps it back to an H.264 list
            // entry on exit.
            get
            {
                // The array order defines what each index means, and it must match the array built
                // in the ReceiveImageSize setter.
                MenuItem[] imageSizeMenuItemList = {
                    this.Control_MenuItem_ReceiveJpegImageSizeSmall,
                    this.Control_MenuItem_ReceiveJpegImageSizeMiddle,
                    this.Control_MenuItem_ReceiveJpegImageSizeLarge,
                    this.Control_MenuItem_ReceiveH264Image_1,
                    this.Control_MenuItem_ReceiveH264Image_2};

                // -1 is returned when no item is checked, for example before any size list has
                // arrived.
                int selectIndex = -1;

                for (int i = 0; i < imageSizeMenuItemList.Length; i++)
                {
                    // IsChecked is bool?, so comparing with true treats null as unchecked.
                    if (imageSizeMenuItemList[i].IsChecked == true)
                    {
                        selectIndex = i;
                        // If more than one item were checked, the first in menu order wins.
                        break;
                    }
                }
                return selectIndex;
            }
        }

        #region メニューのチェック状態管理用のプロパティ
        /// <summary>
        /// パノラマ表示状態を取得、設定する
        /// </summary>
        public bool? IsOpenPanorama
        {
            set
            {
                this.SetValue(VideoControl.IsOpenPanoramaProperty, value);
                // value == true maps both false and null to an unchecked item, because
                // MenuItem.IsChecked is a plain bool.
                this.Control_MenuItem_Panorama.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenPanoramaProperty);
            }
        }

        /// <summary>
        /// パノラマメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledPanorama
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledPanoramaProperty, value);
                // If Control_MenuItem_IsEnabledChanged is attached to the item, it writes the same
                // value back into this setter. Because the value does not change a second time,
                // the round trip stops there.
                this.Control_MenuItem_Panorama.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledPanoramaProperty);
            }
        }


        /// <summary>デジタルPTZモードメニューのチェック開始通知</summary>
        public event RoutedEventHandler MenuItem_DigitalPTZMode_Checked;
        /// <summary>デジタルPTZモードメニューのチェック終了通知</summary>
        public event RoutedEventHandler MenuItem_DigitalPTZMode_Unchecked;

        /// <summary>
        /// デジタルPTZモードメニューの状態を取得、設定する
        /// </summary>
        public bool? IsDigitalPTZMode
        {
            set
            {
                this.SetValue(IsDigitalPTZModeProperty, value);
                // Only the checkmark moves here. The header and cropMode for digital PTZ are
                // switched in ChangeDigitalPTZState.
                this.Control_MenuItem_DigitalPTZMode.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(IsDigitalPTZModeProperty);
            }
        }

        /// <summary>
        /// デジタルPTZモードメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledDigitalPTZMode
        {
            set
            {
                this.SetValue(IsEnabledDigitalPTZModeProperty, value);
                this.Control_MenuItem_DigitalPTZMode.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(IsEnabledDigitalPTZModeProperty);
            }
        }


        /// <summary>ビューワーPTZモードメニューのチェック開始通知</summary>
        public event RoutedEventHandler MenuItem_ViewerPTZMode_Checked;
        /// <summary>ビューワーPTZモードメニューのチェック終了通知</summary>
        public event RoutedEventHandler MenuItem_ViewerPTZMode_Unchecked;

        /// <summary>
        /// ビューワーPTZモードメニューの状態を取得、設定する
        /// </summary>
        public bool? IsViewerPTZMode
        {
            set
            {
                this.SetValue(IsViewerPTZModeProperty, value);
                // Only the checkmark moves here. The header, trim rectangle and cropMode for
                // viewer PTZ are switched in ChangeViewerPTZState.
                this.Control_MenuItem_ViewerPTZMode.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(IsViewerPTZModeProperty);
            }
        }

        /// <summary>
        /// ビューワーPTZモードメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledViewerPTZMode
        {
            set
            {
                this.SetValue(IsEnabledViewerPTZModeProperty, value);
                this.Control_MenuItem_ViewerPTZMode.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(IsEnabledViewerPTZModeProperty);
            }
        }


        /// <summary>
        /// カメラコントロールの表示状態を取得、設定する
        /// </summary>
        public bool? IsOpenCameraControl
        {
            set
            {
                this.SetValue(VideoControl.IsOpenCameraControlProperty, value);
                this.Control_MenuItem_CameraControl.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenCameraControlProperty);
            }
        }

        /// <summary>
        /// カメラコントロールメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledCameraControl
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledCameraControlProperty, value);
                this.Control_MenuItem_CameraControl.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledCameraControlProperty);
            }
        }


        /// <summary>
        /// パンチルトスライダーの表示状態を取得、設定する
        /// </summary>
        public bool? IsVisiblePanTiltSlider
        {
            set
            {
                this.SetValue(VideoControl.IsOpenPanTiltSliderProperty, value);
                // This value also gates clicks. In full-screen mode with the slider shown (true),
                // SetControlStatus keeps the arrow cursor, and the mouse handlers skip
                // click-to-centre and digital PTZ moves.
                this.Control_MenuItem_PanTiltSlider.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenPanTiltSliderProperty);
            }
        }


        /// <summary>
        /// アドミンコントロールの表示状態を取得、設定する
        /// </summary>
        public bool? IsOpenAdminControl
        {
            set
            {
                this.SetValue(VideoControl.IsOpenAdminControlProperty, value);
                this.Control_MenuItem_AdminControl.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenAdminControlProperty);
            }
        }

        /// <summary>
        /// アドミンコントロールメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledAdminControl
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledAdminControlProperty, value);
                this.Control_MenuItem_AdminControl.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledAdminControlProperty);
            }
        }


        /// <summary>
        /// ベクトルドラッグ/ボックスズームのメニュー押下イベント通知
        /// </summary>
        public event RoutedEventHandler MenuItem_VectorDragBoxZoom_Click;


        /// <summary>
        /// 受信画像サイズを取得、設定する
        /// </summary>
        public Size ReceiveImageSize
        {
            set
            {
                // Size.Empty is ignored, so ChangeDigitalPTZState can write back a saved size that
                // was never filled without clearing the selection.
                if (Size.Empty != value)
                {
                    // 受信画像サイズ情報が受け取れている状態の場合のみ表示更新を行う。
                    if (null != this.jpgImageSizeList)
                    {
                        // The value is stored only once a JPEG size list exists. Before that, the
                        // write is dropped completely, including the dependency property.
                        this.SetValue(VideoControl.ReceiveImageSizeProperty, value);
                        // While H.264 is being received, the checkmarks stay as
                        // ChangeSessionCompleted set them.
                        if (isReceiveJpeg)
                        {
                            // 設定された値に当てはまるものだけ、チェックマークを付ける。
                            int selectIndex = int.MinValue;
                            // Looks for a JPEG entry with exactly this size. For example, if the
                            // value equals the middle entry's ImageSizeValue, selectIndex becomes
                            // 1 and only the middle item stays checked.
                            for (int i = 0; i < this.jpgImageSizeList.Length; i++)
                            {
                                if (value == this.jpgImageSizeList[i].ImageSizeValue)
                                {
                                    selectIndex = i;
                                    break;
                                }
                            }

                            // The array covers all five items so the loop below also clears the
                            // H.264 checkmarks; a match can only fall on positions 0 to 2.
                            MenuItem[] imageSizeMenuItemList = { 
                                this.Control_MenuItem_ReceiveJpegImageSizeSmall,
                                this.Control_MenuItem_ReceiveJpegImageSizeMiddle,
                                this.Control_MenuItem_ReceiveJpegImageSizeLarge,
                                this.Control_MenuItem_ReceiveH264Image_1,
                                this.Control_MenuItem_ReceiveH264Image_2};

                            // With no match, selectIndex stays int.MinValue and every item ends up
                            // unchecked.
                            for (int i = 0; i < imageSizeMenuItemList.Length; i++)
                            {
                                imageSizeMenuItemList[i].IsChecked = (selectIndex == i);
                            }
                        }
                    }
                }
            }
            get
            {
                return (Size)this.GetValue(VideoControl.ReceiveImageSizeProperty);
            }
        }


        /// <summary>静止画取得メニューが押下された</summary>
        public event RoutedEventHandler MenuItem_SnapShot_Click;

        #region 音声関係のプロパティ

        /// <summary>
        /// 音声受信メニュー画面の状態を取得、設定する
        /// </summary>
        public bool? IsOpenRecvAudio
        {
            set
            {
                this.SetValue(VideoControl.IsOpenRecvAudioProperty, value);
                this.Control_MenuItem_RecvAudio.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenRecvAudioProperty);
            }
        }

        /// <summary>
        /// 音声受信メニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledRecvAudio
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledRecvAudioProperty, value);
                this.Control_MenuItem_RecvAudio.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledRecvAudioProperty);
            }
        }


        /// <summary>
        /// 音声送信メニュー画面の状態を取得、設定する
        /// </summary>
        public bool? IsOpenSendAudio
        {
            set
            {
                this.SetValue(VideoControl.IsOpenSendAudioProperty, value);
                this.Control_MenuItem_SendAudio.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenSendAudioProperty);
            }
        }

        /// <summary>
        /// 音声送信メニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledSendAudio
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledSendAudioProperty, value);
                this.Control_MenuItem_SendAudio.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledSendAudioProperty);
            }
        }
        #endregion

        /// <summary>
        /// 受信画像サイズ変更メニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledReceiveImageSizeControl
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledReceiveImageSizeProperty, value);
                this.Control_MenuItem_ReceiveImageSize.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledReceiveImageSizeProperty);
            }
        }


        /// <summary>
        /// イベントメニュー画面の状態を取得、設定する
        /// </summary>
        public bool? IsOpenEvent
        {
            set
            {
                this.SetValue(VideoControl.IsOpenEventProperty, value);
                this.Control_MenuItem_Event.IsChecked = (value == true);
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsOpenEventProperty);
            }
        }

        /// <summary>
        /// イベントメニュー画面の使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledEvent
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledEventProperty, value);
                this.Control_MenuItem_Event.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledEventProperty);
            }
        }


        /// <summary>
        /// ノーマルモードへ戻る使用可能状態を取得、設定する
        /// </summary>
        public bool IsEnabledChenageNormalMode
        {
            set
            {
                this.SetValue(VideoControl.IsEnabledChenageNormalModeProperty, value);
                this.Control_MenuItem_ChenageNormalMode.IsEnabled = value;
            }
            get
            {
                return (bool)this.GetValue(VideoControl.IsEnabledChenageNormalModeProperty);
            }
        }


        /// <summary>
        /// フルスクリーン状態を取得、設定する
        /// </summary>
        public bool? IsFullScreenMode
        {
            set
            {
                this.SetValue(VideoControl.IsFullScreenProperty, value);
                // Only true shows the context menu; false and null both collapse it. Closing the
                // menu here clears any popup left open from the previous mode.
                this.Control_ContextMenu_Menu.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed;
                this.Control_ContextMenu_Menu.IsOpen = false; // 全画面/ノーマルで表示されていたメニュー位置がおかしくなることへの対処
                // SetControlStatus reruns because its cursor rule reads IsFullScreenMode. For
                // example, switching to null makes both full-screen tests false, so the arrow
                // cursor is kept.
                this.SetControlStatus();
            }
            get
            {
                return (bool?)this.GetValue(VideoControl.IsFullScreenProperty);
            }
        }

        /// <summary>
        /// ドロップアウト対応の通常ボタンアップイベント通知
        /// </summary>
        public event MouseButtonEventHandler MenuItem_ForOpenFloatingWindow_PreviewMouseLeftButtonUp;

        #endregion

        /// <summary>
        /// 映像フレーム画像を受信（ビットマップ源泉）
        /// </summary>
        public BitmapImage Source
        {
            set
            {
                // Each received frame replaces the displayed picture.
                this.Control_Image_Video.Source = value;
                // The zoom box mirrors the frame only while a box-zoom rectangle is on screen
                // during an extended-control box zoom.
                if (this.CurrentOperationMode == OperationMode.BoxZoom && false == this.isCameraControlTypeNormal && this.Control_Rectangle_BoxZoom_VisibleArea.Visibility == Visibility.Visible)
                {
                    // 表示領域を移動中はズームイン/ズームアウトの表示を切り替えるのでズームイン/ズームアウトエリアの画像も更新する
                    this.Control_Image_BoxZoom.Source = (this.isBoxZoomReduce) ? value : null;
                }
            }
        }

        /// <summary>
        /// 映像フレーム画像を受信（bitmapソース）
        /// </summary>
        public BitmapSource BmpSource
        {
            set
            {
                // Does the same as Source for any BitmapSource, so the two setters must change in
                // step.
                this.Control_Image_Video.Source = value;
                if (this.CurrentOperationMode == OperationMode.BoxZoom && false == this.isCameraControlTypeNormal && this.Control_Rectangle_BoxZoom_VisibleArea.Visibility == Visibility.Visible)
                {
                    // 表示領域を移動中はズームイン/ズームアウトの表示を切り替えるのでズームイン/ズームアウトエリアの画像も更新する
                    this.Control_Image_BoxZoom.Source = (this.isBoxZoomReduce) ? value : null;
                }
            }
        }

        /// <summary>
        /// アドミンログイン済みフラグ
        /// </summary>
        public bool IsConnectedAdmin
        {
            // Set by the owner and cleared by CloseCameraProcess. It gates SD recording in
            // SetControlStatus. In GetBoxZoomVisibleAreaRect it chooses movable limits when true
            // and control limits when false.
            private get;
            set;
        }

        #region プライベートプロパティ
        /// <summary>通常のカメラ制御を行う状態か</summary>
        private bool isCameraControlTypeNormal
        {
            // Every write, even of the same value, first hides the vector-drag arrow, the joystick
            // arrow and the start-point thumb. It re-shows the vector arrow only when entering
            // extended control in VectorDrag mode, and then notifies ChangeControlState.
            set
            {
                this.Control_DrugArrow_VectorDrugAssist.Visibility = System.Windows.Visibility.Collapsed;
                this.Control_DrugArrow_JoystickAssist.Visibility = System.Windows.Visibility.Collapsed;
                this.Control_Thumb_VectorDrug_StartPoint.Visibility = System.Windows.Visibility.Collapsed;
                // Stores the backing field and branches on the new value. false means a drag has
                // passed the threshold or a box zoom is in progress.
                if (false == (this._isCameraControlTypeNormal = value))
                {
                    if (this.CurrentOperationMode == OperationMode.VectorDrag)
                    {
                        this.Control_DrugArrow_VectorDrugAssist.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                if (this.ChangeControlState != null)
                {
                    // The owner receives the inverse: true while a drag or box zoom is controlling
                    // the camera.
                    this.ChangeControlState(false == this._isCameraControlTypeNormal);
                }
            }
            get
            {
                return this._isCameraControlTypeNormal;
            }
        }

        /// <summary>
        /// 操作モードの取得、設定
        /// </summary>
        public OperationMode CurrentOperationMode
        {
            get
            {
                return this._operationMode;
            }
            set
            {
                // The header names the mode the menu would switch to, not the current one; in
                // VectorDrag it shows the box-zoom label.
                if (OperationMode.VectorDrag == (this._operationMode = value))
                {
                    this.Control_MenuItem_VectorDragBoxZoom.Header = (string)AdminViewerResource.GetResource("Other_EnableBoxZoom");
                }
                else
                {
                    this.Control_MenuItem_VectorDragBoxZoom.Header = (string)AdminViewerResource.GetResource("Other_EnableVectorDrag");
                }
                // 操作中ならキャンセル
                this.isDragging = false;
                // _operationMode is already updated, so the isDragging reset above and
                // CloseBoxZoom here both evaluate the new mode before the control returns to
                // normal.
                this.CloseBoxZoom();
                // 操作モード切替時は一旦画面移動は無効にする。
                this.isCameraControlTypeNormal = true;
            }
        }

        /// <summary>ドラッグ状態</summary>
        private bool isDragging
        {
            // Setting true attaches the mouse-up, move, capture-lost and right-button-up handlers
            // and captures the mouse. Setting false removes them and releases capture, so drag
            // handlers run only between a press and its release or cancellation.
            set
            {
                try
                {
                    // The backing field is written by the assignment in the condition before
                    // either branch runs.
                    if (this._isDragging = value)
                    {
                        this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Control_UserControl_Video_PreviewMouseLeftButtonUp);
                        this.PreviewMouseMove += new MouseEventHandler(Control_UserControl_Video_PreviewMouseMove);
                        this.LostMouseCapture += new MouseEventHandler(Control_UserControl_Video_CancelMouseOperation);
                        this.PreviewMouseRightButtonUp += new MouseButtonEventHandler(Control_UserControl_Video_CancelMouseOperation);
                        // Capture keeps move and up events arriving after the pointer leaves the
                        // control. Losing capture to another element runs the cancel handler.
                        this.CaptureMouse();
                    }
                    else
                    {
                        // Removing with a new delegate instance works because delegates compare
                        // equal by target and method.
                        this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(Control_UserControl_Video_PreviewMouseLeftButtonUp);
                        this.PreviewMouseMove -= new MouseEventHandler(Control_UserControl_Video_PreviewMouseMove);
                        this.LostMouseCapture -= new MouseEventHandler(Control_UserControl_Video_CancelMouseOperation);
                        this.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(Control_UserControl_Video_CancelMouseOperation);
                        // ReleaseMouseCapture raises LostMouseCapture, but the cancel handler was
                        // detached just above, so it does not run a second time.
                        this.ReleaseMouseCapture();
                    }
                }
                catch
                {
                    // タイミングによって失敗することがあるが、無視する。
                }

                // Starting or ending a drag stops the timer and returns to normal control, except
                // during an extended-control box zoom. That exception lets the mouse-up handler
                // start the 10 ms timer and then clear isDragging without cancelling the pending
                // box-zoom send.
                if (OperationMode.BoxZoom != CurrentOperationMode || this.isCameraControlTypeNormal)
                {
                    this.updateStateTimer.Stop();
                    this.isCameraControlTypeNormal = true;
                }
            }
            get
            {
                return this._isDragging;
            }
        }

        /// <summary>ベクトルドラッグのPTパラメータ</summary>
        public PTZStateByMovement VectorDragParameter
        {
            // Holds the per-camera vector-drag settings. CameraInformationCompleted fills the
            // slowest speeds and recomputes the fastest from ZoomMovableLimitMax. ScreenResize
            // sets the play angles, and the timer callback and StopPT ask it for the parameters to
            // send.
            set;
            get;
        }

        #region private fields

        /// <summary>ビデオタグの最小サイズ</summary>
        private Size minScreeenSize = new Size(480, 270);

        /// <summary>ビデオタグのアスペクト比</summary>
        private Size aspectRaito = new Size(16, 9);

        /// <summary>プリセット情報</summary>
        private PresetInformations presetInfos = new PresetInformations();

        /// <summary>ホームポジション情報</summary>
        private HomePositionInformation homePositionInfo = new HomePositionInformation();

        /// <summary>DPTZホームポジション情報</summary>
        private DPTZHomePositionInformation dptzHomePositionInfo = new DPTZHomePositionInformation();

        /// <summary>接続直後
        /// 受信画像現在設定値の取得時にアドミンモードの制限情報
        /// アドミンモードでのパンチルトの不可範囲
        /// から、画面移動可能かどうかの判断を初回だけ行う
        /// </summary>
        private Boolean isFirestConnection = true;

        /// <summary>カメラ情報</summary>
        private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();

        /// <summary>true:JPEGの受信中、false:H.264の受信中</summary>
        private bool isReceiveJpeg = true;

        /// <summary>ビューワーPTZトリミングの切り出し矩形情報(Empty:トリミング無効)</summary>
        private Rect currentViewerPTZTrimRect = Rect.Empty;

        /// <summary>true:通常のカメラ制御を行う状態、false:カメラ制御拡張機能による制御を行う状態</summary>
        private bool _isCameraControlTypeNormal = true;

        // 操作モード
        /// <summary>操作モード</summary>
        private OperationMode _operationMode = OperationMode.BoxZoom;

        /// <summary>ドラッグ操作中フラグ</summary>
        private bool _isDragging = false;

        /// <summary>タイマー開始直後のドラッグ開始位置</summary>
        private Point startMousePositionForDrag = new Point();

        /// <summary>ドラッグ時の状態更新タイマー</summary>
        private DispatcherTimer updateStateTimer = new DispatcherTimer();

        /// <summary>デジタルPTZモードへ切り替える直前の受信画像サイズ</summary>
        private Size preDigitalPTZModeReceiveImageSize = Size.Empty;

        /// <summary>デジタルPTZモードへ切り替える直前の受信画像サイズ項目のインデックス</summary>
        private int preDigiitalPTZModeReceiveImageItemIndex = -1;

        /// <summary>カメラ操作権の保持状態</summary>
        private bool isControlRight;

        /// <summary>SDカードのマウント状態</summary>
        private bool isMountSDCard;

        /// <summary>パン・チルト・ズーム可能なカメラか</summary>
        private bool isEnabledPTZ;

        /// <summary>切り出しモード</summary>
        private CurrentCameraInformation.CropModeList cropMode;

        /// <summary>ジョイスティックでPTZ制御中か</summary>
        private bool isJoystickControl;

        /// <summary>ベクトルドラッグの横方向操作量</summary>
        private int vectorDrugAssistWidth;

        /// <summary>ベクトルドラッグの縦方向操作量</summary>
        private int vectorDrugAssistHeight;

        /// <summary>ボックスズームがズームアウト方向か</summary>
        private bool isBoxZoomReduce;

        /// <summary>送信待ちのボックスズームのカメラ制御パラメータ</summary>
        private ControlCameraParameter boxZoomControlCameraParameter;
        #endregion

		#region 取得するカメラ情報のパラメータ名リスト
        /// <summary>
        /// カメラ情報パラメータの参照用列挙型
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Each member's numeric value is an index into cameraInfoParameters and
            /// cameraInfoParametersType, and CameraInformationCompleted casts its loop index to
            /// this enum. The three lists must keep the same order and length (23 entries), and
            /// every value is cast to the type at its own position.
            /// </summary>
            ControlRight,
            ViewRestriction,
            PanControlLimitMin,
            PanControlLimitMax,
            PanMovableLimitMin,
            PanMovableLimitMax,
            Pan,
            TiltControlLimitMin,
            TiltControlLimitMax,
            TiltMovableLimitMin,
            TiltMovableLimitMax,
            /// <summary>
            /// Tilt comes after TiltMovableLimitMin and TiltMovableLimitMax. When one response
            /// carries all three, the limits are therefore stored before the Tilt case reads them.
            /// </summary>
            Tilt,
            ZoomControlLimitMin,
            ZoomMovableLimitMin,
            ZoomMovableLimitMax,
            Zoom,
            SDCardMountState,
            SDCardRecordState,
            /// <summary>
            /// Fetched as a string. CameraInformationCompleted parses only its first entry, to
            /// choose the aspect ratio and the minimum screen size.
            /// </summary>
            ReceiveImageList,
            PanSpeedMin,
            TiltSpeedMin,
            PanSpeedRatioMin,
            TiltSpeedRatioMin,
        }
        /// <summary>取得するカメラ情報のパラメータ名リスト</summary>
        private string[] cameraInfoParameters = new string[]{
            "s.control",
            "c.1.view.restriction",
            "c.1.pan.min",
            "c.1.pan.max",
            "c.1.pan.limit.min",
            "c.1.pan.limit.max",
            "c.1.pan",
            "c.1.tilt.min",
            "c.1.tilt.max",
            "c.1.tilt.limit.min",
            "c.1.tilt.limit.max",
            "c.1.tilt",
            "c.1.zoom.min",
            "c.1.zoom.limit.min",
            "c.1.zoom.limit.max",
            "c.1.zoom",
            "f.sd",
            "e.1",
            "v.list",
            "c.1.pan.speed.min",
            "c.1.tilt.speed.min",
            "c.1.pan.speed.ratio.min",
            "c.1.tilt.speed.ratio.min",
		};

        /// <summary>
        /// 取得するカメラ情報のパラメータの値の型のリスト
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]{
			typeof( string ),
			typeof( bool ),
			typeof( int ),
			typeof( int ),
			typeof( int ),
			typeof( int ),
            typeof( int ),
			typeof( int ),
			typeof( int ),
			typeof( int ),
			typeof( int ),
            typeof( int ),
			typeof( int ),
			typeof( int ),
			typeof( int ),
            typeof( int ),
			typeof( int ),
			typeof( int ),
			typeof( string ),
            typeof( int ),
            typeof( int ),
            typeof( int ),
            typeof( int ),
        };

        #endregion

        #endregion

        #endregion

        #region パブリック関数

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VideoControl()
		{
			// Runs first so the named XAML elements exist before the lines below touch them.
			this.InitializeComponent();

            // H.264使用フラグを初期化
            IsEnableH264 = false;

            // One timer serves both vector drag and box zoom, and its interval is set each time it
            // is started.
            this.updateStateTimer.Tick += new EventHandler(UpdateStateTimerCallback);

            // The outer box-zoom frame is 4 px wide. SetBoxZoomVisibleArea offsets the corner
            // thumbs by half of it (2 px) and draws the 2 px inner frame 1 px inside.
            this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness = 4d;
            this.Control_Rectangle_BoxZoom_VisibleAreaTop.BorderThickness = 2d;

            // ベクトルドラッグの制御値作成
            this.VectorDragParameter = new PTZStateByMovement();
        }
        #endregion

        #region カメラごとの状態変更などの開放処理
        /// <summary>
        /// カメラ切断時に状態を初期化する
        /// </summary>
        public void CloseCameraProcess()
        {
            // Returns the control to the state of a fresh connection, so the next
            // CameraInformationCompleted redoes the first-connection work: PTZ capability and the
            // preset menu.
            this.cropMode = CurrentCameraInformation.CropModeList.Normal;
            this.currentViewerPTZTrimRect = Rect.Empty;
            // Only the general ControlCamera callback is cleared, so preset, home-position and
            // SD-record clicks do nothing until it is assigned again. ControlCameraForPTZControl
            // and the other delegates are kept.
            this.ControlCamera = null;
            this.isFirestConnection = true;
            this.isControlRight = false;
            this.isMountSDCard = false;
            this.isEnabledPTZ = false;
            this.IsEnableH264 = false;
            this.presetInfos = new PresetInformations();
            this.homePositionInfo = new HomePositionInformation();
            this.dptzHomePositionInfo = new DPTZHomePositionInformation();
            this.isJoystickControl = false;
            this.IsConnectedAdmin = false;
            this.preDigiitalPTZModeReceiveImageItemIndex = -1;
            // Ends any drag before SetControlStatus. With control right now false,
            // SetControlStatus also closes any open box zoom.
            this.isDragging = false;

            // Menus are refreshed with isEnabledPTZ false, so the non-pan/tilt layout appears:
            // digital PTZ item shown, panorama and vector/box items hidden. It stays until a new
            // camera reports its limits.
            this.SetControlStatus();

            // 受信画像サイズ一覧配列情報の初期化
            this.jpgImageSizeList = null;
            // With the JPEG list null, ReceiveImageSize writes are dropped until
            // ReceiveImageSizeInfoCompleted stores a new list.
            this.h264ImageSizeList = null;

            this.IsScreenClickEvent = true;

            // フラグの値はこの処理の前に終了していると思われるが、初期化しておく。
            this.isChangingReceiveImage = false;

            // Both mode headers and the SD item go back to their "on"/"start" resource labels,
            // matching cropMode Normal.
            this.Control_MenuItem_ViewerPTZMode.Header = AdminViewerResource.GetResource("Other_ViewerPTZON");
            this.Control_MenuItem_DigitalPTZMode.Header = AdminViewerResource.GetResource("Other_DigitalPTZON");
            this.Control_MenuItem_RecToSD.Header = AdminViewerResource.GetResource("Other_StartRecToSD");

            // Empties the preset submenu, so the next SetControlStatus sees Items.Count 0 and
            // disables the preset item.
            this.Control_MenuItem_Preset.Items.Clear();

            this.Control_Image_BoxZoom.Source = null;
        }
        #endregion

        /// <summary>
        /// ベクトルドラッグの操作を終了させる
        /// （ベクトルドラッグ操作中にダウンしコントロール権を失ったとき）
        /// </summary>
        public void TerminateVectorDrugOperation()
        {
            // Runs on the UI thread and blocks the caller until it finishes. StopPT must come
            // before isDragging = false: clearing isDragging returns to normal control, and StopPT
            // sends only while extended control is still active.
            this.Dispatcher.Invoke(new Action(delegate
            {
                // Passes true as isSync, unlike the mouse paths, which pass false.
                this.StopPT(true);
                this.isDragging = false;
            }
            ));
        }

        /// <summary>ベクトルドラッグでパン・チルト停止通知</summary>
        private void StopPT(bool isSync)
        {
            // A stop is sent only when all four hold: a pan/tilt camera, no cropping, VectorDrag
            // mode, and a drag currently in extended control. Any other case sends nothing.
            if (this.isEnabledPTZ && this.cropMode == CurrentCameraInformation.CropModeList.Normal && this.CurrentOperationMode == OperationMode.VectorDrag && this.isCameraControlTypeNormal == false)
            {
                // ベクトルドラッグ中に何かおかしくなった場合にカメラ制御拡張をフォローし強制終了させる
                if (this.ControlCameraForPTZControl != null)
                {
                    ControlCameraParameter para = null; // パン・チルト停止
                    // GetControlCameraParameterForStop may return null, and then nothing is sent.
                    if (null != (para = this.VectorDragParameter.GetControlCameraParameterForStop()))
                    {
                        this.ControlCameraForPTZControl(isSync, para);
                    }
                }
            }
        }

        /// <summary>
        /// ビューワーPTZの状態に応じた操作状態変更
        /// </summary>
        /// <param name="trimRect">切り出し矩形情報(Empty:トリミング無効)</param>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            // Kept so the mouse-up handler can move the trim rectangle; Rect.Empty means viewer
            // PTZ is off.
            this.currentViewerPTZTrimRect = trimRect;
            if (Rect.Empty != trimRect)
            {
                this.Control_MenuItem_ViewerPTZMode.Header = AdminViewerResource.GetResource("Other_ViewerPTZOFF");
                // cropMode ViewerPTZ makes a press only start a drag, and the release then goes to
                // the trim-rectangle path in the mouse-up handler.
                this.cropMode = CurrentCameraInformation.CropModeList.ViewerPTZ;
                // SetControlStatus touches UI elements, so it goes through Dispatcher.Invoke,
                // which runs it on the control's thread and waits for it.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.SetControlStatus();
                }
                ));
            }
            else
            {
                this.Control_MenuItem_ViewerPTZMode.Header = AdminViewerResource.GetResource("Other_ViewerPTZON");
                // Turning viewer PTZ off resets cropMode only if viewer PTZ owned it, so an active
                // digital PTZ mode is left alone.
                if (this.cropMode == CurrentCameraInformation.CropModeList.ViewerPTZ)
                {
                    this.cropMode = CurrentCameraInformation.CropModeList.Normal;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        this.SetControlStatus();
                    }
                    ));
                }
            }
        }

        /// <summary>
        /// デジタルPTZの状態に応じた操作状態変更
        /// </summary>
        /// <param name="isDigitalPTZMode">true:デジタルPTZモード中, false:通常モード中</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            if (isDigitalPTZMode)
            {
                this.Control_MenuItem_DigitalPTZMode.Header = AdminViewerResource.GetResource("Other_DigitalPTZOFF");
                // isReceiveJpeg is forced true first because the ReceiveImageSize setter below
                // moves checkmarks only while it is true. The current item position and size are
                // saved next, so that leaving the mode can restore them.
                isReceiveJpeg = true;
                // 現在選択中の受信画像サイズ項目情報退避
                preDigiitalPTZModeReceiveImageItemIndex = selectedReceiveImageIndex;
                // 現在適用中の受信画像サイズ情報退避
                preDigitalPTZModeReceiveImageSize = ReceiveImageSize;
                //最大値を設定する。（プロパティの制限に任せてしまう場合、メニューの状態が表示されない）
                ReceiveImageSize = jpgImageSizeList[jpgImageSizeList.Length - 1].ImageSizeValue;
                // サイズ選択メニューを「大」以外は選択不能にする。
                Control_MenuItem_ReceiveJpegImageSizeSmall.Visibility = Visibility.Collapsed;
                // Small and middle are hidden and large is disabled, leaving one checked item that
                // cannot be clicked. The largest size is taken from the list's last entry, so
                // jpgImageSizeList must hold at least one entry here.
                Control_MenuItem_ReceiveJpegImageSizeMiddle.Visibility = Visibility.Collapsed;
                this.Control_MenuItem_ReceiveJpegImageSizeLarge.IsEnabled = false;
                // デジタルPTZモードへ切り替わる時に、受信画像サイズ選択メニューをH.264は非表示にする。
                Control_MenuItem_ReceiveH264Image_1.Visibility = Visibility.Collapsed;
                // H.264 items are hidden as well, because digital PTZ works on the JPEG stream
                // forced above.
                Control_MenuItem_ReceiveH264Image_2.Visibility = Visibility.Collapsed;
                // Large is now the only visible size item, so it gets the single-item style with
                // checkmark; the exit branch restores the bottom-item style.
                this.Control_MenuItem_ReceiveJpegImageSizeLarge.Style =
                    (Style)this.FindResource("MenuItemForOneMenuItemWithCheckMark");
                // cropMode DigitalPTZ makes presses start a drag and sends the release to the
                // digital PTZ branch, which turns a click into a relative pan/tilt move.
                this.cropMode = CurrentCameraInformation.CropModeList.DigitalPTZ;
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.SetControlStatus();
                }
                ));
            }
            else
            {
                // On exit, the receive size saved on entry is restored. If the saved item was an
                // H.264 one, its size is looked up again in the current H.264 list. For example,
                // with three JPEG entries and saved position 4, H.264 index 1 is used, or index 0
                // if the list now has one entry. A saved JPEG position keeps the saved size.
                this.Control_MenuItem_DigitalPTZMode.Header = AdminViewerResource.GetResource("Other_DigitalPTZON");

                // デジタルPTZモードに入る直前に保持していた、画像サイズで表示メニューを更新する。（デジタルPTZモード中に、受信が開始される可能性による対処）
                if (h264ImageSizeList != null && h264ImageSizeList.Length > 0)
                {
                    // 受信画像サイズの項目の個数を超える場合
                    if (jpgImageSizeList.Length <= preDigiitalPTZModeReceiveImageItemIndex)
                    {
                        // 受信画像サイズの項目の個数－Jpeg画像サイズの項目の個数が、
                        // Jpeg画像サイズ情報の項目の個数を超えている場合
                        // 一番、小さい値の画像サイズの項目を再選択
                        if ((h264ImageSizeList.Length <= (preDigiitalPTZModeReceiveImageItemIndex - jpgImageSizeList.Length)))
                        {
                            // Falls back to the first H.264 entry when the saved position no
                            // longer exists in the list.
                            preDigitalPTZModeReceiveImageSize = h264ImageSizeList[0].ImageSizeValue;
                        }
                        // 受信画像サイズの項目の個数－Jpeg画像サイズの項目の個数が、
                        // Jpeg画像サイズ情報の項目の個数より少ない場合
                        else
                        {
                            // Converts the menu position to an H.264 list index by subtracting the
                            // JPEG count.
                            preDigitalPTZModeReceiveImageSize = h264ImageSizeList[preDigiitalPTZModeReceiveImageItemIndex - jpgImageSizeList.Length].ImageSizeValue;
                        }
                    }
                }
                // 現在選択中の受信画像サイズ退避の値を初期化
                preDigiitalPTZModeReceiveImageItemIndex = -1;
                // If nothing was saved, this writes Size.Empty, which the ReceiveImageSize setter
                // ignores.
                ReceiveImageSize = preDigitalPTZModeReceiveImageSize;
                // 退避していた受信画像サイズを初期化
                preDigitalPTZModeReceiveImageSize = Size.Empty;

                // サイズ選択メニューを「大」のみ選択不可を解除する。（それ以外はイベントで判定する）
                Control_MenuItem_ReceiveJpegImageSizeSmall.Visibility = Visibility.Visible;
                Control_MenuItem_ReceiveJpegImageSizeMiddle.Visibility = Visibility.Visible;
                // Only Large's IsEnabled was changed on entry, so only it is re-enabled here;
                // small and middle just become visible again.
                this.Control_MenuItem_ReceiveJpegImageSizeLarge.IsEnabled = true;
                // H.264の受信可否のフラグの値を判定して、メニューを表示する
                if (this.IsEnableH264)
                {
                    // デジタルPTZモードから戻る時に、受信画像サイズ選択メニューをH.264に戻す。
                    foreach (MenuItem menuH264 in new MenuItem[] { Control_MenuItem_ReceiveH264Image_1, Control_MenuItem_ReceiveH264Image_2 })
                    {
                        // An empty header marks an H.264 item with no size assigned (see
                        // ReceiveImageSizeInfoCompleted), so only filled items reappear.
                        if ((String)menuH264.Header != "")
                        {
                            menuH264.Visibility = Visibility.Visible;
                        }
                    }
                }
                this.Control_MenuItem_ReceiveJpegImageSizeLarge.Style =
                    (Style)this.FindResource("MenuItemBottomWithCheckMark");
                // cropMode is reset only if digital PTZ owned it, leaving viewer PTZ untouched.
                if (this.cropMode == CurrentCameraInformation.CropModeList.DigitalPTZ)
                {
                    this.cropMode = CurrentCameraInformation.CropModeList.Normal;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        this.SetControlStatus();
                    }
                    ));
                }
            }
            // After either branch, SetControlStatus runs once more, this time directly on the
            // calling thread.
            this.SetControlStatus();

        }

        /// <summary>
        /// ジョイスティック操作状態に応じた操作状態変更
        /// </summary>
        /// <param name="isControl">true:ジョイスティックでPTZ制御中</param>
        public void ChangePTZControlStateInJoystick(bool isControl)
        {
            // While true, SetControlStatus keeps the arrow cursor and cancels any drag and box
            // zoom, and the mouse-down handler ignores presses on pan/tilt cameras.
            this.isJoystickControl = isControl;
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.SetControlStatus();
            }
            ));
        }

        /// <summary>
        /// ジョイスティック操作に伴うドラッグ矢印表示
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void NotifyJoystickOperationAmount(int x, int y)
        {
            // Only VectorDrag mode shows the joystick arrow; in box-zoom mode the call does
            // nothing.
            if (this.CurrentOperationMode == OperationMode.VectorDrag)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    // (0, 0) means the stick is at rest, so the arrow and the centre thumb are
                    // hidden.
                    if ((x == 0) && (y == 0))
                    {
                        this.Control_DrugArrow_JoystickAssist.Visibility = System.Windows.Visibility.Collapsed;
                        this.Control_Thumb_VectorDrug_StartPoint.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        //ジョイスティックの倒し具合から作るため最大がActualWidth / DEVIDE_VALUE
                        double moveX = x * this.ActualWidth / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS;
                        // y is scaled like x, so 100 reaches half the control. For example,
                        // ActualWidth 960 and x 50 give 240 px right of centre, and ActualHeight
                        // 540 and y -100 give -270 px, which is the top edge.
                        double moveY = y * this.ActualHeight / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS; 

                        Point centerPoint = new Point(this.ActualWidth / DEVIDE_VALUE, this.ActualHeight / DEVIDE_VALUE);
                        Point movePoint = new Point(centerPoint.X + moveX, centerPoint.Y + moveY);

                        // The arrow always starts at the control centre and ends at the scaled
                        // point.
                        this.Control_DrugArrow_JoystickAssist.SetArrowValue(centerPoint, movePoint);
                        this.Control_DrugArrow_JoystickAssist.Visibility = System.Windows.Visibility.Visible;
                        // The start thumb is centred once when it first appears, then left in
                        // place while the stick moves.
                        if (this.Control_Thumb_VectorDrug_StartPoint.Visibility != System.Windows.Visibility.Visible)
                        {
                            this.Control_Thumb_VectorDrug_StartPoint.SetValue(Canvas.LeftProperty,
                                (this.ActualWidth - Control_Thumb_VectorDrug_StartPoint.Width) / TWO);
                            this.Control_Thumb_VectorDrug_StartPoint.SetValue(Canvas.TopProperty,
                                (this.ActualHeight - Control_Thumb_VectorDrug_StartPoint.Height) / TWO);
                            this.Control_Thumb_VectorDrug_StartPoint.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                ));
            }
        }

        /// <summary>
        /// カメラ情報更新完了通知
        /// </summary>
        /// <param name="cameraInfo"></param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Called with a camera information snapshot whose values array is aligned with
            // cameraInfoParameters. isUpdatedControlState triggers one menu refresh at the end.
            // The two limit flags decide isEnabledPTZ, but only on the first call.
            bool isUpdatedControlState = false;
            bool isPanLimitReceived = false;
            bool isTiltLimitReceived = false;
            // Parameters the response did not carry come back as null entries and are skipped, so
            // a partial response updates only what it contains.
            var values = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out var errors);
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                {
                    continue;
                }

                // The loop index is cast to CameraInfoParameter, so each case reads the value
                // fetched for its own parameter name.
                switch ((CameraInfoParameter)i)
                {
                    case CameraInfoParameter.ControlRight:
                        this.isControlRight = ((String)values[i]).Contains("enabled");
                        // A control-right entry always leads to SetControlStatus at the end, which
                        // also cancels mouse operations if the right was lost.
                        isUpdatedControlState = true;
                        break;
                    case CameraInfoParameter.ViewRestriction:
                        this.currentCameraInformation.IsViewRestriction = (bool)values[i];
                        break;
                    case CameraInfoParameter.PanControlLimitMin:
                        this.currentCameraInformation.PanControlLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.PanControlLimitMax:
                        this.currentCameraInformation.PanControlLimitMax = (int)values[i];
                        break;
                    case CameraInfoParameter.PanMovableLimitMin:
                        this.currentCameraInformation.PanMovableLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.PanMovableLimitMax:
                        // Only the two movable maximum limits raise these flags. On the first
                        // call, a response carrying both marks the camera as pan/tilt capable.
                        isPanLimitReceived = true;
                        isUpdatedControlState = true;
                        this.currentCameraInformation.PanMovableLimitMax = (int)values[i];
                        break;
                    case CameraInfoParameter.Pan:
                        this.currentCameraInformation.Pan = RoundPTValue.RoundPan((int)values[i]);
                        break;
                    case CameraInfoParameter.TiltControlLimitMin:
                        this.currentCameraInformation.TiltControlLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.TiltControlLimitMax:
                        this.currentCameraInformation.TiltControlLimitMax = (int)values[i];
                        break;
                    case CameraInfoParameter.TiltMovableLimitMin:
                        this.currentCameraInformation.TiltMovableLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.TiltMovableLimitMax:
                        isTiltLimitReceived = true;
                        isUpdatedControlState = true;
                        this.currentCameraInformation.TiltMovableLimitMax = (int)values[i];
                        break;
                    case CameraInfoParameter.Tilt:
                        // The second argument is true when the lower movable tilt limit is smaller
                        // in magnitude than the upper one; for example, min -2000 and max 9000
                        // give true.
                        this.currentCameraInformation.Tilt = RoundPTValue.RoundTilt((int)values[i], Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMin) < Math.Abs((long)this.currentCameraInformation.TiltMovableLimitMax));
                        break;
                    case CameraInfoParameter.ZoomControlLimitMin:
                        this.currentCameraInformation.ZoomControlLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.ZoomMovableLimitMin:
                        this.currentCameraInformation.ZoomMovableLimitMin = (int)values[i];
                        break;
                    case CameraInfoParameter.ZoomMovableLimitMax:
                        // ズーム値の可動範囲最大値からベクトルドラッグで処理できる最速値を現在の画角のX方向に入力する場合の値に換算し、ベクトルドラッグパラメータを計算しなおす。
                        this.VectorDragParameter.CalculateAbsoluteSpeedFastest(this.currentCameraInformation.ZoomMovableLimitMax = (int)values[i]);
                        break;
                    case CameraInfoParameter.Zoom:
                        this.currentCameraInformation.Zoom = (int)values[i];
                        break;
                    case CameraInfoParameter.SDCardMountState:
                        // Non-zero means mounted. SD recording is then enabled only together with
                        // control right and an admin login.
                        this.isMountSDCard = !((int)values[i] == 0); // 0:not mount otherwise:mount
                        isUpdatedControlState = true;
                        break;
                    case CameraInfoParameter.SDCardRecordState:
                        // The record click decides start or stop from this header alone, so it is
                        // refreshed on every response that carries the state. Invoke is
                        // synchronous, so the delegate reads values[i] before the loop moves on.
                        this.Dispatcher.Invoke(new Action(delegate
                            {
                                // 0:stopping otherwise:recording
                                this.Control_MenuItem_RecToSD.Header = AdminViewerResource.GetResource(((int)values[i] == 0) ? "Other_StartRecToSD" : "Other_StopRecToSD");
                            }
                        ));
                        break;
                    case CameraInfoParameter.ReceiveImageList:
                        // Only the first comma-separated entry is examined. It needs at least
                        // three colon-separated fields, the second being WIDTHxHEIGHT. Malformed
                        // data skips to the next parameter through continue and keeps the previous
                        // aspect.
                        string[] imageSizeArray = ((String)values[i]).Split(',');
                        string[] firstElement = imageSizeArray[0].Split(':');
                        if (firstElement.Length <= 2)
                        {
                            continue;
                        }

                        string[] resolution = firstElement[1].Split('x');
                        if (resolution.Length != 2)
                        {
                            continue;
                        }

                        int widthRatio = int.Parse(resolution[0]);
                        int heightRatio = int.Parse(resolution[1]);

                        // Uses integer division. 640x480 gives 480 / 3 × 4 = 640, equal to the
                        // width, so isSD is false and the control uses 4:3 with a 480×360 minimum.
                        // 1920x1080 gives 1440, which differs from 1920, so isSD is true and 16:9
                        // with 480×270 is used.
                        bool isSD = widthRatio != heightRatio / 3 * 4;

                        this.minScreeenSize = isSD ? new Size(480, 270) : new Size(480, 360);
                        this.aspectRaito = isSD ? new Size(16, 9) : new Size(4, 3);
                        break;
                    case CameraInfoParameter.PanSpeedMin:
                        // The four minimum speeds go straight into VectorDragParameter.
                        this.VectorDragParameter.PanDirectionAbsoluteSpeedSlowest = (int)values[i];
                        break;
                    case CameraInfoParameter.TiltSpeedMin:
                        this.VectorDragParameter.TiltDirectionAbsoluteSpeedSlowest = (int)values[i];
                        break;
                    case CameraInfoParameter.PanSpeedRatioMin:
                        this.VectorDragParameter.PanDirectionProportionallyAngleSpeedSlowest = (int)values[i];
                        break;
                    case CameraInfoParameter.TiltSpeedRatioMin:
                        this.VectorDragParameter.TiltDirectionProportionallyAngleSpeedSlowest = (int)values[i];
                        break;
                    default:
                        break;
                }
            }

            // The first call after connecting or after CloseCameraProcess also decides pan/tilt
            // capability and builds the preset menu. Later calls skip this even if the limits
            // change.
            if (this.isFirestConnection)
            {
                this.isFirestConnection = false;

                // True only if both flags were set in this first response. Otherwise the camera
                // counts as having no pan/tilt until the next CloseCameraProcess.
                this.isEnabledPTZ = (false == isPanLimitReceived) ? false : (false == isTiltLimitReceived) ? false : true;

                // The same snapshot is passed on so the preset and both home-position stores fill
                // themselves; SetPresetMenuItem then reads presetInfos.
                this.presetInfos.CameraInformationCompleted(cameraInfo);
                this.homePositionInfo.CameraInformationCompleted(cameraInfo);
                this.dptzHomePositionInfo.CameraInformationCompleted(cameraInfo);

                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.SetPresetMenuItem();
                }
                ));
            }

            // どれか一つのパラメータが更新されていれば
            if (isUpdatedControlState)
            {
                // The menus are rebuilt only if control right, pan/tilt limits or SD mount state
                // arrived in this response.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.SetControlStatus();
                }
                ));
            }
        }

        /// <summary>
        /// ストリーム情報更新通知
        /// </summary>
        public void ChangeSessionCompleted(SessionInformation info)
        {
            // Decides from the session description whether frames are H.264 or JPEG. A description
            // matching neither leaves isReceiveJpeg unchanged.
            if (null != info.VideoStreamInfoParam
                && info.VideoStreamInfoParam.ImageType.Contains("h264"))
            {
                // H.264の場合
                isReceiveJpeg = false;
                // 受信画像サイズメニューにチェックマークをつける
                if (null != this.h264ImageSizeList)
                {
                    // The H.264 item whose list entry matches the session's stream number is
                    // checked, and the three JPEG items are unchecked. With no match, selectIndex
                    // stays int.MinValue and all five end up unchecked.
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        int selectIndex = int.MinValue;
                        for (int i = 0; i < this.h264ImageSizeList.Length; i++)
                        {
                            if (this.h264ImageSizeList[i].StreamNumber == info.VideoStreamInfoParam.StreamNumber)
                            {
                                selectIndex = i;
                                break;
                            }
                        }

                        Control_MenuItem_ReceiveJpegImageSizeSmall.IsChecked = false;
                        Control_MenuItem_ReceiveJpegImageSizeMiddle.IsChecked = false;
                        Control_MenuItem_ReceiveJpegImageSizeLarge.IsChecked = false;

                        foreach (MenuItem menuH264 in new MenuItem[] { Control_MenuItem_ReceiveH264Image_1, Control_MenuItem_ReceiveH264Image_2 })
                        {
                            // Array.IndexOf gives the item's position, 0 or 1, which is compared
                            // with the matched list index; list entries beyond the second have no
                            // item to check.
                            menuH264.IsChecked = (selectIndex == Array.IndexOf(new MenuItem[] { Control_MenuItem_ReceiveH264Image_1, Control_MenuItem_ReceiveH264Image_2 }, menuH264));
                        }

                    }));
                }
            }
            else if (null != info.VideoStream && info.VideoStream.Contains("jpg"))
            {
                // JPEGの場合
                isReceiveJpeg = true;
            }
        }

        /// <summary>
        /// 受信画像サイズ情報取得完了通知
        /// </summary>
        /// <param name="jpgInfoList">JPEGの受信画像サイズ情報</param>
        /// <param name="h264InfoList">H.264の受信画像サイズ情報</param>
        /// <param name="receiveType">受信画像種別</param>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList, ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList, ReceiveImageSizeInformations.ReceiveImageType receiveType)
        {
            // Each list is replaced only when IsArrayEqual reports a difference, and only a
            // replaced list rebuilds its menu items.
            bool isJpegChanged = false;
            if (false == ReceiveImageSizeInformations.ReceiveImageInformation.IsArrayEqual(jpgInfoList, this.jpgImageSizeList))
            {
                this.jpgImageSizeList = jpgInfoList;
                isJpegChanged = true;
            }

            bool isH264Changed = false;
            if (false == ReceiveImageSizeInformations.ReceiveImageInformation.IsArrayEqual(h264InfoList, this.h264ImageSizeList))
            {
                this.h264ImageSizeList = h264InfoList;
                isH264Changed = true;
            }

            // The menu work runs on the UI thread, and the caller waits for it. The list fields
            // were already swapped on the caller's thread above.
            this.Dispatcher.Invoke(new Action(delegate
            {
                // JPEGの受信画像サイズメニューを更新
                if (isJpegChanged)
                {
                    MenuItem[] jpegMenuItems = {
                        this.Control_MenuItem_ReceiveJpegImageSizeSmall,
                        this.Control_MenuItem_ReceiveJpegImageSizeMiddle,
                        this.Control_MenuItem_ReceiveJpegImageSizeLarge};

                    // Each JPEG entry fills one menu item, so the list may hold at most three
                    // entries. Items beyond the list's length keep their previous header and
                    // visibility.
                    for (int i = 0; this.jpgImageSizeList != null && i < this.jpgImageSizeList.Length; i++)
                    {
                        // The Other_ReceiveImageJpeg resource is used as a format string, with the
                        // entry's ImageSize as argument 0.
                        jpegMenuItems[i].Header = String.Format((string)AdminViewerResource.GetResource("Other_ReceiveImageJpeg"), this.jpgImageSizeList[i].ImageSize);
                        jpegMenuItems[i].Visibility = Visibility.Visible;
                    }
                }

                // H.264の受信画像サイズメニューを更新
                if (isH264Changed)
                {
                    MenuItem[] h264MenuItems = {
                        this.Control_MenuItem_ReceiveH264Image_1,
                        this.Control_MenuItem_ReceiveH264Image_2};

                    for (int i = 0; i < h264MenuItems.Length; i++)
                    {
                        // Both H.264 items are first collapsed with an empty header, the marker
                        // other methods read as "no size here", and then filled for the entries
                        // that exist. For example, a one-entry list leaves the second item empty
                        // and hidden.
                        h264MenuItems[i].Visibility = Visibility.Collapsed;
                        h264MenuItems[i].Header = "";
                        if (this.h264ImageSizeList != null && i < this.h264ImageSizeList.Length)
                        {
                            h264MenuItems[i].Header = String.Format((string)AdminViewerResource.GetResource("Other_ReceiveImageH264"), this.h264ImageSizeList[i].ImageSize, i + 1);
                            // デジタルPTZモード中はH.264のメニューを表示しない
                            h264MenuItems[i].Visibility = (this.IsEnableH264 && this.IsDigitalPTZMode != true) ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// H.264使用可否の変更通知
        /// </summary>
        /// <param name="isEnabled">true:H.264使用可能</param>
        /// <returns>常にtrue</returns>
        public bool ChangeH264StatusCompleted(bool isEnabled)
        {
            // Stores the flag and shows or hides the H.264 size items to match.
            this.IsEnableH264 = isEnabled;
            Visibility visibility = this.IsEnableH264 ? Visibility.Visible : Visibility.Collapsed;
            foreach (MenuItem menuH264 in new MenuItem[] { Control_MenuItem_ReceiveH264Image_1, Control_MenuItem_ReceiveH264Image_2 })
            {
                // 受信画像サイズが設定されているメニューのみ表示を切り替える
                if (((string)menuH264.Header).Length > 0)
                {
                    // Items with an empty header stay collapsed whatever the flag, so enabling
                    // H.264 never shows an item with no size.
                    menuH264.Visibility = visibility;
                }
            }
            // The result is true in every case.
            return true;
        }
        #endregion

        #region プライベート関数

        #region カメラ状態表示（メニューの更新）＆先頭接続時の制限値（ボックスズームクリック時中央合せ）

        /// <summary>受信画像サイズ切替中フラグ</summary>
        private bool isChangingReceiveImage;

        /// <summary>受信画像サイズ情報配列変数</summary>
        private ReceiveImageSizeInformations.ReceiveImageInformation[] jpgImageSizeList = null;
        /// <summary>H.264受信画像サイズ情報配列変数</summary>
        private ReceiveImageSizeInformations.ReceiveImageInformation[] h264ImageSizeList = null;

        /// <summary>コントロールの状態を設定</summary>
        private void SetControlStatus()
        {
            // Recomputes the control-right header, menu enablement and visibility, and the cursor
            // from the current fields. The cross cursor marks when a click will act. On a pan/tilt
            // camera that needs control right, no joystick and no cropping; on other cameras it
            // needs viewer PTZ, or digital PTZ with control right. In both cases the control must
            // be outside full screen, or in full screen with the slider hidden.
            Cursor cursor = Cursors.Arrow;

            this.Control_MenuItem_ControlRight.Header = AdminViewerResource.GetResource(isControlRight ? "Other_YieldControlRight" : "Other_ClaimControlRight");
            // SD recording needs control right, a mounted card and an admin login, all three.
            this.Control_MenuItem_RecToSD.IsEnabled = (this.isControlRight && this.isMountSDCard && this.IsConnectedAdmin);

            if (this.isEnabledPTZ)
            {
                // SetPresetMenuItem puts all presets inside one wrapper item, so Items.Count > 0
                // means at least one preset. Presets and home position are also disabled while the
                // receive size is being switched.
                this.Control_MenuItem_Preset.IsEnabled = (this.isControlRight && this.Control_MenuItem_Preset.Items.Count > 0) && !isChangingReceiveImage;
                this.Control_MenuItem_HomePosition.IsEnabled = (this.isControlRight && this.homePositionInfo.IsFill) && !isChangingReceiveImage;
                this.Control_MenuItem_Panorama.Visibility = Visibility.Visible;
                // Pan/tilt cameras offer panorama and vector/box operation, and the digital PTZ
                // item is hidden for them; the else branch swaps all three.
                this.Control_MenuItem_DigitalPTZMode.Visibility = Visibility.Collapsed;
                this.Control_MenuItem_VectorDragBoxZoom.Visibility = Visibility.Visible;
                if (this.isControlRight && (false == this.isJoystickControl) && (this.cropMode == CurrentCameraInformation.CropModeList.Normal))
                {
                    // With IsFullScreenMode null, both tests are false, so the arrow cursor stays.
                    if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                    {
                        cursor = Cursors.Cross;
                    }
                }
            }
            else
            {
                this.Control_MenuItem_Preset.IsEnabled = (this.isControlRight && this.Control_MenuItem_Preset.Items.Count > 0) && !isChangingReceiveImage;
                // Cameras without pan/tilt use the digital PTZ home position instead.
                this.Control_MenuItem_HomePosition.IsEnabled = (this.isControlRight && this.dptzHomePositionInfo.IsFill) && !isChangingReceiveImage;
                this.Control_MenuItem_Panorama.Visibility = Visibility.Collapsed;
                this.Control_MenuItem_DigitalPTZMode.Visibility = Visibility.Visible;
                this.Control_MenuItem_VectorDragBoxZoom.Visibility = Visibility.Collapsed;

                // Viewer PTZ needs no control right for the cross cursor, but digital PTZ does.
                if ((cropMode == CurrentCameraInformation.CropModeList.ViewerPTZ) || ((cropMode == CurrentCameraInformation.CropModeList.DigitalPTZ) && isControlRight))
                {
                    if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                    {
                        cursor = Cursors.Cross;
                    }
                }
            }

            // コンテキストメニューの表示を更新
            // http://stackoverflow.com/questions/54734/wpf-programmatically-refreshing-context-menu
            this.Control_ContextMenu_Menu.Height = 0.0;
            // Setting a fixed height and then NaN (auto size) makes the menu measure itself again
            // with the changed items.
            this.Control_ContextMenu_Menu.Height = Double.NaN;

            this.Cursor = cursor;

            // 操作権がない場合、またはジョイスティック操作中はマウス操作をキャンセルする。
            if (false == this.isControlRight || this.isJoystickControl)
            {
                // When control right is lost or the joystick takes over, any drag and open box
                // zoom are cancelled. isDragging is cleared first, so the handlers and mouse
                // capture are released.
                this.isDragging = false;
                this.CloseBoxZoom();
            }
        }

        /// <summary>
        /// プリセットメニューなどの使用可能状態を切り替える。
        /// </summary>
        /// <param name="isEnable"></param>
        public void SetPresetAndHomePositionStatus(bool isEnable)
        {
            // 画面のサイズ切り替えを行った時にプリセットメニューなどを一時的に使用不可にされていたのを
            // 切り替え終了直後に画面のサイズリサイズ情報の通知を受けて使用可能にするために使用
            this.isChangingReceiveImage = (isEnable == true) ? false : true;
            // パンチルトが機能するカメラの場合
            if (this.isEnabledPTZ)
            {
                // isChangingReceiveImage becomes the inverse of isEnable, so later
                // SetControlStatus calls give the same result. An item is enabled only when its
                // prerequisites hold and isEnable is true. For example, with control right but no
                // stored home position, home position stays disabled even when isEnable is true.
                this.Control_MenuItem_HomePosition.IsEnabled = (this.isControlRight && this.homePositionInfo.IsFill) ? isEnable : false;
            }
            // パン・チルト・ズーム機能が省かれたカメラの場合（パンチルトが機能しないため、デジタルPTZ有効時のみ使用可能の制御が必要になる）
            else
            {
                this.Control_MenuItem_HomePosition.IsEnabled = (this.isControlRight && this.dptzHomePositionInfo.IsFill) ? isEnable : false;
            }
            // The same rule applies to presets, where Items.Count > 0 means at least one preset
            // exists.
            this.Control_MenuItem_Preset.IsEnabled = (this.isControlRight && this.Control_MenuItem_Preset.Items.Count > 0) ? isEnable : false;
        }

        /// <summary>プリセットメニューアイテム作成</summary>
        private void SetPresetMenuItem()
        {
            // Rebuilds the preset submenu from presetInfos. It checks preset numbers 0 to 63 and
            // skips any without a name.
            this.Control_MenuItem_Preset.Items.Clear();

            StackPanel presetPanel = new StackPanel();

            for (int i = 0; i < 64; i++)
            {
                string presetName = String.Empty;
                if (String.IsNullOrEmpty(presetName = presetInfos.GetPresetName(i)))
                {
                    continue;
                }

                // Uid stores the preset number as text, and the click handler parses it back to
                // look the preset up. Each item also forwards its left-button-up to
                // MenuItem_ForOpenFloatingWindow_PreviewMouseLeftButtonUp.
                MenuItem item = new MenuItem() { Header = presetName, Uid = i.ToString(), Style = (Style)this.FindResource("MenuItemCenter"), MinWidth = PRESET_MENUITEM_WIDTH };
                item.Click += new RoutedEventHandler(Control_MenuItem_Preset_Click);
                item.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(Control_MenuItem_PreviewMouseLeftButtonUp);
                presetPanel.Children.Add(item);
            }

            if (presetPanel.Children.Count > 0)
            {
                // A single preset gets the one-item style; with more, the first and last items get
                // the top and bottom styles and the rest keep MenuItemCenter.
                if (presetPanel.Children.Count == 1)
                {
                    ((MenuItem)presetPanel.Children[0]).Style = (Style)this.FindResource("MenuItemForOneMenuItem");
                }
                else if (presetPanel.Children.Count > 1)
                {
                    ((MenuItem)presetPanel.Children[0]).Style = (Style)this.FindResource("MenuItemTop");
                    ((MenuItem)presetPanel.Children[presetPanel.Children.Count - 1]).Style = (Style)this.FindResource("MenuItemBottom");
                }

                // All presets live in one wrapper item whose header is the panel, so the submenu
                // holds at most one item.
                MenuItem parenstMenu = new MenuItem() { Style = (Style)this.FindResource("MenuItemForPreset") };

                // プリセットメニューの数が多かった場合
                if (presetPanel.Children.Count > NUMBER_OF_PRESETS_TO_ENABLE_SCROLL_BAR)
                {
                    // More than 20 presets are wrapped in a ScrollViewer 482 px high, while 20 or
                    // fewer are shown at full length. With no presets, no wrapper is added and the
                    // submenu stays empty.
                    parenstMenu.Header = new ScrollViewer()
                    {
                        Height = HEIGHT_OF_MENU_MAX_PRESETS_REGISTERED,
                        Content = presetPanel,
                    };
                }
                // プリセットメニューの数が少なかった場合
                else
                {
                    parenstMenu.Header = presetPanel;
                }

                this.Control_MenuItem_Preset.Items.Add(parenstMenu);
            }
        }
        #endregion

        #region マウス操作の開始時の処理
        /// <summary>マウスボタンが押下された</summary>
        private void Control_UserControl_Video_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // What a press starts depends on crop mode, camera type and control right; with
            // IsScreenClickEvent false it is ignored.
            if (this.IsScreenClickEvent == false)
            {
                return;
            }

            if (this.cropMode != CurrentCameraInformation.CropModeList.Normal)
            {
                // In viewer or digital PTZ the press only starts a drag. That attaches the
                // mouse-up handler, which does the actual work on release.
                this.isDragging = true;
                return;
            }

            // 映像がパンチルト可能なカメラからのもの
            if (this.isEnabledPTZ)
            {
                // On a pan/tilt camera, a press while the joystick is controlling the camera does
                // nothing.
                if (this.isJoystickControl == false)
                {
                    if (this.isControlRight)
                    {
                        // Every press on a pan/tilt camera starts in normal control. The move
                        // handler switches to extended control once the pointer moves 5 px on
                        // either axis.
                        this.isCameraControlTypeNormal = true;
                        if (OperationMode.VectorDrag == this.CurrentOperationMode)
                        {
                            // Vector drag uses control coordinates because its arrow is drawn over
                            // the whole control.
                            this.startMousePositionForDrag = e.GetPosition(this);
                            this.isDragging = true;
                        }
                        else
                        {
                            // Box zoom uses image coordinates, clamped below into the image area
                            // so the rectangle starts inside the picture; for example, a press 10
                            // px left of the image becomes X 0.
                            this.startMousePositionForDrag = e.GetPosition(this.Control_Image_Video);

                            // ドラッグに対して、画角サイズが小さい場合、強制的に座標を補正する。
                            this.startMousePositionForDrag.X = Math.Max(this.startMousePositionForDrag.X, 0.0);
                            this.startMousePositionForDrag.X = Math.Min(this.startMousePositionForDrag.X, this.Control_Image_Video.Width);
                            this.startMousePositionForDrag.Y = Math.Max(this.startMousePositionForDrag.Y, 0.0);
                            this.startMousePositionForDrag.Y = Math.Min(this.startMousePositionForDrag.Y, this.Control_Image_Video.Height);
                            // A box-zoom tick still queued from the previous release is stopped so
                            // it cannot fire during the new drag.
                            updateStateTimer.Stop();
                            this.isDragging = true;
                        }
                        return;
                    }
                    else if (this.ControlCameraForPTZControl != null)
                    {
                        // 操作権が取れない場合は、パラメータなしで通知だけ行う。
                        ControlCameraForPTZControl(false, null);
                        return;
                    }
                }
            }
            // 映像がパンチルト可能なカメラでないもの
            else if (this.ControlCameraForPTZControl != null)
            {
                // On cameras without pan/tilt in normal crop mode, a press never starts a drag. It
                // only notifies with a null parameter, under the same full-screen rule as the
                // cursor.
                if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                {
                    ControlCameraForPTZControl(false, null);
                }
            }
        }
        #endregion

        #region マウス操作の終了時の処理
        /// <summary>ベクトルドラッグ操作終了</summary>
        private void Control_UserControl_Video_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs only while isDragging is true, because that setter attaches it. It finishes the
            // press according to camera type and crop mode, and it always clears isDragging at the
            // end.
            if (this.isEnabledPTZ)
            {
                switch (cropMode)
                {
                    // カメラ操作
                    case CurrentCameraInformation.CropModeList.Normal:
                        if (this.ControlCameraForPTZControl != null)
                        {
                            if (this.isCameraControlTypeNormal)
                            {
                                if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                                {
                                    // Still being in normal control means the pointer moved less
                                    // than 5 px, so the release is treated as a click that centres
                                    // the camera on that point.
                                    Point pos = e.GetPosition(this);
                                    // The image is centred in the control, so half the margin is
                                    // removed. For example, a control 1000 px wide with a 960 px
                                    // image turns a release at X 500 into 480, the image centre.
                                    double posX = pos.X - (this.ActualWidth - this.Control_Image_Video.Width) / 2;
                                    double posY = e.GetPosition(this).Y - (this.ActualHeight - this.Control_Image_Video.Height) / 2;
                                    Point position = new Point(posX, posY);

                                    ControlCameraForPTZControl(false, this.GetClickCenteringParameter(
                                        position, Control_Image_Video.Width, Control_Image_Video.Height));
                                }
                            }
                            else if (OperationMode.VectorDrag == this.CurrentOperationMode)
                            {
                                // For vector drag, the repeating speed timer stops, and then a
                                // stop is sent while extended control is still active, as StopPT
                                // requires.
                                this.updateStateTimer.Stop();
                                // パン・チルト停止
                                this.StopPT(false);
                            }
                            else if (OperationMode.BoxZoom == this.CurrentOperationMode)
                            {
                                // ボックスズームパラメータ取得
                                if (null != (this.boxZoomControlCameraParameter = this.GetBoxZoomControlCameraParameter()))
                                {
                                    // For box zoom, the parameter is kept and the timer sends it
                                    // after 10 ms; isDragging = false below leaves that timer
                                    // running. A null parameter, meaning a box too small or
                                    // covering the whole image, closes the box instead.
                                    this.updateStateTimer.Interval = new TimeSpan(0, 0, 0, 0, UPDATE_BOXZOOM_STATE_TIMER_INTERVAL);
                                    this.updateStateTimer.Start();
                                }
                                else
                                {
                                    this.CloseBoxZoom();
                                }
                            }
                        }
                        break;
                    // ビューワーPTZのトリミング位置設定
                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        if (this.FailControlCamera != null)
                        {
                            // On a pan/tilt camera, viewer PTZ clicks are refused with a status
                            // warning, and the camera is not moved.
                            this.FailControlCamera(StatusMessageControl.StatusMessageCode.Warning_PleaseEndViewerPTZ, AdminViewerMessageBox.MessageCode.None);
                        }
                        break;
                }
            }
            else
            {
                switch (this.cropMode)
                {
                    // ビューワーPTZのトリミング位置設定
                    case CurrentCameraInformation.CropModeList.ViewerPTZ:
                        // Viewer PTZ moves the trim rectangle, and only when one is set.
                        if (this.SetTrimCoordinates != null && this.currentViewerPTZTrimRect != Rect.Empty)
                        {
                            if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                            {
                                Point clickPosition = e.GetPosition(this.Control_Image_Video);
                                // The click's offset from the image centre is scaled from image
                                // pixels to trim pixels. For example, a 960 px image, a 640 px
                                // trim and a click at X 720 give (720 - 480) × 320 / 480 = 160.
                                int relativePositionX = (int)((clickPosition.X - Control_Image_Video.ActualWidth / 2) * (this.currentViewerPTZTrimRect.Width / TWO / (Control_Image_Video.ActualWidth / TWO)));
                                int relativePositionY = (int)((clickPosition.Y - Control_Image_Video.ActualHeight / 2) * (this.currentViewerPTZTrimRect.Height / TWO / (Control_Image_Video.ActualHeight / TWO)));
                                // The new coordinates are the trim rectangle's X and Y plus those
                                // offsets.
                                this.SetTrimCoordinates((int)(this.currentViewerPTZTrimRect.X + relativePositionX), (int)(this.currentViewerPTZTrimRect.Y + relativePositionY));
                            }
                        }
                        break;

                    case CurrentCameraInformation.CropModeList.DigitalPTZ:
                        if (this.ControlCameraForPTZControl != null)
                        {
                            if ((IsFullScreenMode == false) || (IsFullScreenMode == true && IsVisiblePanTiltSlider != true))
                            {
                                Point clickPosition = e.GetPosition(this.Control_Image_Video);
                                // Digital PTZ turns the offset from the image centre into -100 to
                                // 100 of half the image; for example, width 960 and a click at X
                                // 720 give 240 × 100 / 480 = 50.
                                int moveX = (int)((clickPosition.X - Control_Image_Video.ActualWidth / 2)
                                    * (DEFAULT_MOVABLE_VALUE / (Control_Image_Video.ActualWidth / 2)));
                                // Y is negated so a click above the centre gives a positive tilt.
                                // For example, height 540 and a click at Y 135 give -((135 - 270)
                                // × 100 / 270) = 50.
                                int moveY = -(int)((clickPosition.Y - Control_Image_Video.ActualHeight / 2)
                                    * (DEFAULT_MOVABLE_VALUE / (Control_Image_Video.ActualHeight / 2)));
                                ControlCameraParameter para = new ControlCameraParameter();
                                // Values are sent as "v" followed by a signed number. ToString
                                // already writes the minus sign, so only "+" is added, giving for
                                // example "v+50" or "v-20".
                                para.Pan = "v" + (0 <= moveX ? "+" : "") + moveX.ToString();
                                para.Tilt = "v" + (0 <= moveY ? "+" : "") + moveY.ToString();
                                ControlCameraForPTZControl(false, para);
                            }
                        }
                        break;
                }
            }

            // Detaches the drag handlers. Unless a box-zoom send is pending, it also stops the
            // timer and returns to normal control.
            this.isDragging = false;
        }
        #endregion

        #region マウス操作中の処理

        /// <summary>PTのドラッグ操作中</summary>
        private void Control_UserControl_Video_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Drag feedback exists only on pan/tilt cameras.
            if (false == this.isEnabledPTZ)
            {
                return;
            }

            // Cropped modes have no drag feedback, because their press only waits for the release.
            if (this.cropMode != CurrentCameraInformation.CropModeList.Normal)
            {
                return;
            }

            // ドラッグ状態判定
            if (this.isCameraControlTypeNormal)
            {
                if (this.CurrentOperationMode == OperationMode.VectorDrag)
                {
                    Point currentPos = e.GetPosition(this);
                    // Reaching 5 px on either axis switches to extended control and starts the 100
                    // ms timer that sends vector-drag speeds.
                    if (Math.Abs(currentPos.X - this.startMousePositionForDrag.X) >= DRAG_THRESHOLD_VALUE ||
                        Math.Abs(currentPos.Y - this.startMousePositionForDrag.Y) >= DRAG_THRESHOLD_VALUE)
                    {
                        this.isCameraControlTypeNormal = false;
                        this.updateStateTimer.Interval = new TimeSpan(0, 0, 0, 0, UPDATE_VECTOR_DRAG_STATE_TIMER_INTERVAL);
                        this.updateStateTimer.Start();
                    }
                }
                else if (this.CurrentOperationMode == OperationMode.BoxZoom)
                {
                    // Box zoom measures the threshold in clamped image coordinates, matching the
                    // start point. Here it only switches state; the timer starts on release.
                    Point currentPos = e.GetPosition(this.Control_Image_Video);
                    currentPos.X = Math.Max(currentPos.X, 0.0);
                    currentPos.X = Math.Min(currentPos.X, this.Control_Image_Video.Width);
                    currentPos.Y = Math.Max(currentPos.Y, 0.0);
                    currentPos.Y = Math.Min(currentPos.Y, this.Control_Image_Video.Height);
                    if (Math.Abs(currentPos.X - this.startMousePositionForDrag.X) >= DRAG_THRESHOLD_VALUE ||
                        Math.Abs(currentPos.Y - this.startMousePositionForDrag.Y) >= DRAG_THRESHOLD_VALUE)
                    {
                        this.isCameraControlTypeNormal = false;
                    }
                }
            }

            if (false == this.isCameraControlTypeNormal)
            {
                if (this.CurrentOperationMode == OperationMode.VectorDrag)
                {
                    // After the switch, each move updates the arrow and the amounts the timer
                    // sends.
                    Point endPointDrag = e.GetPosition(this);

                    //マウス位置を最大値でおさえる
                    int moveX = (int)Math.Min(Math.Max(endPointDrag.X - startMousePositionForDrag.X, -this.ActualWidth / DEVIDE_VALUE), this.ActualWidth / DEVIDE_VALUE);
                    // Both offsets are limited to half the control, with width taken from
                    // ActualWidth and height from Height. For example, with ActualWidth 960 a drag
                    // of 600 px to the right is cut to 480.
                    int moveY = (int)Math.Min(Math.Max(endPointDrag.Y - startMousePositionForDrag.Y, -this.Height / DEVIDE_VALUE), this.Height / DEVIDE_VALUE);

                    //移動点
                    Point movePoint = new Point(Math.Min(Math.Max(startMousePositionForDrag.X + moveX, 0), this.ActualWidth), Math.Min(Math.Max(startMousePositionForDrag.Y + moveY, 0), this.ActualHeight));
                    // The end point is also kept inside the control so the arrow is never drawn
                    // outside it.
                    this.Control_DrugArrow_VectorDrugAssist.SetArrowValue(startMousePositionForDrag, movePoint);

                    // The start thumb is centred on the press point only the first time it is
                    // shown.
                    if (this.Control_Thumb_VectorDrug_StartPoint.Visibility != System.Windows.Visibility.Visible)
                    {
                        this.Control_Thumb_VectorDrug_StartPoint.SetValue(Canvas.LeftProperty, (startMousePositionForDrag.X - this.Control_Thumb_VectorDrug_StartPoint.Width / TWO));
                        this.Control_Thumb_VectorDrug_StartPoint.SetValue(Canvas.TopProperty, (startMousePositionForDrag.Y - this.Control_Thumb_VectorDrug_StartPoint.Height / TWO));
                        this.Control_Thumb_VectorDrug_StartPoint.Visibility = System.Windows.Visibility.Visible;
                    }

                    // Converts the offset into a -100 to 100 amount of half the control; for
                    // example, ActualWidth 960 and moveX 240 give 240 / 4.8 = 50. The timer
                    // callback reads these fields.
                    this.vectorDrugAssistWidth = (int)(moveX / (this.ActualWidth / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS));
                    this.vectorDrugAssistHeight = (int)(moveY / (this.ActualHeight / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS));
                }
                else if (this.CurrentOperationMode == OperationMode.BoxZoom)
                {
                    Point endPoint = e.GetPosition(this.Control_Image_Video);

                    // Recomputes the rectangle. false means it still has zero size, and it is not
                    // shown until it has one.
                    bool isVisibleArea = this.SetBoxZoomVisibleArea(this.startMousePositionForDrag, endPoint);

                    if (isVisibleArea &&
                        this.Control_Rectangle_BoxZoom_VisibleArea.Visibility != System.Windows.Visibility.Visible)
                    {
                        // The first time the rectangle becomes visible, its movable region is set
                        // to the whole image.
                        this.Control_Rectangle_BoxZoom_VisibleArea.MovableRegion =
                            new Rect(0.0, 0.0, this.Control_Image_Video.Width, this.Control_Image_Video.Height);
                        this.Control_Rectangle_BoxZoom_VisibleArea.Visibility = System.Windows.Visibility.Visible;
                    }

                    this.Control_Image_ZoomIn.Visibility = System.Windows.Visibility.Collapsed;
                    this.Control_Image_ZoomOut.Visibility = System.Windows.Visibility.Collapsed;
                    // The zoom icon appears only when the inside of the rectangle, with both
                    // borders removed, is larger than the icon; with a 4 px border the width must
                    // exceed the icon width + 8.
                    if (this.Control_Rectangle_BoxZoom_VisibleArea.Width - this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness * TWO > this.Control_Image_ZoomIn.Width
                        && this.Control_Rectangle_BoxZoom_VisibleArea.Height - this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness * TWO > this.Control_Image_ZoomIn.Height)
                    {
                        if (this.isBoxZoomReduce)
                        {
                            this.Control_Image_ZoomOut.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            this.Control_Image_ZoomIn.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }
        #endregion

        #region マウス操作のキャンセル時の処理
        /// <summary>ベクトルドラッグはマウスキャプチャがとられており、他の画面を操作すると誤作動する恐れがあるため</summary>
        private void Control_UserControl_Video_CancelMouseOperation(object sender, MouseEventArgs e)
        {
            // Attached only during a drag, for lost capture and right-button release. It stops the
            // timer first so no further request goes out.
            this.updateStateTimer.Stop();

            if (this.isDragging)
            {
                if (false == this.isCameraControlTypeNormal)
                {
                    // StopPT needs extended control still active, so it runs before
                    // isCameraControlTypeNormal is reset below.
                    if (OperationMode.VectorDrag == CurrentOperationMode)
                    {
                        // パン・チルト停止
                        this.StopPT(false);
                    }
                    else if (OperationMode.BoxZoom == this.CurrentOperationMode)
                    {
                        // CloseBoxZoom hides the rectangle. The queued parameter is not sent
                        // because the timer was stopped above.
                        this.CloseBoxZoom();
                    }
                    this.isCameraControlTypeNormal = true;
                }

                // Detaches the handlers; releasing capture here does not re-enter this method,
                // because the setter removes it before releasing.
                this.isDragging = false;
            }
        }

        /// <summary>状態更新タイマーのコールバック</summary>
        private void UpdateStateTimerCallback(object sender, EventArgs e)
        {
            // The timer is stopped on every tick. Vector drag restarts it after sending, so
            // requests repeat for as long as the drag lasts, while box zoom leaves it stopped.
            updateStateTimer.Stop();
            if (CurrentOperationMode == OperationMode.VectorDrag)
            {
                if (ControlCameraForPTZControl != null)
                {
                    ControlCameraParameter para = null;
                    // Sends the latest amounts stored by the move handler. When the parameter
                    // object returns null, nothing is sent on that tick.
                    if (null != (para = VectorDragParameter.GetControlCameraParameterForControl(
                        vectorDrugAssistWidth, this.vectorDrugAssistHeight, int.MinValue)))
                    {
                        this.ControlCameraForPTZControl(false, para);
                    }
                }
                updateStateTimer.Start();
            }
            else if (OperationMode.BoxZoom == this.CurrentOperationMode)
            {
                // ボックスズームパラメータ送信
                if (this.ControlCameraForPTZControl != null && this.boxZoomControlCameraParameter != null)
                {
                    // The queued box-zoom parameter is sent once and cleared, and then the
                    // rectangle is closed.
                    this.ControlCameraForPTZControl(false, this.boxZoomControlCameraParameter);
                    this.boxZoomControlCameraParameter = null;
                }
                this.CloseBoxZoom();
            }
        }
        #endregion

        #region サイズ変更通知受け取った場合の処理
        /// <summary>画面サイズ変更</summary>
        public void ScreenResize(int width, int height)
        {
            // A running vector drag is stopped and ended first, because its amounts and arrow
            // depend on the old size.
            this.StopPT(false);
            this.isDragging = false;

            this.Width = width;
            this.Height = height;

            // Full screen fits the largest aspect-correct image inside the requested size.
            if (IsFullScreenMode == true)
            {
                //画像サイズ変更時にクリップされるのを防ぐため横幅
                double scY = width / this.aspectRaito.Width * this.aspectRaito.Height;
                // For example, 1920 × 1000 at 16:9 gives scY 1080 > 1000, so the width becomes
                // 1000 / 9 × 16 = 1777.8 and the image is 1777 × 1000. With 1920 × 1200 it is 1920
                // × 1080.
                double scX = ((scY > height) ? height / this.aspectRaito.Height * this.aspectRaito.Width : width);

                this.Control_Image_Video.Width = (int)scX;
                this.Control_Image_Video.Height = (int)((scY > height) ? height : scY);
            }
            else if ((width < minScreeenSize.Width) || (height < minScreeenSize.Height))
            {
                // Below the minimum, the control keeps the minimum size while the image takes the
                // requested width and a height derived from the aspect. For example, 400 × 225 at
                // 16:9 gives a 400 × 225 image in a 480 × 270 control.
                this.Width = minScreeenSize.Width;
                this.Height = minScreeenSize.Height;
                this.Control_Image_Video.Width = width;
                this.Control_Image_Video.Height = width / this.aspectRaito.Width * this.aspectRaito.Height;
            }
            else
            {
                // Otherwise the image simply takes the requested size.
                this.Control_Image_Video.Width = width;
                this.Control_Image_Video.Height = height;
            }

            // 画面サイズからベクトルドラッグの遊び角度を算出
            this.VectorDragParameter.BeginningAnglePlayPanDirection = (int)(BEGINNING_ANGLE_CAN_DRAG / (width / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS));
            // The play angle is the amount a 5 px drag produces in the -100 to 100 scale of the
            // move handler. Width 960 gives 5 / 4.8 = 1.04, truncated to 1; width 400 gives 5 / 2
            // = 2.5, truncated to 2.
            this.VectorDragParameter.BeginningAnglePlayTiltDirection = (int)(BEGINNING_ANGLE_CAN_DRAG / (height / DEVIDE_VALUE / JOYSTICK_PER_TO_PIXELS));
        }

        #endregion

        #region ボックスズーム終了時の処理
        /// <summary>
        /// ボックスズームを閉じる
        /// </summary>
        private void CloseBoxZoom()
        {
            // Acts only while a box zoom is in extended control. It runs through Dispatcher.Invoke
            // so it can also be reached from notification paths.
            if (CurrentOperationMode == OperationMode.BoxZoom && !isCameraControlTypeNormal)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    // パラメータ初期化、表示非表示切り替え
                    isCameraControlTypeNormal = true;
                    // The rectangle keeps its location with zero size, so the next drag starts
                    // from an empty box.
                    this.Control_Rectangle_BoxZoom_VisibleArea.RectValue = new Rect(this.Control_Rectangle_BoxZoom_VisibleArea.RectValue.Location, new Size());
                    this.Control_Rectangle_BoxZoom_VisibleArea.Visibility = System.Windows.Visibility.Collapsed;
                    // ズームイメージを解放
                    this.Control_Image_BoxZoom.Source = null;
                    // Resetting to zoom-in stops the Source setters from mirroring frames into the
                    // box.
                    this.isBoxZoomReduce = false;
                }));
            }
        }
        #endregion

        #region メニュー押下時の処理
        #region プリセットメニュー押下時の処理
        /// <summary>プリセットメニュー押下</summary>
        private void Control_MenuItem_Preset_Click(Object sender, RoutedEventArgs e)
        {
            // The preset number comes from the Uid set in SetPresetMenuItem. A missing
            // ControlCamera or a Uid that does not parse does nothing.
            MenuItem presetMenuItem = sender as MenuItem;
            if (this.ControlCamera != null && presetMenuItem != null && !String.IsNullOrEmpty(presetMenuItem.Uid))
            {
                int presetNo = -1;
                if (Int32.TryParse(presetMenuItem.Uid, out presetNo))
                {
                    // Pan/tilt cameras receive the stored parameter as it is. Other cameras
                    // receive a new parameter with only pan, tilt and zoom copied.
                    if (this.isEnabledPTZ)
                    {
                        // パンチルト対応カメラの場合は、プリセットのパラメータをそのまま送る。
                        this.ControlCamera(false, presetInfos.GetPresetInfo(presetNo).CameraParameter);
                    }
                    else
                    {
                        // パンチルト非対応のカメラの場合は、パン・チルト・ズームの値のみを送る。
                        ControlCameraParameter cameraParam = new ControlCameraParameter()
                        {
                            Pan = presetInfos.GetPresetInfo(presetNo).CameraParameter.Pan,
                            Tilt = presetInfos.GetPresetInfo(presetNo).CameraParameter.Tilt,
                            Zoom = presetInfos.GetPresetInfo(presetNo).CameraParameter.Zoom
                        };
                        this.ControlCamera(false, cameraParam);
                    }
                }
            }
        }
        #endregion

        #region ホームポジションメニュー押下時の処理
        /// <summary>ホームポジションメニュー押下</summary>
        private void Control_MenuItem_HomePosition_Click(Object sender, RoutedEventArgs e)
        {
            // Needs ControlCamera and a filled home position of the kind that matches the camera.
            if (this.ControlCamera != null)
            {
                if (this.isEnabledPTZ)
                {
                    // パンチルト対応カメラの場合
                    if (this.homePositionInfo.IsFill)
                    {
                        this.ControlCamera(false, homePositionInfo.CameraParameter);
                    }
                }
                else
                {
                    // パン・チルト・ズーム機能が省かれたカメラの場合は、デジタルPTZのホームポジションを使う。
                    if (this.dptzHomePositionInfo.IsFill)
                    {
                        this.ControlCamera(false, dptzHomePositionInfo.CameraParameter);
                    }
                }
            }

        }
        #endregion

        #region パノラマメニュー押下時の処理
        /// <summary>パノラマメニュー押下</summary>
        private void Control_MenuItem_Panorama_Checked(object sender, RoutedEventArgs e)
        {
            // Checked handlers copy the item's state into its property. The property's setter
            // writes the same IsChecked back, which causes no further change.
            this.IsOpenPanorama = this.Control_MenuItem_Panorama.IsChecked;
        }
        #endregion

        #region ビューワーPTZモードメニュー押下時の処理
        /// <summary>ビューワーPTZモードメニュー押下</summary>
        private void Control_MenuItem_ViewerPTZMode_Checked(object sender, RoutedEventArgs e)
        {
            // Raises the owner's Checked or Unchecked event according to the new state, then
            // refreshes the cursor and menus.
            this.IsViewerPTZMode = this.Control_MenuItem_ViewerPTZMode.IsChecked;
            if (this.Control_MenuItem_ViewerPTZMode.IsChecked)
            {
                if (this.MenuItem_ViewerPTZMode_Checked != null)
                {
                    this.MenuItem_ViewerPTZMode_Checked(sender, e);
                }
            }
            else
            {
                if (this.MenuItem_ViewerPTZMode_Unchecked != null)
                {
                    this.MenuItem_ViewerPTZMode_Unchecked(sender, e);
                }
            }
            this.SetControlStatus();
        }
        #endregion

        #region ビューワーデジタルPTZモードメニュー押下時の処理
        /// <summary>デジタルPTZモードメニュー押下</summary>
        private void Control_MenuItem_DigitalPTZMode_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern as viewer PTZ, but without a SetControlStatus call here;
            // ChangeDigitalPTZState performs the refresh.
            this.IsDigitalPTZMode = this.Control_MenuItem_DigitalPTZMode.IsChecked;
            if (this.Control_MenuItem_DigitalPTZMode.IsChecked)
            {
                if (this.MenuItem_DigitalPTZMode_Checked != null)
                {
                    this.MenuItem_DigitalPTZMode_Checked(sender, e);
                }
            }
            else
            {
                if (this.MenuItem_DigitalPTZMode_Unchecked != null)
                {
                    this.MenuItem_DigitalPTZMode_Unchecked(sender, e);
                }
            }
        }
        #endregion

        #region カメラコントロールメニュー押下時の処理
        /// <summary>カメラコントロールメニュー押下</summary>
        private void Control_MenuItem_CameraControl_Checked(object sender, RoutedEventArgs e)
        {
            this.IsOpenCameraControl = this.Control_MenuItem_CameraControl.IsChecked;
        }
        #endregion

        #region パンチルトスライダーが押下された場合
        /// <summary>パンチルトスライダーメニュー押下</summary>
        private void Control_MenuItem_PanTiltSlider_Checked(object sender, RoutedEventArgs e)
        {
            // Refreshes SetControlStatus because, in full screen, the slider's visibility decides
            // the cursor and whether clicks act.
            this.IsVisiblePanTiltSlider = this.Control_MenuItem_PanTiltSlider.IsChecked;

            this.SetControlStatus();
        }
        #endregion

        #region アドミンコントロールメニューが押下された場合
        /// <summary>アドミンコントロールメニュー押下</summary>
        private void Control_MenuItem_AdminControl_Checked(object sender, RoutedEventArgs e)
        {
            this.IsOpenAdminControl = this.Control_MenuItem_AdminControl.IsChecked;
        }
        #endregion

        #region ベクトルドラッグ/ボックスズーム切り替えメニューが押下された場合
        /// <summary>ベクトルドラッグ/ボックスズーム切り替えメニュー押下</summary>
        private void Control_MenuItem_VectorDragBoxZoom_Click(object sender, RoutedEventArgs e)
        {
            // Only forwards the click; CurrentOperationMode is not changed in this method.
            if (this.MenuItem_VectorDragBoxZoom_Click != null)
            {
                this.MenuItem_VectorDragBoxZoom_Click(sender, e);
            }
        }
        #endregion

        #region 受信画像サイズ変更メニュー押下時の処理
        /// <summary>受信画像サイズ変更</summary>
        private void Control_MenuItem_ReceiveImageSize_Click(object sender, RoutedEventArgs e)
        {
            // Maps the clicked item to a JPEG size category or an H.264 list index, updates
            // ReceiveImageSize and asks the owner to switch the stream.
            if (sender is MenuItem)
            {
                bool isH264 = false; int imageType = int.MinValue; ReceiveImageSizeInformations.ReceiveImageCategory sizeCategory = ReceiveImageSizeInformations.ReceiveImageCategory.None;
                if (sender == this.Control_MenuItem_ReceiveJpegImageSizeSmall)
                {
                    sizeCategory = ReceiveImageSizeInformations.ReceiveImageCategory.Small;
                }
                else if (sender == this.Control_MenuItem_ReceiveJpegImageSizeMiddle)
                {
                    sizeCategory = ReceiveImageSizeInformations.ReceiveImageCategory.Middle;
                }
                else if (sender == this.Control_MenuItem_ReceiveJpegImageSizeLarge)
                {
                    sizeCategory = ReceiveImageSizeInformations.ReceiveImageCategory.Large;
                }
                else if (sender == this.Control_MenuItem_ReceiveH264Image_1)
                {
                    imageType = 0;
                    isH264 = true;
                }
                else if (sender == this.Control_MenuItem_ReceiveH264Image_2)
                {
                    imageType = 1;
                    isH264 = true;
                }
                // For JPEG, the category's integer value indexes jpgImageSizeList, so the list
                // must follow the numeric order of Small, Middle and Large. The size is set before
                // the owner is called, so the checkmarks already show JPEG.
                if (!isH264)
                {
                    // H.264を選択して、JPEGに戻る時に、プロパティを設定しておかないと、
                    // 戻っていても、「H.264の受信したの？」となるため必須。
                    ReceiveImageSize = this.jpgImageSizeList[(int)sizeCategory].ImageSizeValue;
                    if (this.ChangeReceiveJpegImageSize != null)
                    {
                        this.ChangeReceiveJpegImageSize(ReceiveImageSize);
                    }
                }
                else
                {
                    // For H.264, items 1 and 2 map to list indices 0 and 1. The owner receives the
                    // stream number, not the size.
                    ReceiveImageSize = this.h264ImageSizeList[imageType].ImageSizeValue;
                    if (this.ChangeReceiveH264ImageSize != null)
                    {
                        this.ChangeReceiveH264ImageSize(this.h264ImageSizeList[imageType].StreamNumber);
                    }
                }
                ((MenuItem)sender).IsChecked = true;
            }

        }
        #endregion

        #region 静止画取得メニュー押下時の処理
        /// <summary>静止画取得メニュー押下</summary>
        private void Control_MenuItem_SnapShot_Click(object sender, RoutedEventArgs e)
        {
            // Only forwards the snapshot request.
            if (this.MenuItem_SnapShot_Click != null)
            {
                this.MenuItem_SnapShot_Click(sender, e);
            }
        }

        #endregion

        #region 音声受信メニューが押下された場合
        /// <summary>音声受信メニュー押下</summary>
        private void Control_MenuItem_RecvAudio_Checked(object sender, RoutedEventArgs e)
        {
            this.IsOpenRecvAudio = this.Control_MenuItem_RecvAudio.IsChecked;
        }
        #endregion

        #region 音声送信メニュー押下された場合
        /// <summary>音声送信メニュー押下</summary>
        private void Control_MenuItem_SendAudio_Checked(object sender, RoutedEventArgs e)
        {
            this.IsOpenSendAudio = this.Control_MenuItem_SendAudio.IsChecked;
        }
        #endregion

        #region イベントメニュー押下された場合
        /// <summary>イベントメニュー押下</summary>
        private void Control_MenuItem_Event_Checked(object sender, RoutedEventArgs e)
        {
            this.IsOpenEvent = this.Control_MenuItem_Event.IsChecked;
        }
        #endregion

        #region SDカードへの記録開始メニュー押下時の処理
        /// <summary>SDカードへの記録開始・停止押下</summary>
        private void Control_MenuItem_RecToSD_Click(object sender, RoutedEventArgs e)
        {
            // Start or stop is decided by comparing the header with the start label, which
            // CameraInformationCompleted keeps in step with the camera's record state. A header
            // showing the start label sends on; anything else sends off.
            if (this.ControlCamera != null)
            {
                if (this.isControlRight)
                {
                    RecordVideoSDCardParameter para = new RecordVideoSDCardParameter()
                    {
                        SDCardRecManual = ((string)this.Control_MenuItem_RecToSD.Header == (string)AdminViewerResource.GetResource("Other_StartRecToSD")) ? RecordVideoSDCardParameter.OnOff.on : RecordVideoSDCardParameter.OnOff.off
                    };

                    this.ControlCamera(false, para);
                }
            }
        }
        #endregion

        #region カメラの操作権関係のメニュー押下時の処理
        /// <summary>ビデオ操作権取得メニュー押下</summary>
        private void Control_MenuItem_ControlRight_Click(Object sender, RoutedEventArgs e)
        {
            // The same item claims or yields control right, matching the header SetControlStatus
            // set from isControlRight.
            if (!this.isControlRight)
            {
                if (this.ClaimControlRight != null)
                {
                    this.ClaimControlRight();
                }
            }
            else
            {
                if (this.YieldControlRight != null)
                {
                    this.YieldControlRight();
                }
            }
        }
        #endregion

        #region ドロップアウト動作のボタンが押下された
        /// <summary>ドロップアウトのための通常ビューワーの操作</summary>
        private void Control_MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Forwarded for both this item and every preset item created in SetPresetMenuItem.
            if (this.MenuItem_ForOpenFloatingWindow_PreviewMouseLeftButtonUp != null)
            {
                this.MenuItem_ForOpenFloatingWindow_PreviewMouseLeftButtonUp(sender, e);
            }
        }
        #endregion

        #region ノーマルモードへ戻るメニュー押下時の処理
        /// <summary>ノーマルモードへ戻るメニュー押下</summary>
        private void Control_MenuItem_EndFullScreen_Click(Object sender, RoutedEventArgs e)
        {
            // Returning to normal also collapses the context menu and reruns SetControlStatus
            // through the IsFullScreenMode setter.
            this.IsFullScreenMode = false;
        }
        #endregion

        #endregion

        #region メニューの使用可能状態が変化した場合の処理
        /// <summary>メニューのEnabledプロパティ変更のイベントハンドラ</summary>
        private void Control_MenuItem_IsEnabledChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copies an item's new IsEnabled into the matching IsEnabled* property, keeping the
            // dependency property in step when the item changes by some other route. Items not
            // listed are ignored.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                if (menuItem == this.Control_MenuItem_Panorama)
                {
                    this.IsEnabledPanorama = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_ViewerPTZMode)
                {
                    this.IsEnabledViewerPTZMode = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_DigitalPTZMode)
                {
                    this.IsEnabledDigitalPTZMode = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_CameraControl)
                {
                    this.IsEnabledCameraControl = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_AdminControl)
                {
                    this.IsEnabledAdminControl = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_RecvAudio)
                {
                    this.IsEnabledRecvAudio = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_SendAudio)
                {
                    this.IsEnabledSendAudio = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_Event)
                {
                    this.IsEnabledEvent = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_ChenageNormalMode)
                {
                    this.IsEnabledChenageNormalMode = menuItem.IsEnabled;
                }
                else if (menuItem == this.Control_MenuItem_ReceiveImageSize)
                {
                    this.IsEnabledReceiveImageSizeControl = menuItem.IsEnabled;
                }
            }
        }
        #endregion

        #region ボックスズーム操作処理
        /// <summary>
        /// ボックスズーム、マウス座標から表示エリアを作る
        /// </summary>
        private bool SetBoxZoomVisibleArea(Point startPoint, Point endPoint)
        {
            // Builds the box from the press point and the current pointer while keeping the image
            // aspect and bounds. It also places the thumbs and zoom icons and sets the zoom
            // direction. It returns false when the box would have zero width or height.
            endPoint.X = Math.Min(endPoint.X, this.Control_Image_Video.Width);
            endPoint.X = Math.Max(endPoint.X, 0.0);
            endPoint.Y = Math.Min(endPoint.Y, this.Control_Image_Video.Height);
            endPoint.Y = Math.Max(endPoint.Y, 0.0);

            double newWidth = endPoint.X - startPoint.X;
            double newHeight = endPoint.Y - startPoint.Y;

            // The height follows the width through the aspect, capped by the room to the image
            // edge in the drag direction. For example, start (100,100) and end (420,400) on a
            // 960×540 image at 16:9 give min(320 × 9 / 16 = 180, 440) = 180.
            newHeight = Math.Min(Math.Abs(newWidth) * this.aspectRaito.Height / this.aspectRaito.Width,
                (newHeight > 0) ? this.Control_Image_Video.Height - startPoint.Y : startPoint.Y);

            // The width is then recomputed from the capped height, so the aspect still holds when
            // the cap applied; the example stays at 320.
            newWidth = Math.Abs(newHeight) * this.aspectRaito.Width / this.aspectRaito.Height;
            if (newHeight == 0.0 || newWidth == 0.0)
            {
                return false;
            }

            // The end point is rebuilt using the drag's signs, giving (420, 280) in the example.
            endPoint.X = newWidth * Math.Sign(endPoint.X - startPoint.X) + startPoint.X;
            endPoint.Y = newHeight * Math.Sign(endPoint.Y - startPoint.Y) + startPoint.Y;

            if (startPoint.X == endPoint.X || startPoint.Y == endPoint.Y)
            {
                return false;
            }

            // エリアが表示領域を超えることはないので、処理は行わない。
            this.Control_Rectangle_BoxZoom_VisibleArea.RectValue = new Rect(startPoint, endPoint);
            // The outer frame is black and the inner frame blue, so the box stays visible on both
            // light and dark pictures.
            this.Control_Rectangle_BoxZoom_VisibleArea.BorderBrush = COLOR_BLACK;

            // 枠線の中間に青い枠線
            Rect innerVisibleAreaRect = this.Control_Rectangle_BoxZoom_VisibleArea.RectValue;
            // The inner blue frame sits 1 px inside the black one and is 2 px smaller in each
            // direction.
            Point innerStartPoint = new Point(innerVisibleAreaRect.X + 1, this.Control_Rectangle_BoxZoom_VisibleArea.RectValue.Y + 1);
            Point innerEndPoint = new Point(innerStartPoint.X + this.Control_Rectangle_BoxZoom_VisibleArea.RectValue.Width - 2,
                innerStartPoint.Y + this.Control_Rectangle_BoxZoom_VisibleArea.RectValue.Height - 2);
            this.Control_Rectangle_BoxZoom_VisibleAreaTop.RectValue = new Rect(innerStartPoint, innerEndPoint);
            this.Control_Rectangle_BoxZoom_VisibleAreaTop.BorderBrush = COLOR_BLUE;

            // The corner thumbs are pulled inward by half the outer border, 2 px for the 4 px
            // border, on the side the drag points to.
            double halfThickness = this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness / 2;
            double ofsetSignX = (endPoint.X - startPoint.X) > 0 ? halfThickness : -halfThickness;
            double ofsetSignY = (endPoint.Y - startPoint.Y) > 0 ? halfThickness : -halfThickness;
            this.Control_Thumb_BoxZoom_StartPoint.SetValue(Canvas.LeftProperty,
                startPoint.X - this.Control_Thumb_BoxZoom_StartPoint.Width / 2 + ofsetSignX);
            this.Control_Thumb_BoxZoom_StartPoint.SetValue(Canvas.TopProperty,
                startPoint.Y - this.Control_Thumb_BoxZoom_StartPoint.Height / 2 + ofsetSignY);
            this.Control_Thumb_BoxZoom_EndPointBottom.SetValue(Canvas.LeftProperty,
                endPoint.X - this.Control_Thumb_BoxZoom_EndPointBottom.Width / 2 - ofsetSignX);
            this.Control_Thumb_BoxZoom_EndPointBottom.SetValue(Canvas.TopProperty,
                endPoint.Y - this.Control_Thumb_BoxZoom_EndPointBottom.Height / 2 - ofsetSignY);
            this.Control_Thumb_BoxZoom_EndPointTop.SetValue(Canvas.LeftProperty,
                endPoint.X - this.Control_Thumb_BoxZoom_EndPointTop.Width / 2 - ofsetSignX);
            this.Control_Thumb_BoxZoom_EndPointTop.SetValue(Canvas.TopProperty,
                endPoint.Y - this.Control_Thumb_BoxZoom_EndPointTop.Height / 2 - ofsetSignY);

            // The icon grid sits border + 2 from the left or top when the drag went right or down.
            // Otherwise it is measured back from the far side by the icon size, so the icons stay
            // at the drag's start corner.
            this.Control_Grid_ZoomImages.SetValue(Canvas.LeftProperty, (startPoint.X < endPoint.X) ?
                this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness + 2:
                this.Control_Rectangle_BoxZoom_VisibleArea.Width - this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness + 2
                    - this.Control_Image_ZoomIn.Width);
            this.Control_Grid_ZoomImages.SetValue(Canvas.TopProperty, (startPoint.Y < endPoint.Y) ?
                this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness + 2:
                this.Control_Rectangle_BoxZoom_VisibleArea.Height - this.Control_Rectangle_BoxZoom_VisibleArea.BorderThickness + 2
                    - this.Control_Image_ZoomIn.Height);

            // 右方向へのドラッグはズームイン、左方向へのドラッグはズームアウト
            if (ofsetSignX > 0)
            {
                // Dragging right zooms in and shows no picture inside the box. Dragging left zooms
                // out and copies the current frame into the box, which the Source setters keep
                // refreshing.
                this.Control_Image_BoxZoom.Source = null;
                this.isBoxZoomReduce = false;
            }
            else
            {
                this.Control_Image_BoxZoom.Source = this.Control_Image_Video.Source;
                this.isBoxZoomReduce = true;
            }

            return true;
        }

        /// <summary>ボックスズーム終了（マウス座標と映像サイズからカメラ制御用パラメータを作る）</summary>
        private ControlCameraParameter GetBoxZoomControlCameraParameter()
        {
            // Turns the finished box into one camera request: an absolute pan/tilt for its centre
            // plus, where the zoom limits allow, a relative zoom.
            Rect visibleAreaRect = this.Control_Rectangle_BoxZoom_VisibleArea.RectValue;

            // 表示領域サイズが映像サイズと同じで、表示領域の位置が0,0の場合、ボックスズームをキャンセル
            if (visibleAreaRect.Size.Equals(this.Control_Image_Video.RenderSize) && visibleAreaRect.X == 0 && visibleAreaRect.Y == 0)
            {
                // A box equal to the whole image at the origin would change nothing, so no request
                // is made.
                return null;
            }
            // Both sides must be under 5 px to cancel, so a thin but long box still counts.
            if (visibleAreaRect.Width < BOXZOOM_VISIBLEAREA_MIN_WIDTH && visibleAreaRect.Height < BOXZOOM_VISIBLEAREA_MIN_HEIGHT)
            {
                return null;
            }

            // The box may first be moved and enlarged to respect the pan/tilt limits before its
            // centre is used.
            Rect visibleAreaRectTmp = this.GetBoxZoomVisibleAreaRect();

            // 表示エリア中心座標
            Point centerPointVideo = new Point(visibleAreaRectTmp.X + visibleAreaRectTmp.Width / TWO,
                visibleAreaRectTmp.Y + visibleAreaRectTmp.Height / TWO);
            // The centre is converted to absolute pan/tilt exactly as a click would be.
            ControlCameraParameter para = this.GetClickCenteringParameter(
                centerPointVideo, this.Control_Image_Video.Width, this.Control_Image_Video.Height);

            // ズーム処理
            if (isBoxZoomReduce)
            {
                // Zoom-out sends the image-to-box width ratio × 100, and only while zoom is below
                // its movable maximum; for example, a 960 px image and a 320 px box give "v+300".
                if (currentCameraInformation.Zoom < currentCameraInformation.ZoomMovableLimitMax)
                {
                    para.Zoom = "v+" + (Math.Round(Control_Image_Video.Width * 100 / visibleAreaRectTmp.Width)).ToString();
                }
            }
            else
            {
                if (currentCameraInformation.Zoom > currentCameraInformation.ZoomMovableLimitMin)
                {
                    // Zoom-in sends the box-to-image ratio × 100, only above the movable minimum;
                    // for example, 320 in 960 gives "v+33". Otherwise no zoom is set, and only pan
                    // and tilt are sent.
                    para.Zoom = "v+" + (Math.Round(visibleAreaRectTmp.Width * 100 / Control_Image_Video.Width)).ToString();
                }
            }

            return para;
        }

        /// <summary>
        /// Limitに重ならない中心座標の取得
        /// 実際のボックスズームは表示エリアと同じサイズなので、表示エリアの中心と適切な中心座標の差分を求め、
        /// ボックスズーム枠も移動させる必要がある
        /// </summary>
        /// <returns></returns>
        private Rect GetBoxZoomVisibleAreaRect()
        {
            // Zoom-out boxes are returned unchanged; only zoom-in boxes are limited.
            Rect visibleAreaRect = this.Control_Rectangle_BoxZoom_VisibleArea.RectValue;

            if (this.isBoxZoomReduce)
            {
                return visibleAreaRect;
            }

            // 中心点
            Point centerPointVideo = new Point(visibleAreaRect.X + visibleAreaRect.Width / TWO,
                visibleAreaRect.Y + visibleAreaRect.Height / TWO);

            // 動作可能範囲最大値,動作可能範囲最小値
            double limitPanMax = currentCameraInformation.PanMovableLimitMax - currentCameraInformation.Pan;
            // Limits are taken relative to the current pan. Without an admin login, the control
            // limits replace the movable ones.
            double limitPanMin = currentCameraInformation.PanMovableLimitMin - currentCameraInformation.Pan;

            // 制限付き制御時には考慮範囲を広げる
            if (!this.IsConnectedAdmin)
            {
                limitPanMax = currentCameraInformation.PanControlLimitMax - currentCameraInformation.Pan;
                limitPanMin = currentCameraInformation.PanControlLimitMin - currentCameraInformation.Pan;
            }

            // The formula maps a pan difference equal to Zoom onto the full image width, with the
            // current pan at the image centre. For example, pan 16000, limit 17000, Zoom 6000 and
            // width 960 give 1000 × 960 / 6000 + 480 = 640, so the centre may not go right of X
            // 640.
            limitPanMax = limitPanMax * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Width / TWO;
            limitPanMin = limitPanMin * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Width / TWO;

            // X方向のLimit値内に中心座標を修正
            if (centerPointVideo.X > limitPanMax)
            {
                // The centre X is clamped to the nearer limit line.
                centerPointVideo.X = limitPanMax;
            }
            else if (centerPointVideo.X < limitPanMin)
            {
                centerPointVideo.X = limitPanMin;
            }

            // 動作可能範囲最大値,動作可能範囲最小値
            double limitTiltMax = currentCameraInformation.Tilt - currentCameraInformation.TiltMovableLimitMax;
            // Tilt differences are taken the other way round because screen Y grows downwards, and
            // the width-based scale is reused for them. isSetLimit, computed next from the movable
            // limits, is false when a limit equals 9000 (90 × TO_PT) in magnitude and the centre
            // lies beyond it. In that case the box keeps its size even if the centre moves.
            double limitTiltMin = currentCameraInformation.Tilt - currentCameraInformation.TiltMovableLimitMin;

            // チルト値が最大,最小値に達していなければLimit値を適用
            bool isSetLimit = !((Math.Abs(currentCameraInformation.TiltMovableLimitMin) == 90 * TO_PT
                && centerPointVideo.Y > limitTiltMin * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Height / TWO)
                || (Math.Abs(currentCameraInformation.TiltMovableLimitMax) == 90 * TO_PT
                && centerPointVideo.Y < limitTiltMax * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Height / TWO));

            // 制限付き制御時には考慮範囲を広げる
            if (!this.IsConnectedAdmin)
            {
                // The control-limit override comes after isSetLimit, so isSetLimit always uses the
                // movable limits.
                limitTiltMax = currentCameraInformation.Tilt - currentCameraInformation.TiltControlLimitMax;
                limitTiltMin = currentCameraInformation.Tilt - currentCameraInformation.TiltControlLimitMin;
            }

            limitTiltMax = limitTiltMax * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Height / TWO;
            limitTiltMin = limitTiltMin * Control_Image_Video.Width / currentCameraInformation.Zoom + Control_Image_Video.Height / TWO;

            // Y方向のLimit値内に中心座標を修正
            if (centerPointVideo.Y > limitTiltMin)
            {
                // The centre Y is clamped to the nearer limit line.
                centerPointVideo.Y = limitTiltMin;
            }
            else if (centerPointVideo.Y < limitTiltMax)
            {
                centerPointVideo.Y = limitTiltMax;
            }

            // Without isSetLimit, the original width and height are kept around the possibly moved
            // centre.
            double baseWidth = Control_Rectangle_BoxZoom_VisibleArea.RectValue.Width;
            double baseHeight = Control_Rectangle_BoxZoom_VisibleArea.RectValue.Height;
            // Limit値に合わせて中心座標を修正した場合、表示エリアサイズの拡大
            if (isSetLimit)
            {
                // 視野サイズの大きさが同じになるよう相対位置が同じ点が中心となるように表示エリアサイズを調整する。
                if (visibleAreaRect.X + visibleAreaRect.Width / TWO >= centerPointVideo.X)
                {
                    // The new size reaches from the new centre to the original box's far edge and
                    // back, so the original area stays inside. For example, a box from X 600 to
                    // 920 whose centre moved from 760 to 640 gets (920 - 640) × 2 = 560. An
                    // unmoved centre gives back the original width.
                    baseWidth = (visibleAreaRect.X + visibleAreaRect.Width - centerPointVideo.X) * TWO;
                }
                else
                {
                    baseWidth = (centerPointVideo.X - visibleAreaRect.X) * TWO;
                }

                if (visibleAreaRect.Y + visibleAreaRect.Height / TWO >= centerPointVideo.Y)
                {
                    baseHeight = (visibleAreaRect.Y + visibleAreaRect.Height - centerPointVideo.Y) * TWO;
                }
                else
                {
                    baseHeight = (centerPointVideo.Y - visibleAreaRect.Y) * TWO;
                }

                // 表示エリアのアスペクト比を映像に合わせて補正する
                if (baseHeight > baseWidth * Control_Image_Video.Height / Control_Image_Video.Width) //横を拡大して収める
                {
                    // The smaller side is grown so the box matches the image aspect again.
                    baseWidth = baseHeight * Control_Image_Video.Width / Control_Image_Video.Height;
                }
                else //縦を拡大して収める
                {
                    baseHeight = baseWidth * Control_Image_Video.Height / Control_Image_Video.Width;
                }
            }

            // The result is centred on the clamped point.
            visibleAreaRect = new Rect(
                centerPointVideo.X - baseWidth / TWO,
                centerPointVideo.Y - baseHeight / TWO,
                baseWidth,
                baseHeight);

            return visibleAreaRect;
        }
        #endregion

        #region クリック位置に相当するカメラ制御用パラメータ算出
        /// <summary>
        /// クリック位置に相当するカメラ制御用パラメータ算出
        /// </summary>
        /// <param name="position">クリック位置</param>
        /// <param name="screenWidth">画面サイズ横</param>
        /// <param name="screenHeight">画面サイズ縦</param>
        /// <returns>カメラ制御用パラメータ</returns>
        private ControlCameraParameter GetClickCenteringParameter(Point position, double screenWidth, double screenHeight)
        {
            // Converts a point in image pixels into absolute pan and tilt using PTOnScreen, built
            // from the movable limits and the current pan, tilt and zoom. Under view restriction,
            // the values are then pulled inside bounds derived from the control limits.
            PTOnScreen ptOnScreen =
                    new PTOnScreen((int)screenWidth, (int)screenHeight,
                        currentCameraInformation.PanMovableLimitMin, currentCameraInformation.PanMovableLimitMax,
                        currentCameraInformation.TiltMovableLimitMin, currentCameraInformation.TiltMovableLimitMax,
                        currentCameraInformation.ZoomMovableLimitMin, currentCameraInformation.ZoomMovableLimitMax);
            ptOnScreen.SetCamParam(
                currentCameraInformation.Pan, currentCameraInformation.Tilt,
                currentCameraInformation.Zoom);

            ptOnScreen.SetClickXY((int)position.X, (int)position.Y);
            ptOnScreen.ConvertPixelsToDeg();

            int panValue = ptOnScreen.GetAnglePan();
            int tiltValue = ptOnScreen.GetAngleTilt();

            // 制限情報が非適用の場合変更はない
            if (currentCameraInformation.IsViewRestriction)
            {
                // Pan is adjusted only when view restriction is on and the movable pan limits
                // differ from the control limits.
                if ((currentCameraInformation.PanMovableLimitMin != currentCameraInformation.PanControlLimitMin)
                    || (currentCameraInformation.PanMovableLimitMax != currentCameraInformation.PanControlLimitMax))
                {
                    int panMin = currentCameraInformation.PanMovableLimitMin;
                    int panMax = currentCameraInformation.PanMovableLimitMax;

                    // 制限情報が適応で変更が可能な場合のみ現在の上限、下限を取る
                    if (currentCameraInformation.PanMovableLimitMin != currentCameraInformation.PanControlLimitMin)
                    {
                        // The bound widens by half the minimum zoom and narrows by half the
                        // current zoom, in integer arithmetic. For example, control min -10000,
                        // ZoomControlLimitMin 6000 and Zoom 2000 give -10000 - 3000 + 1000 =
                        // -12000.
                        panMin = currentCameraInformation.PanControlLimitMin
                            - ((currentCameraInformation.ZoomControlLimitMin + 1) / TWO)
                            + ((currentCameraInformation.Zoom + 1) / TWO);
                    }

                    if (currentCameraInformation.PanMovableLimitMax != currentCameraInformation.PanControlLimitMax)
                    {
                        // The maximum bound is derived in the same way, with the signs reversed.
                        panMax = currentCameraInformation.PanControlLimitMax
                            + ((currentCameraInformation.ZoomControlLimitMin + 1) / TWO)
                            - ((currentCameraInformation.Zoom + 1) / TWO);
                    }

                    // パンの値が際限値を逸脱していたら近い方の際限値を設定する
                    if (panValue < panMin || panMax < panValue)
                    {
                        // An out-of-range value is replaced by whichever bound is closer to the
                        // current pan, not to the clicked target.
                        panValue = (Math.Abs(currentCameraInformation.Pan - panMin) > Math.Abs(panMax - currentCameraInformation.Pan))
                            ? panMax : panMin;
                    }
                }

                if ((currentCameraInformation.TiltMovableLimitMin != currentCameraInformation.TiltControlLimitMin)
                    || (currentCameraInformation.TiltMovableLimitMax != currentCameraInformation.TiltControlLimitMax))
                {
                    int tiltMin = currentCameraInformation.TiltMovableLimitMin;
                    int tiltMax = currentCameraInformation.TiltMovableLimitMax;

                    if (currentCameraInformation.TiltMovableLimitMin != currentCameraInformation.TiltControlLimitMin)
                    {
                        // Tilt uses half the vertical view, Zoom × aspect height / aspect width,
                        // in integer arithmetic. For example, 16:9 and Zoom 6000 give (54000 + 15)
                        // / 32 = 1687.
                        tiltMin = currentCameraInformation.TiltControlLimitMin
                            - (currentCameraInformation.ZoomControlLimitMin * (int)this.aspectRaito.Height + ((int)this.aspectRaito.Width - 1)) / ((int)this.aspectRaito.Width * TWO)
                            + (currentCameraInformation.Zoom * (int)this.aspectRaito.Height + ((int)this.aspectRaito.Width - 1)) / ((int)this.aspectRaito.Width * TWO);
                    }

                    if (currentCameraInformation.TiltMovableLimitMax != currentCameraInformation.TiltControlLimitMax)
                    {
                        tiltMax = currentCameraInformation.TiltControlLimitMax
                            + (currentCameraInformation.ZoomControlLimitMin * (int)this.aspectRaito.Height + ((int)this.aspectRaito.Width - 1)) / ((int)this.aspectRaito.Width * TWO)
                            - (currentCameraInformation.Zoom * (int)this.aspectRaito.Height + ((int)this.aspectRaito.Width - 1)) / ((int)this.aspectRaito.Width * TWO);
                    }

                    // チルトの値が際限値を逸脱していたら近い方の際限値を設定する
                    if (tiltValue < tiltMin || tiltMax < tiltValue)
                    {
                        // Same rule as pan: the bound closer to the current tilt replaces an
                        // out-of-range value.
                        tiltValue = (Math.Abs(currentCameraInformation.Tilt - tiltMin) > Math.Abs(tiltMax - currentCameraInformation.Tilt))
                            ? tiltMax : tiltMin;
                    }
                }
            }

            // Returns absolute values as plain numbers, without the "v" prefix used for relative
            // moves. Zoom is left unset for the caller to fill.
            ControlCameraParameter para = new ControlCameraParameter() { Pan = panValue.ToString(), Tilt = tiltValue.ToString() };

            return para;
        }
        #endregion

        #endregion
    }
}
