/*
 * Offers a combo box of display image sizes for the viewer, stores the choice in the registry, and
 * switches the list between two layouts: a five-item normal layout (actual pixels, three
 * resolutions, fit to window) and a four-item trim layout without actual pixels.
 * ReceiveImageSizeInfoCompleted must run first. It builds the label arrays once per camera, then
 * fills the combo box and applies the stored choice on the UI thread. ChangeViewerPTZState and
 * ChangeDigitalPTZState share one trim flag and rebuild the list when it flips, moving the
 * selection across the two layouts. User changes are forwarded through SelectionChanged,
 * SaveDisplayImageSize writes the current choice back, and CloseCameraProcess resets everything
 * for the next camera.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Selnevel.Common.Tools;
using Selnevel.AdminTool.AdminViewer.Tool;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// DisplayImageSizeControl.xaml の相互作用ロジック
    /// </summary>
    public partial class DisplayImageSizeControl : UserControl
    {
        /// <summary>
        /// レジストリーキー
        /// </summary>
        private const string REGISTRY_KEY_DISPLAY_IMAGE_SIZE = "DisplayImageSize";

        /// <summary>
        /// リソースファイルの "ActualPixels" キー
        /// </summary>
        private const string RESOURCE_ACTUAL_PIXELS = "Other_ActualPixels";

        /// <summary>
        /// リソースファイルの "FitToWindow" キー
        /// </summary>
        private const string RESOURCE_FIT_TO_WINDOW = "Other_FitToWindow";

        /// <summary>
        /// Wide 解像度時の一番小さい解像度
        /// </summary>
        private const string MIN_HD_IMAGE_SIZE = "480x270";

        /// <summary>
        /// Quad VGA 解像度時の一番小さい解像度
        /// </summary>
        private const string MIN_VGA_IMAGE_SIZE = "480x360";
        
        /// <summary>
        /// DisplayImageSizeList の項目数です
        /// </summary>
        private const int DISPLAY_IMAGE_SIZE_LIST_SIZE = 5;

        /// <summary>
        /// DisplayImageSizeList_TrimImageOn の項目数です
        /// </summary>
        private const int DISPLAY_IMAGE_SIZE_LIST_TRIM_IMAGE_ON_SIZE = (int)DisplayImageSizeList_TrimImageOn.Count;

        /// <summary>
        /// 画像サイズの選択が変更された時のイベント
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// 初回の呼び出し時を判断するフラグ
        /// </summary>
        private bool isFirstLoad = true;

        /// <summary>
        /// 表示画像サイズ保存用のレジストリーに保存する文字列
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<string> REG_DISPLAY_IMAGE_SIZE_LIST
            = Array.AsReadOnly(new string[] { "Actual pixels", "Small", "Middle", "Large", "Fit to window" });

        /// <summary>
        /// Wide 解像度かの判定を行う
        /// </summary>
        private bool isWideReceiveImageSize = true;

        /// <summary>
        /// トリミングモードのインデックスから表示画像サイズ保存用のレジストリーに保存する文字列
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<string> REG_DISPLAY_IMAGE_SIZE_LIST_TRIM_IMAGE_ON
            = Array.AsReadOnly(new string[] { "Small", "Middle", "Large", "Fit to window" });
        
        /// <summary>
        /// 選択されている表示画像サイズを取得する
        /// </summary>
        /// <remarks>
        /// DisplayImageSizeList.None：選択されていない
        /// </remarks>
        public DisplayImageSizeList SelectedDisplayImageSize 
        {
            get
            {
                // Stays None when nothing is selected; otherwise the combo index is mapped onto
                // the shared enum according to the current layout.
                DisplayImageSizeList ret = DisplayImageSizeList.None;

                if (Control_ComboBox_DisplayImageSize.SelectedIndex > -1)
                {
                    if (!isTrimImageMode)
                    {
                        // In the normal layout the item order matches the enum values, so index 0
                        // is ActualPixels and index 4 is FitToWindow.
                        ret = (DisplayImageSizeList)Control_ComboBox_DisplayImageSize.SelectedIndex;
                    }
                    else
                    {
                        // The trim layout has no actual-pixels item, so indices shift down by one:
                        // index 1 gives Middle, and any index past Large falls to FitToWindow.
                        switch ((DisplayImageSizeList_TrimImageOn)Control_ComboBox_DisplayImageSize.SelectedIndex)
                        {
                            case DisplayImageSizeList_TrimImageOn.Small:
                                ret = DisplayImageSizeList.Small;
                                break;
                            case DisplayImageSizeList_TrimImageOn.Middle:
                                ret = DisplayImageSizeList.Middle;
                                break;
                            case DisplayImageSizeList_TrimImageOn.Large:
                                ret = DisplayImageSizeList.Large;
                                break;
                            default:
                                ret = DisplayImageSizeList.FitToWindow;
                                break;
                        }
                    }
                }
                
                return ret;
            }
        }

        /// <summary>
        /// 受信した画像サイズを取得・設定する
        /// </summary>
        public Size ReceiveImageSize {private get; set; }

        /// <summary>
        /// 受信する可能性がある画像サイズを保持するリスト
        /// </summary>
        public Size[] ImageSizeVariableList { get; private set; }
        
        /// <summary>
        /// 選択可能なリストに表示させている画像のサイズを保持するリスト
        /// </summary>
        /// <remarks>
        /// [0] : 実サイズ
        /// [1] : 小
        /// [2] : 中
        /// [3] : 大
        /// [4] : 画面に合わせて表示
        /// </remarks>
        private string[] imageSizeList;

        /// <summary>
        /// トリミングモードのインデックスから画像のサイズを保持するリスト
        /// </summary>
        /// <remarks>
        /// [0] : 小
        /// [1] : 中
        /// [2] : 大
        /// [3] : 画面に合わせて表示
        /// </remarks>
        private string[] imageSizeListForTrimImageOn;

        /// <summary>
        /// 表示画像サイズの一覧
        /// </summary>
        public enum DisplayImageSizeList
        {
            /// <summary>
            /// 常に画面サイズに合わせて表示する
            /// </summary>
            FitToWindow = 4,

            /// <summary>
            /// ドット等倍で表示する
            /// </summary>
            ActualPixels = 0,

            /// <summary>
            /// 小さい画像サイズで表示する
            /// </summary>
            Small = 1,

            /// <summary>
            /// 中間の大きさの画像サイズで表示する
            /// </summary>
            Middle = 2,

            /// <summary>
            /// 大きい画像サイズで表示する
            /// </summary>
            Large = 3,

            /// <summary>
            /// 選択されていない
            /// </summary>
            None = -1
        }

        /// <summary>
        /// トリミングモードの表示画像サイズの一覧
        /// </summary>
        private enum DisplayImageSizeList_TrimImageOn
        {
            /// <summary>
            /// 小
            /// </summary>
            Small = 0,

            /// <summary>
            /// 中
            /// </summary>
            Middle = 1,

            /// <summary>
            /// 大
            /// </summary>
            Large = 2,

            /// <summary>
            /// 画面に合わせて表示
            /// </summary>
            FitToWindow = 3,

            /// <summary>
            /// 表示画像サイズの DisplayImageSizeList_TrimImageOn の項目数
            /// </summary>
            Count,
        }

        /// <summary>
        /// ImageSizeVariableList 用 enum
        /// </summary>
        public enum ImageSizeVariable
        {
            Small = 0,
            Middle = 1,
            Large = 2,
            /// <summary>
            /// Count (3) is the length of ImageSizeVariableList, which
            /// ReceiveImageSizeInfoCompleted fills in JPEG entry order.
            /// </summary>
            Count,
        }

        public DisplayImageSizeControl()
        {
            InitializeComponent();
            
            // Empty means no received size is known yet; while it stays Empty, the actual-pixels
            // remap in SetDisplayImageSizeComboBoxItem skips width matching and picks Small.
            this.ReceiveImageSize = Size.Empty;
            // One slot per ImageSizeVariable entry, three in all, filled by
            // ReceiveImageSizeInfoCompleted.
            this.ImageSizeVariableList = new Size[(int)ImageSizeVariable.Count];
        }
        
        /// <summary>
        /// カメラ情報を遷移する
        /// </summary>
        public void CloseCameraProcess()
        {
            // Clearing the trim label array makes SetDisplayImageSizeComboBoxItem return early
            // until new size info arrives, and resetting isFirstLoad lets
            // ReceiveImageSizeInfoCompleted run again.
            Control_ComboBox_DisplayImageSize.Items.Clear();
            Control_ComboBox_DisplayImageSize.SelectedIndex = -1;
            this.ReceiveImageSize = Size.Empty;
            this.ImageSizeVariableList = new Size[(int)ImageSizeVariable.Count];
            this.isTrimImageMode = false;
            this.isActualPixelsBeforeTrimOn = false;
            this.imageSizeListForTrimImageOn = null;
            this.isWideReceiveImageSize = true;
            this.isFirstLoad = true;
        }

        /// <summary>
        /// 画像のサイズ情報を取得が完了した時の処理
        /// </summary>
        /// <param name="jpgInfoList">ビューワーで利用できるJPEG画像サイズ情報の配列</param>
        /// <param name="h264InfoList">ビューワーで利用できるH264画像サイズ情報の配列</param>
        /// <param name="receiveImageType">受信する画像の種類</param>
        public void ReceiveImageSizeInfoCompleted(ReceiveImageSizeInformations.ReceiveImageInformation[] jpgInfoList, 
                                                  ReceiveImageSizeInformations.ReceiveImageInformation[] h264InfoList, 
                                                  ReceiveImageSizeInformations.ReceiveImageType receiveImageType)
        {
            // Runs only once per camera; later calls are ignored until CloseCameraProcess sets
            // isFirstLoad back to true.
            if (!this.isFirstLoad)
            {
                return;
            }
            this.isFirstLoad = false;

            // Every type other than QuadVGA counts as wide, and this picks the smallest-size label
            // shown for the Small item.
            this.isWideReceiveImageSize = receiveImageType == ReceiveImageSizeInformations.ReceiveImageType.QuadVGA ? false : true;

            // Slot 0 of the normal labels is actual pixels, the following slots take the JPEG
            // resolutions, and the last slot is fit to window; the trim labels use the same layout
            // without slot 0.
            this.imageSizeList = new string[DISPLAY_IMAGE_SIZE_LIST_SIZE];
            this.imageSizeList[0] = (string)AdminViewerResource.GetResource(RESOURCE_ACTUAL_PIXELS);
            this.imageSizeListForTrimImageOn = new string[DISPLAY_IMAGE_SIZE_LIST_TRIM_IMAGE_ON_SIZE];

            // 解像度の数値表記列＆表示画像サイズリストのサイズ分ループを回す
            for (int i = 0; i < jpgInfoList.Length; i++)
            {
                // Worked example: three JPEG entries fill normal slots 1–3, trim slots 0–2 and
                // ImageSizeVariableList 0–2, leaving the last slot of each label array for fit to
                // window.
                this.imageSizeList[i + 1] = jpgInfoList[i].ImageSize;
                this.imageSizeListForTrimImageOn[i] = jpgInfoList[i].ImageSize;
                this.ImageSizeVariableList[i] = jpgInfoList[i].ImageSizeValue;
            }
            this.imageSizeList[this.imageSizeList.Length - 1] = (string)AdminViewerResource.GetResource(RESOURCE_FIT_TO_WINDOW);
            this.imageSizeListForTrimImageOn[this.imageSizeListForTrimImageOn.Length - 1] = (string)AdminViewerResource.GetResource(RESOURCE_FIT_TO_WINDOW);

            // The combo box belongs to the UI thread, so filling it and reading the registry go
            // through the dispatcher, and Invoke waits until both are done. The items must exist
            // before LoadDisplayImageSize sets an index into them.
            this.Dispatcher.Invoke(delegate()
                {
                    SetDisplayImageSizeComboBoxItem();

                    // レジストリから読んだ項目を設定する
                    LoadDisplayImageSize();
                }
            );
        }

        /// <summary>
        /// True while the list uses the four-item trim layout; both PTZ change methods write it, so
        /// whichever was called last decides the mode.
        /// </summary>
        private bool isTrimImageMode;
        /// <summary>
        /// Remembers that actual pixels was selected when trim mode started, so leaving trim mode
        /// can restore it and saving can store it.
        /// </summary>
        private bool isActualPixelsBeforeTrimOn;

        /// <summary>
        /// 選択された画像サイズの変更処理
        /// </summary>
        private void Control_ComboBox_DisplayImageSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // コンボボックスの展開を閉じる
            Control_ComboBox_DisplayImageSize.IsDropDownOpen = false;

            // Any selection change made after trim started replaces the remembered actual-pixels
            // choice, so neither saving nor leaving trim mode returns to it.
            if (this.isActualPixelsBeforeTrimOn)
            {
                this.isActualPixelsBeforeTrimOn = false;
            }

            if (this.SelectionChanged != null)
            {
                // The combo box arrives as sender, and subscribers read the new value through
                // SelectedDisplayImageSize.
                this.SelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// 表示画像サイズをレジストリから読み込む
        /// </summary>
        private void LoadDisplayImageSize()
        {
            // The stored strings follow the five-item normal layout, so nothing is applied in trim
            // mode and the current selection stays as it is.
            if (this.isTrimImageMode)
            {
                return;
            }

            // A missing, empty or unrecognised value falls through to index 0, actual pixels; a
            // match selects its position in the list, e.g. "Large" selects index 3.
            string regImageSize = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_KEY_DISPLAY_IMAGE_SIZE) as string;
            if (!string.IsNullOrEmpty(regImageSize))
            {
                for (int i = 0; i < this.REG_DISPLAY_IMAGE_SIZE_LIST.Count; i++)
                {
                    if (regImageSize == this.REG_DISPLAY_IMAGE_SIZE_LIST[i])
                    {
                        Control_ComboBox_DisplayImageSize.SelectedIndex = i;
                        return;
                    }
                }
            }

            // 先頭の項目を設定する
            Control_ComboBox_DisplayImageSize.SelectedIndex = 0;
        }
        
        /// <summary>
        /// 表示画像サイズをレジストリに保存する
        /// </summary>
        /// <returns>
        /// true：保存実行
        /// false：保存しない
        /// </returns>
        public bool SaveDisplayImageSize()
        {
            // With nothing selected, no value is written and false is returned.
            if (Control_ComboBox_DisplayImageSize.SelectedIndex > -1)
            {
                string registryWord = "";
                if (this.isActualPixelsBeforeTrimOn)
                {
                    // The trim layout shows no actual-pixels item, so the remembered choice is
                    // stored instead of the displayed one.
                    registryWord = this.REG_DISPLAY_IMAGE_SIZE_LIST[0];
                }
                else
                {
                    // Each string array follows its own layout's item order, so the index picks
                    // the label directly; e.g. trim index 0 stores "Small" and normal index 0
                    // stores "Actual pixels".
                    registryWord = (!this.isTrimImageMode ? this.REG_DISPLAY_IMAGE_SIZE_LIST : this.REG_DISPLAY_IMAGE_SIZE_LIST_TRIM_IMAGE_ON)[Control_ComboBox_DisplayImageSize.SelectedIndex];
                }
                RegistryControlForVBAdminTools.WriteRegistryValue(REGISTRY_KEY_DISPLAY_IMAGE_SIZE, registryWord, Microsoft.Win32.RegistryValueKind.String);
                return true;
            }

            return false;
        }

        /// <summary>
        /// ビューワーのパン・チルト・ズームの状態を変更する
        /// </summary>
        /// <param name="trimRect">トリミングする領域</param>
        /// <remarks>
        /// Rect.Empty の時はトリミングしない
        /// </remarks>
        public void ChangeViewerPTZState(Rect trimRect)
        {
            bool isPreTrimImageSize = this.isTrimImageMode;
            // Any non-empty trim rectangle means trim mode; the list is rebuilt only when the mode
            // actually flips.
            this.isTrimImageMode = (trimRect != Rect.Empty);

            if (isPreTrimImageSize != this.isTrimImageMode)
            {
                bool isActualPixelSelect = false;
                // Index 0 means actual pixels only in the normal layout, so this is checked before
                // the rebuild replaces the items.
                if (this.isTrimImageMode && Control_ComboBox_DisplayImageSize.SelectedIndex == 0)
                {
                    isActualPixelSelect = true;
                }

                this.SetDisplayImageSizeComboBoxItem();

                if (isActualPixelSelect)
                {
                    // Set after the rebuild because setting the new index raises SelectionChanged,
                    // and its handler clears this flag.
                    this.isActualPixelsBeforeTrimOn = true;
                }
            }
        }

        /// <summary>
        /// デジタルPTZの状態を変更する
        /// </summary>
        /// <param name="isDigitalPTZMode">デジタルPTZを利用するか</param>
        public void ChangeDigitalPTZState(bool isDigitalPTZMode)
        {
            bool isPreTrimImageSize = this.isTrimImageMode;
            // Follows the same steps as ChangeViewerPTZState but is driven by the digital PTZ
            // flag, writing the same trim flag.
            this.isTrimImageMode = isDigitalPTZMode;

            if (isPreTrimImageSize != this.isTrimImageMode)
            {
                bool isActualPixelSelect = false;
                if (this.isTrimImageMode && Control_ComboBox_DisplayImageSize.SelectedIndex == 0)
                {
                    isActualPixelSelect = true;
                }

                this.SetDisplayImageSizeComboBoxItem();

                if (isActualPixelSelect)
                {
                    this.isActualPixelsBeforeTrimOn = true;
                }
            }
        }

        /// <summary>
        /// 選択可能な画像サイズの項目をコンボボックスに設定する
        /// </summary>
        private void SetDisplayImageSizeComboBoxItem()
        {
            // Both label arrays must already exist at full size, so calls before
            // ReceiveImageSizeInfoCompleted or after CloseCameraProcess do nothing.
            if (this.imageSizeList == null || this.imageSizeList.Length != DISPLAY_IMAGE_SIZE_LIST_SIZE
                || this.imageSizeListForTrimImageOn == null || this.imageSizeListForTrimImageOn.Length != DISPLAY_IMAGE_SIZE_LIST_TRIM_IMAGE_ON_SIZE)
            {
                return;
            }

            // Detached while the items are cleared and refilled so those intermediate selection
            // changes are not forwarded; it is reattached before the new index is set, so that
            // final change is forwarded.
            Control_ComboBox_DisplayImageSize.SelectionChanged -= this.Control_ComboBox_DisplayImageSize_SelectionChanged;

            // Read before clearing; it is an index in the previous layout, the opposite of the one
            // being built.
            int preIndex = Control_ComboBox_DisplayImageSize.SelectedIndex;

            //  以下は表示させる画像サイズのリスト
            Control_ComboBox_DisplayImageSize.Items.Clear();
            if (!this.isTrimImageMode)
            {
                Control_ComboBox_DisplayImageSize.Items.Add(this.imageSizeList[0]);
            }

            // The Small item shows a fixed smallest resolution for wide or QuadVGA streams instead
            // of imageSizeList[1]; the other items come from imageSizeList in both layouts.
            Control_ComboBox_DisplayImageSize.Items.Add(this.isWideReceiveImageSize ? MIN_HD_IMAGE_SIZE : MIN_VGA_IMAGE_SIZE);
            Control_ComboBox_DisplayImageSize.Items.Add(this.imageSizeList[2]);
            Control_ComboBox_DisplayImageSize.Items.Add(this.imageSizeList[3]);
            Control_ComboBox_DisplayImageSize.Items.Add(this.imageSizeList[4]);

            Control_ComboBox_DisplayImageSize.SelectionChanged += this.Control_ComboBox_DisplayImageSize_SelectionChanged;

            // 前回選択されていたインデックスに合わせて設定する
            if (preIndex > -1)
            {
                // Entering trim mode: normal indices move down by one, except actual pixels, which
                // has no trim counterpart.
                if (this.isTrimImageMode)
                {
                    switch ((DisplayImageSizeList)preIndex)
                    {
                        case DisplayImageSizeList.ActualPixels:
                            {
                                // 受信画像の幅から対応する項目を探す
                                string subS = imageSizeList[2];
                                // Width is the part before 'x', e.g. "1280x720" gives 1280. A
                                // received width equal to the Middle width selects Middle, one
                                // equal to the Large width selects Large, and anything else
                                // selects Small.
                                int subSint = int.Parse(subS.Substring(0, subS.IndexOf('x')));
                                string subB = imageSizeList[3];
                                int subBint = int.Parse(subB.Substring(0, subB.IndexOf('x')));

                                int newIndex = 0;
                                if (this.ReceiveImageSize != Size.Empty)
                                {
                                    if (this.ReceiveImageSize.Width == subSint)
                                    {
                                        newIndex = 1;
                                    }
                                    else if (this.ReceiveImageSize.Width == subBint)
                                    {
                                        newIndex = 2;
                                    }
                                }
                                
                                Control_ComboBox_DisplayImageSize.SelectedIndex = newIndex;
                                break;
                            }
                        case DisplayImageSizeList.Small:
                            Control_ComboBox_DisplayImageSize.SelectedIndex = 0;
                            break;
                        case DisplayImageSizeList.Middle:
                            Control_ComboBox_DisplayImageSize.SelectedIndex = 1;
                            break;
                        case DisplayImageSizeList.Large:
                            Control_ComboBox_DisplayImageSize.SelectedIndex = 2;
                            break;
                        case DisplayImageSizeList.FitToWindow:
                            Control_ComboBox_DisplayImageSize.SelectedIndex = 3;
                            break;
                    }
                }
                else
                {
                    // トリミング前に「実サイズ」が選択されていた場合は「実サイズ」に戻す
                    if (this.isActualPixelsBeforeTrimOn)
                    {
                        Control_ComboBox_DisplayImageSize.SelectedIndex = 0;
                    }
                    else
                    {
                        // Leaving trim mode without a remembered actual-pixels choice: trim
                        // indices move up by one, e.g. trim index 3 (fit to window) becomes 4.
                        switch ((DisplayImageSizeList_TrimImageOn)preIndex)
                        {
                            case DisplayImageSizeList_TrimImageOn.Small:
                                Control_ComboBox_DisplayImageSize.SelectedIndex = 1;
                                break;
                            case DisplayImageSizeList_TrimImageOn.Middle:
                                Control_ComboBox_DisplayImageSize.SelectedIndex = 2;
                                break;
                            case DisplayImageSizeList_TrimImageOn.Large:
                                Control_ComboBox_DisplayImageSize.SelectedIndex = 3;
                                break;
                            case DisplayImageSizeList_TrimImageOn.FitToWindow:
                                Control_ComboBox_DisplayImageSize.SelectedIndex = 4;
                                break;
                        }
                    }
                }
            }
       }
    }
}
