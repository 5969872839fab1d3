/*
 * Shows camera detection states in a WPF control: two input devices, audio detection and fifteen
 * image-detection items, each with a name and an on/off picture. The constructor builds the
 * fifteen image-detection cells in rows of three. CloseCameraProcess resets every name and picture
 * to defaults and re-arms the first-connection flags; it must run before
 * CameraInformationCompletedForImageDetection, because it creates the parameter objects that
 * method writes into. The two completion handlers read values from a CameraInformation object and
 * marshal picture updates to the UI thread on every call. They redraw names only on the first call
 * after a reset, choosing each name through GetDetectionName.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    public partial class EventControl : UserControl
    {
        #region 定数

        /// <summary>
        /// 高度な画像検知数
        /// </summary>
        private const int INTELLIGENT_DETECTION_NUMBER = 15;

        /// <summary>
        /// カメラから高度な画像検知情報を取得するときの引き渡しパラメータ
        /// </summary>
        private const string CAMERA_IMAGE_DETECTION_INFO_PARAMETERS = "r.{0},r.{0}.name.asc,r.{0}.name.utf8,r.{0}.name.lang";

        #endregion

        /// <summary>
        /// 入力装置検知結果画像
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<BitmapImage> INPUT_DEVICE_DETECTION_STATE_IMAGE;

        /// <summary>
        /// 高度な画像検知結果画像
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<BitmapImage> INTELLIGENT_DETECTION_STATE_IMAGE;

        /// <summary>
        /// 入力装置検知パラメーター1
        /// </summary>
        private DetectionParameter inputDevice1DetectionParameters = new DetectionParameter();

        /// <summary>
        /// 入力装置検知パラメーター2
        /// </summary>
        private DetectionParameter inputDevice2DetectionParameters = new DetectionParameter();

        /// <summary>
        /// 高度な画像検知パラメータ検知パラメーター配列
        /// </summary>
        private DetectionParameter[] intelligentDetectionParameters = new DetectionParameter[INTELLIGENT_DETECTION_NUMBER];

        /// <summary>
        /// 高度な画像検知名配列
        /// </summary>
        private TextBlock[] intelligentImageDetectionName = new TextBlock[INTELLIGENT_DETECTION_NUMBER];

        /// <summary>
        /// 高度な画像検知ステータス画像配列
        /// </summary>
        private Image[] intelligentImageDetectionStatusImages = new Image[INTELLIGENT_DETECTION_NUMBER];

        /// <summary>
        /// 初回カメラ情報取得フラグ
        /// </summary>
        private bool isFirestConnection = true;

        /// <summary>
        /// 初回カメラ情報取得フラグ(高度な画像検知)
        /// </summary>
        private bool isFirestConnectionForIntelligentImageDetection = true;

        /// <summary>
        /// 取得対象パラメータ
        /// </summary>
        private string[] cameraInfoParameters = new[]{"i.1", "i.1.name.asc", "i.1.name.utf8", "i.1.name.lang", "i.2", "i.2.name.asc", "i.2.name.utf8", "i.2.name.lang",
                                                      "a.1.detect"};

        /// <summary>
        /// 取得対象パラメータ型
        /// </summary>
        private System.Type[] cameraInfoParametersType = new[]{typeof(int),typeof(string),typeof(string),typeof(string),typeof(int),typeof(string),typeof(string),typeof(string),
                                                               typeof(int)};

        /// <summary>
        /// 取得対象パラメータ型(高度な画像検知 1項目分)
        /// </summary>
        private System.Type[] cameraImageDetectionInfoParametersType = new[] { typeof(int), typeof(string), typeof(string), typeof(string) };

        /// <summary>
        /// 取得情報インデックス
        /// </summary>
        private enum CameraInfoParameter : int
        {
            /// <summary>
            /// 入力装置検知
            /// </summary>
            InputDevice1DetectionState = 0,

            /// <summary>
            /// 名前(ASCII文字列)
            /// </summary>
            InputDevice1NameASCII = 1,

            /// <summary>
            /// 名前(UTF8文字列)
            /// </summary>
            InputDevice1NameUTF8 = 2,

            /// <summary>
            /// 選択言語形式に関する情報
            /// </summary>
            InputDevice1NameLang = 3,

            /// <summary>
            /// 入力装置検知
            /// </summary>
            InputDevice2DetectionState = 4,

            /// <summary>
            /// 名前(ASCII文字列)
            /// </summary>
            InputDevice2NameASCII = 5,

            /// <summary>
            /// 名前(UTF8文字列)
            /// </summary>
            InputDevice2NameUTF8 = 6,

            /// <summary>
            /// 選択言語形式に関する情報
            /// </summary>
            InputDevice2NameLang = 7,

            /// <summary>
            /// 音声検知
            /// </summary>
            AudioDetect = 8
        }

        /// <summary>
        /// 取得情報インデックス(高度な画像検知)
        /// </summary>
        private enum CameraImageDetectionInfoParameter : int
        {
            /// <summary>
            /// 検知状態
            /// </summary>
            IntelligentDetectionState = 0,

            /// <summary>
            /// 名前(ASCII文字列)
            /// </summary>
            IntelligentNameASCII = 1,

            /// <summary>
            /// 名前(UTF8文字列)
            /// </summary>
            IntelligentNameUTF8 = 2,

            /// <summary>
            /// 言語情報
            /// </summary>
            IntelligentNameLang = 3
        }

        /// <summary>
        /// 入力装置検知状態
        /// </summary>
        private enum InputDeviceDetectionState : int
        {
            /// <summary>
            /// 検知OFF
            /// </summary>
            Off = 0,

            /// <summary>
            /// 検知ON
            /// </summary>
            On = 1
        }

        /// <summary>
        /// 高度な画像検知状態
        /// </summary>
        private enum IntelligentDetectionState : int
        {
            /// <summary>
            /// 検知OFF
            /// </summary>
            Off = 0,

            /// <summary>
            /// 検知ON
            /// </summary>
            On = 1
        }
            
        /// <summary>
        /// 検知パラメーター
        /// </summary>
        private class DetectionParameter
        {
            /// <summary>
            /// 項目番号
            /// </summary>    
            public int Number
            {
                get;
                set;
            }

            /// <summary>
            /// デフォルト名
            /// </summary>
            public string DefaultName
            {
                get;
                set;
            }

            /// <summary>
            /// 名前(ASCII文字列)
            /// </summary>
            public string NameASCII
            {
                get;
                set;
            }

            /// <summary>
            /// 名前(UTF8文字列)
            /// </summary>
            public string NameUTF8
            {
                get;
                set;
            }

            /// <summary>
            /// 言語情報
            /// </summary>
            public string NameLang
            {
                get;
                set;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public DetectionParameter()
            {
                // Number stays at int.MinValue until a caller sets it; CloseCameraProcess gives
                // each item its 1-based number. With the empty DefaultName, an object built only
                // by this constructor yields an empty name from GetDetectionName.
                this.Number = int.MinValue; 
                this.DefaultName = string.Empty; 
                this.NameASCII = string.Empty;
                this.NameUTF8 = string.Empty;
                this.NameLang = string.Empty;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventControl()
        {
            // The generated controls, such as Control_StackPanel_ImageDetection, exist only after
            // this call, so the cell building below must follow it.
            this.InitializeComponent();

            // 検知結果画像
            INPUT_DEVICE_DETECTION_STATE_IMAGE = Array.AsReadOnly(new[] { new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/output.gif", UriKind.RelativeOrAbsolute)), new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/input.gif", UriKind.RelativeOrAbsolute)) });
            // In both picture lists, index 0 is the off picture and index 1 the on picture, so the
            // state enums' Off and On values index them directly. These static fields are
            // reassigned by every instance constructed.
            INTELLIGENT_DETECTION_STATE_IMAGE = Array.AsReadOnly(new[] { new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/off.gif", UriKind.RelativeOrAbsolute)), new BitmapImage(new Uri("pack://application:,,,/adminviewer;component/Image/on.gif", UriKind.RelativeOrAbsolute)) });

            // 高度な画像検知の行(1行に3項目)
            var intellingentControlRows = new StackPanel[(int)Math.Ceiling(INTELLIGENT_DETECTION_NUMBER / 3d)];
            // Ceiling(15 / 3.0) gives 5 rows; a count that is not a multiple of three rounds up,
            // e.g. 16 gives 6, with the last row partly filled. The first row gets a top margin of
            // 6 and later rows 4.
            for (int intellingentRow = 0; intellingentRow < intellingentControlRows.Length; intellingentRow++)
            {
                intellingentControlRows[intellingentRow] = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, (intellingentRow == 0) ? 6 : 4, 0, 0)
                };

                // The rows are added to the panel before they are filled, so their top-to-bottom
                // order matches the row index used below.
                this.Control_StackPanel_ImageDetection.Children.Add(intellingentControlRows[intellingentRow]);
            }
            
            // 高度な画像検知の項目(名前とステータス画像)
            for (int state = 0; state < INTELLIGENT_DETECTION_NUMBER; state++)
            {
                // Names are fixed at width 96 and wrap; SetDisplayLang later caps their height at
                // two lines.
                this.intelligentImageDetectionName[state] = new TextBlock
                {
                    Margin = new Thickness(7, 0, 0, 0),
                    Width = 96, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (SolidColorBrush)this.FindResource("LabelFore_TextBoxBack"),
                    TextWrapping = TextWrapping.Wrap
                };

                // The pictures start with no Source; they get the off picture only when
                // CloseCameraProcess runs.
                this.intelligentImageDetectionStatusImages[state] = new Image
                {
                    Margin = new Thickness(0, 0, 11, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Width = 22, Height = 22
                };

                // Each cell is a fixed 140 by 30 grid. The left margin of 3 is left out for the
                // first cell of each row, where state % 3 is 0.
                var gridIntellingentImageDetection = new Grid
                {
                    Margin = new Thickness(((state % 3) == 0) ? 0 : 3, 0, 0, 0),
                    Width = 140, Height = 30,
                    Background = new SolidColorBrush(new Color() { A = 255, R = 80, G = 80, B = 80 })
                };

                // Both children sit in the same grid cell; the name aligns left and the picture
                // right, so they overlap only if the name text grows wide.
                gridIntellingentImageDetection.Children.Add(this.intelligentImageDetectionName[state]);
                gridIntellingentImageDetection.Children.Add(this.intelligentImageDetectionStatusImages[state]);

                // Integer division chooses the row: item 7 goes to row 7 / 3 = 2, the third row,
                // in column 7 % 3 = 1.
                intellingentControlRows[state / 3].Children.Add(gridIntellingentImageDetection);
            }
        }

        /// <summary>
        /// カメラプロセス切断処理
        /// </summary>
        public void CloseCameraProcess()
        {
            // Re-arming both flags makes the next completion calls redraw the names with whatever
            // the camera reports.
            isFirestConnection = true;
            isFirestConnectionForIntelligentImageDetection = true;

            // A fresh object replaces any names stored from the camera, so the display falls back
            // to the default caption formatted with Number 1. These controls are set directly,
            // without Dispatcher.Invoke, unlike in the completion handlers.
            inputDevice1DetectionParameters = new DetectionParameter {
                Number = 1,
                DefaultName = (string)AdminViewerResource.GetResource("Other_InputDeviceDefaultCaption")
            };
            this.Control_TextBlock_InputDeviceStatus1.Text = GetDetectionName(this.inputDevice1DetectionParameters);
            this.Control_Image_InputDeviceStatus1.Source = INPUT_DEVICE_DETECTION_STATE_IMAGE[(int)InputDeviceDetectionState.Off];

            this.inputDevice2DetectionParameters = new DetectionParameter
            {
                Number = 2,
                DefaultName = (string)AdminViewerResource.GetResource("Other_InputDeviceDefaultCaption")
            };
            this.Control_TextBlock_InputDeviceStatus2.Text = GetDetectionName(this.inputDevice2DetectionParameters);
            this.Control_Image_InputDeviceStatus2.Source = INPUT_DEVICE_DETECTION_STATE_IMAGE[(int)InputDeviceDetectionState.Off];

            // Creates all fifteen parameter objects with numbers 1 to 15. Until this runs, the
            // array holds nulls, and CameraInformationCompletedForImageDetection would fail when
            // it writes names into them.
            for (int id = 0; id < INTELLIGENT_DETECTION_NUMBER; id++)
            {
                intelligentDetectionParameters[id] = new DetectionParameter {
                    Number = id + 1,
                    DefaultName = (string) AdminViewerResource.GetResource("Other_IntelligentDefaultCaption")
                };

                intelligentImageDetectionName[id].Text = GetDetectionName(intelligentDetectionParameters[id]);
                intelligentImageDetectionStatusImages[id].Source = INTELLIGENT_DETECTION_STATE_IMAGE[(int) IntelligentDetectionState.Off];
            }
            // Audio detection reuses the image-detection off/on pictures rather than the
            // input-device ones.
            this.Control_Image_AudioDetectionStatus.Source = INTELLIGENT_DETECTION_STATE_IMAGE[(int)IntelligentDetectionState.Off];
        }


        /// <summary>
        /// カメラ情報取得完了処理
        /// </summary>
        /// <param name="cameraInfo">CameraInformation</param>
        public void CameraInformationCompleted(Selnevel.Common.NetWork.WVHttp.CameraInformation cameraInfo)
        {
            Selnevel.Common.NetWork.WVHttp.CameraInformation.CameraOperator[] cameraOperators;
            // The returned values line up by index with cameraInfoParameters, so position 8 holds
            // "a.1.detect". CameraInfoParameter mirrors that order, and the two must be kept in
            // step when a parameter is added.
            object[] values = cameraInfo.GetLastCameraInformationArray(this.cameraInfoParameters, this.cameraInfoParametersType, out cameraOperators);

            // 取得可能格納フラグ
            bool inputDevice1NameGetFlag = false;
            // These flags record whether any part of a device's name arrived in this response;
            // they only gate the one-time name redraw below.
            bool inputDevice2NameGetFlag = false;

            // Each index is cast to CameraInfoParameter. An index with no matching case is ignored
            // by the switch.
            for (int parameterIndex = 0, parameterLength = values.Length; parameterIndex < parameterLength; ++parameterIndex)
            {
                // A null value means nothing was obtained for that parameter, so the earlier
                // stored value or picture is left as it is.
                if (values[parameterIndex] == null) { continue; }

                // 値セット                
                switch ((CameraInfoParameter)parameterIndex)
                {
                    // 入力装置検知
                    case CameraInfoParameter.InputDevice1DetectionState:
                        // Invoke runs the delegate synchronously on the UI thread. This allows the
                        // closure to read parameterIndex safely before the loop moves on.
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            // Only a value equal to 1 shows the on picture; 0 and any other
                            // number, e.g. 2, show the off picture. The value is unboxed as int,
                            // matching the typeof(int) requested for this slot.
                            this.Control_Image_InputDeviceStatus1.Source = INPUT_DEVICE_DETECTION_STATE_IMAGE[(int)values[parameterIndex] == (int)InputDeviceDetectionState.On ? (int)InputDeviceDetectionState.On : (int)InputDeviceDetectionState.Off];
                        }));
                        break;
                    case CameraInfoParameter.InputDevice1NameASCII:
                        // Name parts are only stored here; the text shown on screen changes in the
                        // first-connection block after the loop.
                        inputDevice1DetectionParameters.NameASCII = (String)values[parameterIndex];
                        inputDevice1NameGetFlag = true;
                        break;
                    case CameraInfoParameter.InputDevice1NameUTF8:
                        inputDevice1DetectionParameters.NameUTF8 = (String)values[parameterIndex];
                        inputDevice1NameGetFlag = true;
                        break;
                    case CameraInfoParameter.InputDevice1NameLang:
                        inputDevice1DetectionParameters.NameLang = (String)values[parameterIndex];
                        inputDevice1NameGetFlag = true;
                        break;

                    // 入力装置検知
                    case CameraInfoParameter.InputDevice2DetectionState:
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            this.Control_Image_InputDeviceStatus2.Source = INPUT_DEVICE_DETECTION_STATE_IMAGE[(int)values[parameterIndex] == (int)InputDeviceDetectionState.On ? (int)InputDeviceDetectionState.On : (int)InputDeviceDetectionState.Off];
                        }));
                        break;
                    case CameraInfoParameter.InputDevice2NameASCII:
                        inputDevice2DetectionParameters.NameASCII = (String)values[parameterIndex];
                        inputDevice2NameGetFlag = true;
                        break;
                    case CameraInfoParameter.InputDevice2NameUTF8:
                        inputDevice2DetectionParameters.NameUTF8 = (String)values[parameterIndex];
                        inputDevice2NameGetFlag = true;
                        break;
                    case CameraInfoParameter.InputDevice2NameLang:
                        inputDevice2DetectionParameters.NameLang = (String)values[parameterIndex];
                        inputDevice2NameGetFlag = true;
                        break;

                    // 音声検知
                    case CameraInfoParameter.AudioDetect:
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            this.Control_Image_AudioDetectionStatus.Source = INTELLIGENT_DETECTION_STATE_IMAGE[(int)values[parameterIndex] == (int)IntelligentDetectionState.On ? (int)IntelligentDetectionState.On : (int)IntelligentDetectionState.Off];
                        }));
                        break;
                }
            }

            // カメラから入力装置検知時の入力項目名を取得後、1回だけ画面描画処理を実行する
            if (isFirestConnection)
            {
                // The flag is cleared even when no names arrived. In that case, names that arrive
                // later are stored but not shown until CloseCameraProcess re-arms it.
                isFirestConnection = false;
                if (inputDevice1NameGetFlag)
                {
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        // GetDetectionName weighs all three stored parts together, so the order in
                        // which the parts arrived in the loop does not matter.
                        this.Control_TextBlock_InputDeviceStatus1.Text = GetDetectionName(this.inputDevice1DetectionParameters);
                    }));
                }
                if (inputDevice2NameGetFlag)
                {
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        this.Control_TextBlock_InputDeviceStatus2.Text = GetDetectionName(this.inputDevice2DetectionParameters);
                    }));
                }        
            }
        }

        /// <summary>
        /// カメラ情報取得完了処理(高度な画像検知)
        /// </summary>
        /// <param name="cameraInfo">CameraInformation</param>
        public void CameraInformationCompletedForImageDetection(
            Selnevel.Common.NetWork.WVHttp.CameraInformation cameraInfo)
        {
            // 取得対象パラメータと型(高度な画像検知)
            string[] cameraImageDetectionInfoParameters = new string[0];
            // The names and types are rebuilt on each call: fifteen groups of four, 60 entries
            // each. Their order is what the index arithmetic below depends on.
            System.Type[] cameraImageDetectionInfoParametersTypes = new System.Type[0];
            for (int number = 1; number <= INTELLIGENT_DETECTION_NUMBER; number++)
            {
                // For number 3, the format gives "r.3,r.3.name.asc,r.3.name.utf8,r.3.name.lang".
                // The split turns that into four names in the same order as
                // CameraImageDetectionInfoParameter.
                cameraImageDetectionInfoParameters = cameraImageDetectionInfoParameters.Concat(
                    string.Format(CAMERA_IMAGE_DETECTION_INFO_PARAMETERS, number).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                // The four-type group is appended once per item, so the type at each position
                // matches its name: int for the state, and strings for the three name parts.
                cameraImageDetectionInfoParametersTypes = cameraImageDetectionInfoParametersTypes.Concat(this.cameraImageDetectionInfoParametersType).ToArray();
            }

            Selnevel.Common.NetWork.WVHttp.CameraInformation.CameraOperator[] cameraOperators;
            object[] values = 
                cameraInfo.GetLastCameraInformationArray(
                    cameraImageDetectionInfoParameters,
                    cameraImageDetectionInfoParametersTypes, 
                    out cameraOperators);

            // The enum has four names, so this is the stride between consecutive items in values.
            int cameraImageDetectionInfoParametersLength = System.Enum.GetNames(typeof(CameraImageDetectionInfoParameter)).Length;

            // id is 0-based here, while the parameter names and Number are 1-based: id 0
            // corresponds to "r.1".
            for (int id = 0; id < INTELLIGENT_DETECTION_NUMBER; id++)
            {
                bool getFlag = false;
               
                // 値セット
                for (int parameterIndex = 0; parameterIndex < cameraImageDetectionInfoParametersLength; ++parameterIndex)
                {
                    // The flat index is the offset within the item plus id times the stride. For
                    // example, id 2 with parameterIndex 3 gives 3 + 2 * 4 = 11, which is
                    // "r.3.name.lang".
                    int valueIndex = parameterIndex + id * cameraImageDetectionInfoParametersLength;
                    if (values[valueIndex] == null) { continue; }

                    switch ((CameraImageDetectionInfoParameter)parameterIndex)
                    {
                        // 検知状態
                        case CameraImageDetectionInfoParameter.IntelligentDetectionState:
                            // Invoke is synchronous, so the captured id and valueIndex still hold
                            // this iteration's values when the delegate runs.
                            this.Dispatcher.Invoke(new Action(delegate()
                            {
                                // As with the input devices, only a state of 1 shows the on
                                // picture; any other value shows off.
                                intelligentImageDetectionStatusImages[id].Source = INTELLIGENT_DETECTION_STATE_IMAGE[(int)values[valueIndex] == (int)IntelligentDetectionState.On ?
                                                                                                            (int)IntelligentDetectionState.On : (int)IntelligentDetectionState.Off];
                            }));                            
                            break;

                        // 名前(ASCII文字列)
                        case CameraImageDetectionInfoParameter.IntelligentNameASCII:
                            // This writes into the object created by CloseCameraProcess, so the
                            // name stays stored even if the one-time redraw has already happened.
                            intelligentDetectionParameters[id].NameASCII = (String)values[valueIndex];
                            getFlag = true;
                            break;

                        // 名前(UTF8文字列)
                        case CameraImageDetectionInfoParameter.IntelligentNameUTF8:
                            intelligentDetectionParameters[id].NameUTF8 = (String)values[valueIndex];
                            getFlag = true;
                            break;

                        // 言語情報
                        case CameraImageDetectionInfoParameter.IntelligentNameLang:
                            intelligentDetectionParameters[id].NameLang = (String)values[valueIndex];
                            getFlag = true;
                            break;
                    }
                }

                // カメラから高度な画像検知時の入力項目名を取得後、1回だけ画面描画処理を実行する
                if (isFirestConnectionForIntelligentImageDetection)
                {
                    // Each item is redrawn only if at least one of its name parts arrived. Items
                    // with none keep their current text, which is the default caption after a
                    // reset.
                    if (getFlag) 
                    {
                        this.Dispatcher.Invoke(new Action(delegate()
                        { 
                            intelligentImageDetectionName[id].Text = GetDetectionName(intelligentDetectionParameters[id]);                            
                        })); 
                    }
                }
            }
            // The flag is cleared after all fifteen items are handled, so one response can redraw
            // every name. It is cleared even if no names arrived at all.
            isFirestConnectionForIntelligentImageDetection = false;
        }

        /// <summary>
        /// 検知名を取得
        /// </summary>
        /// <param name="detectionParameter">検知情報パラメータ</param>
        /// <returns>検知名</returns>
        private string GetDetectionName(DetectionParameter detectionParameter)
        {
            // A null argument returns this empty string.
            string detectionName = string.Empty;

            if (detectionParameter != null)
            {
                // The UTF-8 name wins only when it is non-empty, an application instance exists,
                // and NameLang equals the App display culture, ignoring case. NameLang cannot be
                // null here, because the constructor sets it to empty and null camera values are
                // skipped before assignment.
                if (!string.IsNullOrEmpty(detectionParameter.NameUTF8) && Application.Current != null && detectionParameter.NameLang.Equals(((App)Application.Current).DisplayCulture, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    detectionName = detectionParameter.NameUTF8;
                }
                else if (!string.IsNullOrEmpty(detectionParameter.NameASCII))
                {
                    // If the UTF-8 name was skipped, either because it was empty or because its
                    // language did not match the display culture, a non-empty ASCII name comes
                    // next.
                    detectionName = detectionParameter.NameASCII;
                }
                else
                {
                    // With no usable camera name, DefaultName is used as a format string with
                    // Number as argument {0}. A caption containing {0} thus shows the item number,
                    // e.g. 3 for the third image-detection item.
                    detectionName = string.Format(detectionParameter.DefaultName, detectionParameter.Number);
                }
            }

            return detectionName;
        }

        /// <summary>
        /// 高度な画像検知名のテキストボックスの高さを、画面表示言語の文字列が収まる高さにする
        /// </summary>
        public void SetDisplayLang()
        {
            // 高度な画像検知名のテキストボックスがフォントサイズで収まる高さの2倍にしておく
            double textMaxHeight = new FormattedText(
                    " ",
                    CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(
                        intelligentImageDetectionName[0].FontFamily,
                        intelligentImageDetectionName[0].FontStyle,
                        intelligentImageDetectionName[0].FontWeight,
                        intelligentImageDetectionName[0].FontStretch),
                    intelligentImageDetectionName[0].FontSize,
                    Brushes.Black).Height * 2;

            // The measured height from the first block is applied to all fifteen. This is valid
            // because the constructor gives every name block the same settings.
            for (int id = 0; id < INTELLIGENT_DETECTION_NUMBER; id++)
            {
                // MaxHeight of twice the single-line height lets a name wrap to at most two lines
                // inside the 30-high cell. This keeps extra text from growing the cell's content.
                this.intelligentImageDetectionName[id].MaxHeight = textMaxHeight;
            }
        }
    }
}
