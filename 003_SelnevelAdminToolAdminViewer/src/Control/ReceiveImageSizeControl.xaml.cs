/*
 * Shows the camera's receivable image sizes in one combo box: JPEG entries come first and H.264
 * entries follow, so an index below the JPEG count means JPEG and any later index maps to H.264
 * entry (index − JPEG count). Session callbacks from the camera connection fill the lists and
 * switch the mode, and the registry supplies a fallback when nothing is selected. While digital
 * PTZ is on, the selection before PTZ is kept in a separate index, and the getters and the save
 * use that index instead of the combo box. Selection changes restart a 400 ms timer, and the
 * public SelectionChanged event fires when it ticks, so several quick changes raise one event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// ReceiveImageSizeControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ReceiveImageSizeControl : System.Windows.Controls.UserControl
    {
        /// <summary>カメラにコマンド送信してからFPS統計情報を初期化するまでの時間</summary>
        private const int CHECK_RECEIVE_IMAGE_SIZE_TIME_MSECONDS = 400;
        /// <summary>
        /// Registry value for the last chosen entry: a JPEG entry is stored as its Category name,
        /// and an H.264 entry as its 1-based position in the H.264 list plus the suffix below, e.g.
        /// "2_264".
        /// </summary>
        private const string REGISTRY_KEY_RECEIVE_IMAGE_SIZE = "ReceiveImageSize";
        /// <summary>
        /// Any registry string that contains this suffix is treated as an H.264 entry.
        /// </summary>
        private const string REGISTRY_KEY_RECEIVE_IMAGE_FOR_H264 = "_264";

        /// <summary>受信画像サイズ変更イベント</summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>Jpeg受信画像サイズ一覧</summary>
        private ReceiveImageSizeInformations.ReceiveImageInformation[] jpegImageSizeList;

        /// <summary>H.264受信画像サイズ一覧</summary>
        private ReceiveImageSizeInformations.ReceiveImageInformation[] h264ImageSizeList;

        /// <summary>カメラサイズ変更時に使用する情報</summary>
        private DispatcherTimer checkReceiveImageSizeTimer = new DispatcherTimer();

        /// <summary>初回対応状態管理用の変数</summary>
        private bool isFirstUpdate = true;

        /// <summary>受信画像取得に使用しているのがJpegかH.264かの判断用</summary>
        private bool isReceiveJpeg = true;

        /// <summary>カメラから得られた受信画像サイズ情報</summary>
        private Size imageSizeForCameraSetting = System.Windows.Size.Empty;

        /// <summary>デジタルPTZ時の直前の受信サイズ</summary>
        private int preDigitalPTZModeReceiveImageSize = -1;

        /// <summary>
        /// Index selected before the latest change, or -1 when nothing was selected. The selection
        /// handler compares it with the new index to tell whether the JPEG/H.264 group changed; the
        /// property setters and ChangeDigitalPTZState update it so that changes they make in code
        /// are not counted later.
        /// </summary>
        private int preSelectComboBoxIndex = -1;

        /// <summary>コントロールが有効/無効を切り替えるタイミングを公開します。</summary>
        public new bool IsEnabled
        {
            get { return base.IsEnabled; }
            // The property hides the base one with 'new', so the timer is stopped only when it is
            // set through this type; stopping it drops a SelectionChanged that was still pending.
            set
            {
                base.IsEnabled = value;
                if (value == false)
                {
                    checkReceiveImageSizeTimer.Stop();
                }
            }
        }
        /// <summary>H.264が有効かどうか</summary>
        public bool IsEnableH264 { private get; set; }

        /// <summary>デジタルPTZになる直前が、Jpeg受信かどうか</summary>
        public bool PreDigitalPtzModeReceiveJpeg { get; private set; }

        /// <summary>Jpeg受信が選択されているか</summary>
        public bool? IsSelectedJpeg
        {
            get
            {
                // An index of -1 (no selection) is also below the JPEG count, so it reports true
                // once the JPEG list exists.
                if (Control_ComboBox_ReceiveImageSize.Items.Count < 0 || jpegImageSizeList == null)
                {
                    return null;
                }
                else if (Control_ComboBox_ReceiveImageSize.SelectedIndex < jpegImageSizeList.Length)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>Listに登録する受信データのサイズ</summary>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList,
            ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList,
            ReceiveImageSizeInformations.ReceiveImageType ReceiveImageType)
        {
            // Invoke is synchronous, so the list fields assigned after this block are updated only
            // after the items are rebuilt.
            Dispatcher.Invoke(new Action(
                delegate
                {
                    bool isChanged = false;
                    int preSeletedIndex = Control_ComboBox_ReceiveImageSize.SelectedIndex;
                    // The handler stays detached while items are cleared and re-added, so the
                    // rebuild doesn't restart the timer; each branch below attaches it again.
                    Control_ComboBox_ReceiveImageSize.SelectionChanged -= Control_ComboBox_ReceiveImageSize_SelectionChanged;

                    // 入力イメージサイズが変更された時、ドロップダウンリストが再表示される
                    if ((this.jpegImageSizeList != null && !ReceiveImageSizeInformations.ReceiveImageInformation.IsArrayEqual(this.jpegImageSizeList, jpgInfoList))
                        || (this.h264ImageSizeList != null && !ReceiveImageSizeInformations.ReceiveImageInformation.IsArrayEqual(this.h264ImageSizeList, h264InfoList)))
                    {
                        // On the first call after connecting the stored lists are null, so
                        // isChanged stays false and the old index is simply restored.
                        isChanged = true;
                    }

                    // One item per entry: JPEG entries fill indices 0..jpg−1 and H.264 entries
                    // follow. With 3 JPEG and 2 H.264 entries, index 4 is H.264 entry 1.
                    ComboBoxItem[] comboBoxItems = new ComboBoxItem[jpgInfoList.Length + h264InfoList.Length];
                    for (int i = 0; i < comboBoxItems.Length; i++)
                    {
                        if (i < jpgInfoList.Length)
                        {
                                comboBoxItems[i] = new ComboBoxItem()
                                {
                                    Content = string.Format((string)AdminViewerResource.GetResource("Other_ReceiveImageJpeg"), jpgInfoList[i].ImageSize)
                                };
                        }
                        else
                        {
                             // The second format argument is the entry's 1-based H.264 number, the
                             // same number that SaveReceiveImageSize writes before "_264".
                             comboBoxItems[i] = new ComboBoxItem()
                                {
                                    Content = string.Format((string)AdminViewerResource.GetResource("Other_ReceiveImageH264"), h264InfoList[i - jpgInfoList.Length].ImageSize,
                                                            i - jpgInfoList.Length + 1)
                                };
                        }
                    }
                    this.Control_ComboBox_ReceiveImageSize.Items.Clear();
                    for (int i = 0; i < comboBoxItems.Length; i++)
                    {
                        this.Control_ComboBox_ReceiveImageSize.Items.Add(comboBoxItems[i]);
                        // H.264 items stay in the list even while H.264 is disabled; they are only
                        // collapsed, so the index mapping doesn't change.
                        if (jpgInfoList.Length <= i)
                        {
                            ((ComboBoxItem)Control_ComboBox_ReceiveImageSize.Items[i]).Visibility = !IsEnableH264 ? Visibility.Collapsed : Visibility.Visible;
                        }
                    }

                    // Inside this block the list fields still hold their previous values (null
                    // just after connecting), so ReceiveImageSize may return Size.Empty here.
                    if (isFirstUpdate)
                    {
                        // 受信する画像サイズの設定をする場合
                        Size selectedSize = ReceiveImageSize;

                        // 受信画像サイズの通知につかう
                        isFirstUpdate = false;
                        checkReceiveImageSizeTimer.Tag = selectedSize;
                        checkReceiveImageSizeTimer.Stop();
                        // Stop followed by Start restarts the full 400 ms interval, so the first
                        // SelectionChanged comes one interval after the list is first filled.
                        checkReceiveImageSizeTimer.Start();
                    }

                    if (isChanged)
                    {
                        // The handler is attached before the shrink and reset cases, so those
                        // selection changes do raise the delayed event.
                        Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
                        // 以前に較べて表示件数が減った場合は、現在選択されている値がありえないため、変更する。
                        if (Control_ComboBox_ReceiveImageSize.Items.Count < (preSeletedIndex + 1))
                        {
                            // If the list shrank below the old selection, the last item is
                            // selected. Example: old index 5 and 4 new items gives 4 < 6, so index
                            // 3 is selected.
                            Control_ComboBox_ReceiveImageSize.SelectedIndex = Control_ComboBox_ReceiveImageSize.Items.Count - 1;
                        }
                        else if (0 <= preSeletedIndex)
                        {
                            // The old index is still valid, so it is restored with the handler
                            // detached and no event is raised.
                            Control_ComboBox_ReceiveImageSize.SelectionChanged -= Control_ComboBox_ReceiveImageSize_SelectionChanged;
                            Control_ComboBox_ReceiveImageSize.SelectedIndex = preSeletedIndex;
                            Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
                        }
                        else
                        {
                            Control_ComboBox_ReceiveImageSize.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // Content is unchanged, so the previous index (possibly -1) is restored
                        // without raising an event, and only then is the handler attached again.
                        Control_ComboBox_ReceiveImageSize.SelectedIndex = preSeletedIndex;
                        Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
                    }
                }));
            // Assigned after the synchronous Invoke, so the comparisons above used the previous
            // lists.
            jpegImageSizeList = jpgInfoList;
            h264ImageSizeList = h264InfoList;
        }

        /// <summary>カメラとの接続完了</summary>
        /// <param name="info">カメラセッション確立結果情報</param>
        public void OpenCameraServerCompleted(Selnevel.Common.NetWork.WVHttp.SessionInformation info)
        {
            // The stream string must split on ':' into exactly four parts, and the second part
            // must be "WxH". Example: "a:640x480:b:c" gives Size(640, 480); any other shape leaves
            // the stored size unchanged.
            if (info.VideoStream != null)
            {
                string[] streamInfo = info.VideoStream.Split(':');
                if (streamInfo.Length == 4)
                {
                    string[] imageSize = streamInfo[1].Split('x');
                    if (imageSize.Length == 2)
                    {
                        int width = int.MinValue;
                        int height = int.MinValue;
                        if (int.TryParse(imageSize[0], out width) && int.TryParse(imageSize[1], out height))
                        {
                            // Used by ReceiveImageSize as the JPEG fallback when nothing is
                            // selected and the registry has no match.
                            this.imageSizeForCameraSetting = new Size(width, height);
                        }
                    }
                }
            }
        }

        /// <summary>セッション情報変更完了</summary>
        /// <param name="info">セッション制御情報変更結果情報</param>
        public void ChangeSessionCompleted(Selnevel.Common.NetWork.WVHttp.SessionInformation info)
        {
            // The stream parameters take precedence; VideoStream is checked only when they are
            // absent.
            if (info.VideoStreamInfoParam != null)
            {
                // デジタルPTZ有効
                if (info.VideoStreamInfoParam.CropMode == Common.NetWork.WVHttp.VideoStreamInfoParameter.OnOff.on)
                {
                    // With crop mode on, reception is treated as JPEG, and the pre-PTZ flag is
                    // left unchanged.
                    this.isReceiveJpeg = true;
                }
                else if (info.VideoStreamInfoParam.ImageType.Contains("h264"))
                {
                    this.isReceiveJpeg = false;
                    this.PreDigitalPtzModeReceiveJpeg = false;
                    // Selects the H.264 entry that matches the reported stream number without
                    // raising SelectionChanged, because the camera itself reported the change.
                    Dispatcher.Invoke(new Action(() => SetReceiveH264ImageSize(info.VideoStreamInfoParam.StreamNumber, false)));
                }
            }
            else if (info.VideoStream != null)
            {
                if (info.VideoStream.Contains("jpg"))
                {
                    this.isReceiveJpeg = true;
                    PreDigitalPtzModeReceiveJpeg = true;
                }
            }
        }

        /// <summary>変更</summary>
        public bool ChangeH264StatusCompleted(bool isEnabled)
        {
            this.IsEnableH264 = isEnabled;
            Visibility visibility = this.IsEnableH264 ? Visibility.Visible : Visibility.Collapsed;

            // Precondition: the JPEG list must already be set; the loop starts at the first H.264
            // index. Always returns true.
            for (int i = jpegImageSizeList.Length; i < Control_ComboBox_ReceiveImageSize.Items.Count; i++)
            {
                ((ComboBoxItem)Control_ComboBox_ReceiveImageSize.Items[i]).Visibility = visibility;
            }
            return true;
        }

        /// <summary>受信する画像ストリーム番号</summary>
        public int SelectImageStreamNumber
        {
            get
            {
                    int imageStreamNumber = int.MinValue;
                    int selectIndex = -1;
                    // -1 means PTZ mode is off. Otherwise the index saved when PTZ began stands
                    // for the user's choice, because the combo box is then forced to the last JPEG
                    // entry.
                    if (preDigitalPTZModeReceiveImageSize == -1)
                    {
                        selectIndex = this.Control_ComboBox_ReceiveImageSize.SelectedIndex;
                    }
                    else
                    {
                        // If the saved index equals the item count, it is one past the end; the
                        // field itself is decremented, e.g. a saved index of 5 with 5 items
                        // becomes 4.
                        if (Control_ComboBox_ReceiveImageSize.Items.Count == preDigitalPTZModeReceiveImageSize)
                        {
                            // HD動画対応で消えた場合は一覧数が減っているので、1つ下のインデックスを利用する
                            preDigitalPTZModeReceiveImageSize--;
                        }
                        selectIndex = preDigitalPTZModeReceiveImageSize;
                    }
                    // A valid index maps straight to a stream number. When nothing is selected,
                    // the registry decides, depending on the current JPEG/H.264 mode.
                    if (selectIndex >= 0)
                    {
                        if (selectIndex < jpegImageSizeList.Length)
                        {
                            imageStreamNumber = this.jpegImageSizeList[selectIndex].StreamNumber;
                        }
                        else
                        {
                            imageStreamNumber = this.h264ImageSizeList[selectIndex - jpegImageSizeList.Length].StreamNumber;
                        }
                    }
                    else if (isReceiveJpeg)
                    {
                        // JPEG fallback: finds the JPEG entry whose size matches the registry
                        // choice; if none matches, the value stays int.MinValue and is raised to 1
                        // below.
                        Size size = this.GetReceiveImageSizeForRegist();
                        if (size != System.Windows.Size.Empty && jpegImageSizeList != null)
                        {
                            for (int i = 0; i < jpegImageSizeList.Length; i++)
                            {
                                if (jpegImageSizeList[i].ImageSizeValue == size)
                                {
                                    imageStreamNumber = this.jpegImageSizeList[i].StreamNumber;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // H.264 fallback: takes the stream number of the registry's "n_264" entry,
                        // or the first H.264 entry's stream number when there is no match
                        // (int.MinValue).
                        int streamNumber = this.GetReceiveH264StreamNumberForRegist();
                        if (streamNumber >= 0)
                        {
                            imageStreamNumber = streamNumber;
                        }
                        else
                        {
                            imageStreamNumber = this.h264ImageSizeList[0].StreamNumber;
                        }
                    }
                    // Every unresolved or non-positive result becomes stream 1, so the caller
                    // always gets a usable number.
                    if (imageStreamNumber < 1)
                    {
                        imageStreamNumber = 1;
                    }
                    return imageStreamNumber;
            }
        }

        /// <summary>受信する画像サイズ</summary>
        public Size ReceiveImageSize
        {
            get
            {
                int selectIndex = -1;
                // Uses the same index choice as SelectImageStreamNumber, but without the
                // one-past-the-end correction.
                if (preDigitalPTZModeReceiveImageSize == -1)
                {
                    selectIndex = this.Control_ComboBox_ReceiveImageSize.SelectedIndex;
                }
                else
                {
                    selectIndex = preDigitalPTZModeReceiveImageSize;
                }

                // Returns Size.Empty while either list is missing, e.g. between a disconnect and
                // the next list update.
                if(jpegImageSizeList == null || h264ImageSizeList == null)
                {
                    return System.Windows.Size.Empty;
                }
                Size selectSize = System.Windows.Size.Empty;
                if (selectIndex >= 0)
                {
                    if (selectIndex < jpegImageSizeList.Length)
                    {
                        selectSize = this.jpegImageSizeList[selectIndex].ImageSizeValue;
                    }
                    else
                    {
                        selectSize = this.h264ImageSizeList[selectIndex - jpegImageSizeList.Length].ImageSizeValue;
                    }
                }
                else
                {
                    // Side effect: the mode is reset from the registry, and a null result
                    // (unknown) counts as JPEG.
                    this.isReceiveJpeg = this.IsJpegReceiveImageForRegist() != false;
                    selectSize = this.GetReceiveImageSizeForRegist();
                    if (selectSize == System.Windows.Size.Empty)
                    {
                        if (!isReceiveJpeg)
                        {
                            // H.264 with no registry match falls back to the size of the first
                            // H.264 entry.
                            return this.h264ImageSizeList[0].ImageSizeValue;
                        }
                        else
                        {
                            // JPEG with no registry match falls back to the size parsed in
                            // OpenCameraServerCompleted, which is Size.Empty if none was parsed.
                            return this.imageSizeForCameraSetting;
                        }
                    }
                }
                return selectSize;
            }
        }

        /// <summary>レジストリに保存している受信Sizeを取得する</summary>
        private Size GetReceiveImageSizeForRegist()
        {
            if (jpegImageSizeList == null || h264ImageSizeList == null)
            {
                return System.Windows.Size.Empty;
            }
            Size selectSize = System.Windows.Size.Empty;
            try
            {
                // Any exception while reading or casting the value is swallowed, and the result
                // stays Size.Empty.
                string str = (string)RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RECEIVE_IMAGE_SIZE);
                if (str != null)
                {
                    // A suffixed value is matched against "1_264", "2_264", … in list order; any
                    // other value is compared with each JPEG entry's Category name, e.g. "Middle".
                    if (str.Contains(REGISTRY_KEY_RECEIVE_IMAGE_FOR_H264))
                    {
                        for( int i = 0; i < h264ImageSizeList.Length; i++)
                        {
                            string temp = (i + 1) + REGISTRY_KEY_RECEIVE_IMAGE_FOR_H264;
                            if (str == temp)
                            {
                                selectSize = h264ImageSizeList[i].ImageSizeValue;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < jpegImageSizeList.Length; i++)
                        {
                            if (this.jpegImageSizeList[i].Category.ToString() == str)
                            {
                                selectSize = this.jpegImageSizeList[i].ImageSizeValue;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // NOP
            }
            // Size.Empty means no stored value, no match, or a failed read.
            return selectSize;
        }
        /// <summary>レジストリに保存している受信Sizeを取得する</summary>
        private int GetReceiveH264StreamNumberForRegist()
        {
            // int.MinValue signals no match; the caller tests for a result of 0 or more.
            int streamNumber = int.MinValue;
            try
            {
                string str = (string)RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RECEIVE_IMAGE_SIZE);
                if (str != null)
                {
                    for (int i = 0; i < h264ImageSizeList.Length; i++)
                    {
                        string temp = (i + 1) + REGISTRY_KEY_RECEIVE_IMAGE_FOR_H264;
                        if (str == temp)
                        {
                            streamNumber = h264ImageSizeList[i].StreamNumber;
                            break;
                        }
                    }
                }
            }
            catch
            {
                // NOP
            }
            return streamNumber;
        }

        /// <summary>最後に受信しようとしていた画像タイプを取得（レジストリ情報により判断）します</summary>
        /// <remarks>Jpegならtrue、H264ならfalse、判断できない場合はnullを返却</remarks>
        public bool? IsJpegReceiveImageForRegist()
        {
            bool? isJpeg = null;
            try
            {
                string str = (string)RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_RECEIVE_IMAGE_SIZE);
                if (str != null)
                {
                    // Only the three JPEG category names and the two H.264 values "1_264" and
                    // "2_264" are recognized; any other string, a missing value or a failure gives
                    // null.
                    if(str == ReceiveImageSizeInformations.ReceiveImageCategory.Small.ToString()
                        || str == ReceiveImageSizeInformations.ReceiveImageCategory.Middle.ToString()
                        || str == ReceiveImageSizeInformations.ReceiveImageCategory.Large.ToString())
                    {
                        isJpeg = true;
                    }
                    else if (str == "1_264"|| str == "2_264")
                    {
                        isJpeg = false;
                    }
                }
            }
            catch
            {
                // NOP
            }
            return isJpeg;
        }

        /// <summary>デジタルPTZになる直前のJpeg受信のサイズ</summary>
        public Size PreJpegReceiveSize { get; private set; }

        /// <summary>デジタルPTZの有効/無効に応じて固定値を利用するように指示する</summary>
        /// <param name="isDigitalPTZMode">デジタルPTZのfalse(無効)/ture(有効)。</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            // Detached so that forcing or restoring the selection raises no SelectionChanged.
            Control_ComboBox_ReceiveImageSize.SelectionChanged -= Control_ComboBox_ReceiveImageSize_SelectionChanged;
            if (isDigitalPTZMode)
            {
                // The user's index is kept here while PTZ is on; ReceiveImageSize,
                // SelectImageStreamNumber, SaveReceiveImageSize and SetReceiveJpegImageSize use it
                // in place of the forced selection.
                preDigitalPTZModeReceiveImageSize = Control_ComboBox_ReceiveImageSize.SelectedIndex;
                // Forces the last JPEG entry and locks the combo box while PTZ is on.
                Control_ComboBox_ReceiveImageSize.SelectedIndex = jpegImageSizeList.Length - 1;
                Control_ComboBox_ReceiveImageSize.IsEnabled = false;
            }
            else
            {
                if (preDigitalPTZModeReceiveImageSize != -1)
                {
                    // Restores the pre-PTZ choice and clears the field back to -1, which turns off
                    // the substitution in the getters.
                    Control_ComboBox_ReceiveImageSize.SelectedIndex = preDigitalPTZModeReceiveImageSize;
                    preDigitalPTZModeReceiveImageSize = -1;
                }
                Control_ComboBox_ReceiveImageSize.IsEnabled = true;
            }
            // Updated so that the next user change is compared with the index shown now, not with
            // one set before the forced change.
            this.preSelectComboBoxIndex = this.Control_ComboBox_ReceiveImageSize.SelectedIndex;
            Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
        }

        /// <summary>H264"起動時" or "カメラ選択変更時"の状態（表示）へ戻すデリゲート</summary>
        public MainPage.SetChangeReceiveImageControlStatusDelegate SetChangeReceiveImageControlStatus;

        /// <summary>コンストラクタ</summary>
        public ReceiveImageSizeControl()
        {
            InitializeComponent();

            isReceiveJpeg = true;
            IsEnableH264 = false;
            checkReceiveImageSizeTimer.Tick += new EventHandler(CheckReceiveImageSizeTimer_Tick);
            // Sets the 400 ms interval; the Tick handler stops the timer at once, so each Start
            // gives a single delayed notification.
            checkReceiveImageSizeTimer.Interval = new TimeSpan(0, 0, 0, 0, CHECK_RECEIVE_IMAGE_SIZE_TIME_MSECONDS);
        }

        /// <summary>カメラ切断時の処理</summary>
        public void CloseCameraProcess()
        {
            // Resets the state so that the next list update counts as the first again and the
            // fallbacks start from scratch.
            this.isFirstUpdate = true;
            this.isReceiveJpeg = true;
            this.imageSizeForCameraSetting = System.Windows.Size.Empty;
            this.PreDigitalPtzModeReceiveJpeg = false;
            this.IsEnableH264 = false;
            this.jpegImageSizeList = null;
            this.h264ImageSizeList = null;
            Control_ComboBox_ReceiveImageSize.Items.Clear();
            Control_ComboBox_ReceiveImageSize.SelectedIndex = -1;
            this.preSelectComboBoxIndex = -1;
        }

        /// <summary>選択変更時イベント(Comboboxのことではなくイベント)</summary>
        private void Control_ComboBox_ReceiveImageSize_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Closes the dropdown at once, so the list is not left open while its contents change.
            Control_ComboBox_ReceiveImageSize.IsDropDownOpen = false;
            // Calls the restore delegate only when the selection moves into the H.264 range or
            // from H.264 back to JPEG. With 3 JPEG entries, 1→4 and 4→1 trigger it, but 0→2 does
            // not, and nothing happens while no earlier index exists.
            if ( this.preSelectComboBoxIndex >= 0 && jpegImageSizeList != null)
            {
                // ドロップダウンリスト再表示判定
                if (((ComboBox)sender).SelectedIndex >= jpegImageSizeList.Length
                    || (this.preSelectComboBoxIndex >= jpegImageSizeList.Length && ((ComboBox)sender).SelectedIndex < jpegImageSizeList.Length))
                {
                    Dispatcher.Invoke(new Action(
                        () =>
                        {
                            if (SetChangeReceiveImageControlStatus != null)
                            {
                                SetChangeReceiveImageControlStatus(false);
                            }

                        }));
                }
            }
            // Saved before the timer restarts, so the next change is compared with this one.
            this.preSelectComboBoxIndex = ((ComboBox)sender).SelectedIndex;

            checkReceiveImageSizeTimer.Tag = e;
            // Restarting the timer on every change means a change within 400 ms of the last one
            // postpones the single SelectionChanged.
            checkReceiveImageSizeTimer.Stop();
            checkReceiveImageSizeTimer.Start();
        }
        private void CheckReceiveImageSizeTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the event fires once per selection burst, not every interval.
            checkReceiveImageSizeTimer.Stop();
            if (SelectionChanged != null)
            {
                SelectionChanged(this.Control_ComboBox_ReceiveImageSize, e as System.Windows.Controls.SelectionChangedEventArgs);
            }
        }

        /// <summary>ウィンドウ終了時の処理</summary>
        public bool SaveReceiveImageSize()
        {
            int selectIndex = -1;
            // In PTZ mode the pre-PTZ choice is saved, not the forced last JPEG entry.
            if (preDigitalPTZModeReceiveImageSize == -1)
            {
                selectIndex = this.Control_ComboBox_ReceiveImageSize.SelectedIndex;
            }
            else
            {
                selectIndex = preDigitalPTZModeReceiveImageSize;
            }
            if (selectIndex > -1)
            {
                if (selectIndex < jpegImageSizeList.Length)
                {
                    RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_RECEIVE_IMAGE_SIZE, 
                        this.jpegImageSizeList[selectIndex].Category.ToString(), RegistryValueKind.String);
                }
                else
                {
                    // The H.264 value is the 1-based H.264 position plus "_264". Example: with 3
                    // JPEG entries, index 4 is saved as "2_264".
                    RegistryControlForVBAdminTools.WriteRegistryValue(
                        REGISTRY_KEY_RECEIVE_IMAGE_SIZE,
                        (selectIndex - jpegImageSizeList.Length + 1) + REGISTRY_KEY_RECEIVE_IMAGE_FOR_H264,
                        RegistryValueKind.String);
                }
                return true;
            }
            // False means nothing was selected, and the registry is left untouched.
            return false;
        }

        /// <summary>受信画像サイズを指定し、コントロールを切り替える</summary>
        /// <param name="imageSize">画像サイズ</param>
        /// <param name="isRiseEvent">画像サイズ変更に伴うイベント発出 true:発出する  false:発出しない</param>
        public void SetReceiveJpegImageSize(Size imageSize, bool isRiseEvent)
        {
            if (imageSize == System.Windows.Size.Empty || jpegImageSizeList == null)
            {
                return;
            }

            // With isRiseEvent false, the handler is detached for the update, so neither the
            // delayed event nor the group-change check runs.
            if (isRiseEvent == false)
            {
                this.Control_ComboBox_ReceiveImageSize.SelectionChanged -= Control_ComboBox_ReceiveImageSize_SelectionChanged;
            }
            for (int i = 0; i < jpegImageSizeList.Length; i++)
            {
                // 形式指定あり
                if (jpegImageSizeList[i].ImageSizeValue == imageSize)
                {
                    // In PTZ mode only the saved index changes, and the combo box stays on the
                    // forced entry until PTZ ends. The loop doesn't break, so the last matching
                    // entry wins; without a match nothing changes.
                    if (preDigitalPTZModeReceiveImageSize == -1)
                    {
                        Control_ComboBox_ReceiveImageSize.SelectedIndex = i;
                    }
                    else
                    {
                        preDigitalPTZModeReceiveImageSize = i;
                    }
                }
            }
            // Updated even in PTZ mode, which leaves it at the forced index.
            this.preSelectComboBoxIndex = Control_ComboBox_ReceiveImageSize.SelectedIndex;

            if (isRiseEvent == false) 
            {
                this.Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
            }
        }

        /// <summary>受信画像サイズを指定し、コントロールを切り替える</summary>
        /// <param name="streamNumber">ストリーム番号</param>
        /// <param name="isRiseEvent">画像サイズ変更に伴うイベント発出 true:発出する  false:発出しない</param>
        public void SetReceiveH264ImageSize(int streamNumber, bool isRiseEvent)
        {
            if (h264ImageSizeList == null)
            {
                return;
            }

            if (isRiseEvent == false)
            {
                this.Control_ComboBox_ReceiveImageSize.SelectionChanged -= Control_ComboBox_ReceiveImageSize_SelectionChanged;
            }
            for (int i = 0; i < h264ImageSizeList.Length; i++)
            {
                // Precondition: the JPEG list must be set, because its length offsets the H.264
                // index. Example: with 3 JPEG entries, a match at H.264 position 1 selects index
                // 4; an unknown stream number leaves the selection unchanged.
                if (h264ImageSizeList[i].StreamNumber == streamNumber)
                {
                    // Jpegのデータの個数が伴い、H264の選択位置の字は増える
                    this.Control_ComboBox_ReceiveImageSize.SelectedIndex = jpegImageSizeList.Length + i;
                    this.preSelectComboBoxIndex = Control_ComboBox_ReceiveImageSize.SelectedIndex;
                }
            }
            if (isRiseEvent == false)
            {
                this.Control_ComboBox_ReceiveImageSize.SelectionChanged += new SelectionChangedEventHandler(Control_ComboBox_ReceiveImageSize_SelectionChanged);
            }
        }
    }
}
