/*
 * Manages the frame-rate combo box and the H.264 receive check box. Frame rates are kept as
 * thousandths of a frame per second: they are shown through a resource template, stored in the
 * registry and sent to ChangeFrameRate whenever the selection changes. The check box drives a
 * small state machine. Without a decoder, it shows the license agreement dialog, then either
 * registers a decoder already present or starts a download that finishes in DownloadCompleted.
 * With a decoder, it turns H.264 off, first switching the stream to JPEG when H.264 is being
 * received and finishing once ChangeSessionCompleted reports the JPEG stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.Tools;
using Microsoft.Win32;
using Selnevel.Common.NetWork;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// FrameRateControl.xaml の相互作用ロジック
    /// </summary>
    public partial class FrameRateControl : AdminControlBase
    {
        /// <summary>
        /// フレームレートリスト
        /// </summary>
        private ReadOnlyCollection<int> FRAMERATE_LIST = Array.AsReadOnly<int>(new int[] { 30000, 15000, 10000, 6000, 5000, 3000, 2000, 1000, 600, 500, 300, 200 });

        /// <summary>
        /// 保存先レジストリ
        /// </summary>
        private const string REGISTRY_KEY_FRAMERATE_SETTINGS = "FramerateSettings";

        /// <summary>
        /// 無効化されたフレームレート情報
        /// </summary>
        private const int UNAUTO_FRAMERATE = 0x10000;

        /// <summary>
        /// 16ビットを有効化するビットマスク
        /// </summary>
        private const int FRAMERATE = 0xFFFF;

        /// <summary>
        /// Replaced by SetH264DllDownloader. The completion handler is attached in the constructor
        /// and again there.
        /// </summary>
        private H264DecDownloader h264DllDownloader = new H264DecDownloader();
        /// <summary>
        /// True once a decoder is registered and accepted by ChangeH264StatusCompleted, or handed
        /// in through SetH264DllDownloader. The check box's click handler branches on it.
        /// </summary>
        private bool isDownloaded = false;
        /// <summary>
        /// isReceiveH264 and h264ImageSize record the current stream from ChangeSessionCompleted.
        /// The size is used to request the same size as JPEG when H.264 is turned off.
        /// </summary>
        private bool isReceiveH264 = false;
        private Size h264ImageSize = Size.Empty;
        /// <summary>
        /// Set when turning H.264 off has to switch the stream first. ChangeSessionCompleted
        /// consumes it on the next JPEG session and replays the check box click.
        /// </summary>
        private bool isReceiveImageChangedForCheckBox = false;

        /// <summary>
        /// H264受信ステータス変更完了イベント型
        /// </summary>
        /// <param name="isEnabled"></param>
        public delegate bool ChangeH264StatusCompletedDelegate(bool isEnabled);


        /// <summary>
        /// フレームレート変更イベントハンドラ
        /// </summary>
        public MainPage.ChangeFrameRateDelegate ChangeFrameRate;
        /// <summary>
        /// 受信画像変更イベントハンドラ
        /// </summary>
        public MainPage.ChangeReceiveJpegImageSizeDelegate ChangeReceiveJpegImageSize;
        /// <summary>
        /// ステータスメッセージ表示イベントハンドラ
        /// </summary>
        public StatusMessageControl.SetStatusMessageDelegate SetStatusMessage;
        /// <summary>
        /// H264受信ステータス変更完了イベントハンドラ
        /// </summary>
        public ChangeH264StatusCompletedDelegate ChangeH264StatusCompleted;
        /// <summary>
        /// デコードAPIのアンロード処理イベントハンドラ
        /// </summary>
        public MainPage.UnLoadDecodeDllDeleagete UnLoadDecodeDll;

        /// <summary>
        /// Readable only inside the class. It is passed to the downloader when a decoder download
        /// starts and cleared by CloseCameraProcess.
        /// </summary>
        public ConnectionData ConnectData { private get; set; }

        /// <summary>
        /// コントロール初期化
        /// </summary>
        public FrameRateControl()
        {
            InitializeComponent();
            this.ConnectData = null;
            h264DllDownloader.DownloadCompleted += new H264DecDownloader.DownloadCompletedDeleagete(DownloadCompleted);
        }


        /// <summary>
        /// ストリーム情報変更完了イベント
        /// </summary>
        /// <param name="info">SessionInformationクラスインスタンス</param>
        public void ChangeSessionCompleted(SessionInformation info)
        {
            bool isEnable = true;
            // An H.264 stream locks the frame-rate combo box and records the image size.
            if (info.VideoStreamInfoParam != null && info.VideoStreamInfoParam.ImageType.Contains("h264"))
            {
                isEnable = false;
                isReceiveH264 = true;
                h264ImageSize = info.VideoStreamInfoParam.ImageSize;
            }
            else if (info.VideoStream != null && info.VideoStream.Contains("jpg"))
            {
                isReceiveH264 = false;
                h264ImageSize = Size.Empty;
                // Runs on the UI thread. If a click on the check box was waiting for this switch
                // to JPEG, the click handler runs again, and with isReceiveH264 now false it takes
                // the unload path.
                this.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        if (isReceiveImageChangedForCheckBox)
                        {
                            isReceiveImageChangedForCheckBox = false;
                            Control_CheckBox_H264ReceiveStatus_Click(null, null);
                        }
                        Control_CheckBox_H264ReceiveStatus.IsEnabled = true;
                    }));
            }
            else
            {
                // A session with neither H.264 nor JPEG leaves the controls as they are.
                return;
            }
            this.Dispatcher.Invoke(
                (Action)(() =>
                {
                    this.Control_ComboBox_FrameRate.IsEnabled = isEnable;
                }));
        }

        /// <summary>
        /// カメラプロセス終，Exceptionクローズ処理
        /// </summary>
        public void CloseCameraProcess()
        {
            // Restores the controls to their start state. The decoder is unloaded through the
            // handler only if one was marked downloaded. The frame-rate handler and the connection
            // data are dropped and must be assigned again before the next use.
            this.Control_ComboBox_FrameRate.IsEnabled = true;
            this.Control_CheckBox_H264ReceiveStatus.IsEnabled = true;
            this.Control_CheckBox_H264ReceiveStatus.IsChecked = false;
            isReceiveH264 = false;
            if (isDownloaded && UnLoadDecodeDll != null)
            {
                UnLoadDecodeDll();
            }
            h264ImageSize = Size.Empty;
            isDownloaded = false;
            this.ChangeFrameRate = null;
            this.ConnectData = null;
        }

        /// <summary>
        /// 保存フレームレートステータス
        /// </summary>
        public void SaveFramerateStatus()
        {
            // Stores the list value for the selection as a DWORD. An index of 0 and no selection
            // (-1) both store 30000.
            RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_FRAMERATE_SETTINGS, this.Control_ComboBox_FrameRate.SelectedIndex > 0 ? FRAMERATE_LIST[this.Control_ComboBox_FrameRate.SelectedIndex] : FRAMERATE_LIST[0], RegistryValueKind.DWord);
        }

        /// <summary>
        /// 読み込みフレームレートステータス
        /// </summary>
        /// <param name="isAutoFrameRate">オートフレームレートステータス</param>
        /// <param name="frameRate">フレームレート</param>
        public void LoadFramerateStatus(ref bool isAutoFrameRate, ref int frameRate)
        {
            // isAutoFrameRate is always returned as false. The registry value is accepted only as
            // an int whose low 16 bits are in the list: 0x11388 masks to 0x1388, which is 5000,
            // and is used, while 7000 is not in the list and leaves 30000.
            isAutoFrameRate = false;
            frameRate = FRAMERATE_LIST[0];
            //フレームレート情報
            object registryValue = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_FRAMERATE_SETTINGS);
            if (registryValue != null && registryValue is int && FRAMERATE_LIST.IndexOf((int)registryValue & FRAMERATE) > -1)
            {
                frameRate = (int)registryValue & FRAMERATE;
            }
        }

        /// <summary>
        /// オートフレームレートチェック処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">チェック処理完了イベント情報</param>
        private void Control_CheckBox_IsAutoFrameRate_Checked(object sender, RoutedEventArgs e)
        {
            if (ChangeFrameRate != null)
            {
                // Sends the list value of the selection, or 30000 when the first item or nothing
                // is selected.
                ChangeFrameRate(this.Control_ComboBox_FrameRate.SelectedIndex > 0 ? FRAMERATE_LIST[Control_ComboBox_FrameRate.SelectedIndex] : FRAMERATE_LIST[0]);
            }
        }

        /// <summary>
        /// フレームレート一覧の選択変更処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_ComboBox_FrameRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChangeFrameRate != null)
            {
                // Uses the same mapping as above. No value is sent while no handler is attached,
                // for example after CloseCameraProcess.
                ChangeFrameRate(this.Control_ComboBox_FrameRate.SelectedIndex > 0 ? FRAMERATE_LIST[Control_ComboBox_FrameRate.SelectedIndex] : FRAMERATE_LIST[0]);
            }
        }

        /// <summary>
        /// 言語切り替え
        /// </summary>
        public void SetDisplayLang()
        {
            // The handler is detached so that clearing, refilling and reselecting the items sends
            // no frame rate.
            this.Control_ComboBox_FrameRate.SelectionChanged -= new SelectionChangedEventHandler(Control_ComboBox_FrameRate_SelectionChanged);
            int frameRateComboboxIndex = this.Control_ComboBox_FrameRate.SelectedIndex;
            this.Control_ComboBox_FrameRate.Items.Clear();
            for (int i = 0; i < FRAMERATE_LIST.Count; i++)
            {
                // Each label formats the rate divided by 1000, so 30.0 is passed for 30000 and 0.2
                // for 200.
                this.Control_ComboBox_FrameRate.Items.Add(string.Format((string)AdminViewerResource.GetResource("Other_FrameRateTemplate"), DoubleForVBAdminTools.ConvertString(FRAMERATE_LIST[i] / 1000.0)));
            }

            bool isAutoFrameRate = true;
            int framerate = FRAMERATE_LIST[0];
            this.LoadFramerateStatus(ref isAutoFrameRate, ref framerate);
            // The selection comes from the registry, not from the index held before the refresh.
            // The loaded value is always in the list, so the index is valid.
            this.Control_ComboBox_FrameRate.SelectedIndex = FRAMERATE_LIST.IndexOf(framerate);
            this.Control_ComboBox_FrameRate.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_FrameRate_SelectionChanged);
        }

        public void SetH264DllDownloader(H264DecDownloader downloader)
        {
            // Takes over a downloader whose decoder is already loaded. The completion handler is
            // attached, the state is marked downloaded and the check box is checked on the UI
            // thread.
            this.h264DllDownloader = downloader;
            downloader.DownloadCompleted += new H264DecDownloader.DownloadCompletedDeleagete(DownloadCompleted);
            isDownloaded = true;
            this.Dispatcher.Invoke(
                (Action)(() =>
                {
                    Control_CheckBox_H264ReceiveStatus.IsChecked = true;
                })
            );
        }

        private void Control_CheckBox_H264ReceiveStatus_Click(object sender, RoutedEventArgs e)
        {
            // Without a decoder, the check box stays unchecked until one is registered and
            // accepted. Declining the agreement dialog ends the click here.
            if (!isDownloaded)
            {
                if (this.Control_CheckBox_H264ReceiveStatus.IsChecked == true)
                {
                    this.Control_CheckBox_H264ReceiveStatus.IsChecked = false;
                }
                if (AdminViewerMessageBox.ShowH264EULA(((App)App.Current).MsgBoxEx) == MessageBoxResult.No)
                {
                    return;
                }
                // A decoder already present is registered directly.
                // ChangeH264StatusCompleted(true) then decides whether the state and the check box
                // become on.
                if (h264DllDownloader.IsDownloadedH264Decoder())
                {
                    if (!h264DllDownloader.AddRegisteredUser())
                    {
                        if (SetStatusMessage != null)
                        {
                            SetStatusMessage(StatusMessageControl.StatusMessageCode.Error_H264DecodeInitializeFaild);
                        }
                        return;
                    }
                    bool isDownloadSucceeded = true;
                    if (ChangeH264StatusCompleted != null)
                    {
                        isDownloadSucceeded = ChangeH264StatusCompleted(true);
                    }
                    isDownloaded = isDownloadSucceeded;
                    Control_CheckBox_H264ReceiveStatus.IsChecked = isDownloadSucceeded;
                }
                else
                {
                    // Both controls stay disabled until DownloadCompleted re-enables them.
                    Control_CheckBox_H264ReceiveStatus.IsEnabled = false;
                    Control_ComboBox_FrameRate.IsEnabled = false;
                    h264DllDownloader.StartDownloadH264Decoder(ConnectData);

                }
            }
            else
            {
                // While H.264 is received, turning it off first asks for a JPEG stream of the same
                // size and leaves the rest to ChangeSessionCompleted. Without a handler or a known
                // size, nothing happens.
                if (isReceiveH264)
                {
                    if(ChangeReceiveJpegImageSize != null && h264ImageSize != Size.Empty)
                    {
                        isReceiveImageChangedForCheckBox = true;
                        ChangeReceiveJpegImageSize(h264ImageSize);
                    }
                }
                else
                {
                    // Without an unload handler the click is ignored and the state stays
                    // downloaded. Otherwise the decoder is unloaded and unregistered, the change
                    // is reported and the check box is cleared.
                    if (UnLoadDecodeDll == null)
                    {
                        return;
                    }
                    UnLoadDecodeDll();
                    h264DllDownloader.RemoveRegisteredUser();
                    if (ChangeH264StatusCompleted != null)
                    {
                        ChangeH264StatusCompleted(false);
                    }
                    isDownloaded = false;
                    Control_CheckBox_H264ReceiveStatus.IsChecked = false;
                }
            }
        }

        private void DownloadCompleted(H264DecDownloader.DownloadResult result)
        {
            // All work runs on the UI thread through the dispatcher, because it touches controls.
            this.Dispatcher.Invoke(
                (Action)(() =>
                {
                    Control_CheckBox_H264ReceiveStatus.IsEnabled = true;
                    Control_ComboBox_FrameRate.IsEnabled = true;
                    // The controls are re-enabled whatever the result. A failed download only
                    // shows the error message.
                    if (result != H264DecDownloader.DownloadResult.Succeeded)
                    {
                        if (SetStatusMessage != null)
                        {
                            SetStatusMessage(StatusMessageControl.StatusMessageCode.Error_H264DecodeInitializeFaild);
                        }
                        return;
                    }
                    // If registering the downloaded decoder fails, the error is shown and the
                    // decoder is deleted again.
                    if (!h264DllDownloader.AddRegisteredUser())
                    {
                        if (SetStatusMessage != null)
                        {
                            SetStatusMessage(StatusMessageControl.StatusMessageCode.Error_H264DecodeInitializeFaild);
                        }
                        h264DllDownloader.DeleteH264Decoder();
                        return;
                    }

                    // This is the same acceptance step the click handler uses for a decoder that
                    // is already present.
                    bool isDownloadSucceeded = true;
                    if (ChangeH264StatusCompleted != null)
                    {
                        isDownloadSucceeded = ChangeH264StatusCompleted(true);
                    }
                    isDownloaded = isDownloadSucceeded;
                    Control_CheckBox_H264ReceiveStatus.IsChecked = isDownloadSucceeded;
                }));
        }
    }
}
