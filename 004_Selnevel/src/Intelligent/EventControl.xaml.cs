/*
 * Builds a grid of fifteen rule cells, three per row, each a gray panel holding a name TextBlock
 * and a status Image, and exposes those elements so callers can fill them. The constructor creates
 * the rows and cells, then writes a fixed highlight color into a static field that every instance
 * shares. SetDetectionName chooses a caption for a rule. SetDetectionNameColor switches a caption
 * between white and the highlight brush by comparing against that static color. SetDisplayLang
 * applies a font and limits each caption to two lines of its height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selnevel.Intelligent.Util;
using Selnevel.Intelligent.Model;

using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// EventControl.xaml の相互作用ロジック
    /// </summary>
    /// <remarks>
    /// 動体検知イベント／各イベント名称表示コントロールです。
    /// </remarks>
    public partial class EventControl : UserControl
    {
        /// <summary>
        /// 各機能のシーン数
        /// </summary>
        public const int INTELLIGENT_DETECTION_NUMBER = 15;
        /// <summary>
        /// Resolved once for the type from the application resources, so Application.Current must
        /// exist and hold EventSelectedColor before the class is first used; FindResource throws if
        /// the key is missing.
        /// </summary>
        private static System.Windows.Media.SolidColorBrush eventSelectedColorBrush = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.FindResource("EventSelectedColor");
      
        /// <summary>
        /// Both arrays hold one element per rule slot, indexed 0 to 14, and are filled by the
        /// constructor.
        /// </summary>
        private TextBlock[] intelligentImageDetectionName = new TextBlock[INTELLIGENT_DETECTION_NUMBER];
        private System.Windows.Controls.Image[] intelligentImageDetectionStatusImages = new System.Windows.Controls.Image[INTELLIGENT_DETECTION_NUMBER];
        /// <summary>
        /// Shared by all instances; it keeps the default Color value until the first constructor
        /// call sets it.
        /// </summary>
        private static System.Windows.Media.Color eventSelectedColor;

        /// <summary>
        /// 状態のイメージ
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<
            BitmapImage> INTELLIGENT_DETECTION_STATE_IMAGE = 
            Array.AsReadOnly(new BitmapImage[] {
                new BitmapImage(
                    new Uri("pack://application:,,,/intelligent;component/Resource/off.png",
                        System.UriKind.RelativeOrAbsolute)),
                new BitmapImage(
                    new Uri("pack://application:,,,/intelligent;component/Resource/on.png",
                        System.UriKind.RelativeOrAbsolute))});

        /// <summary>
        /// 各機能のデテクション状態
        /// </summary>
        public enum IntelligentDetectionState : int
        {
            /// <summary>
            /// off
            /// </summary>
            Off,

            /// <summary>
            /// on
            /// </summary>
            On,
        };

        /// <summary>
        /// EventControlの構築です。
        /// </summary>
        public EventControl()
        {
            InitializeComponent();
            // Rows needed at three cells each: ceil(15 / 3) = 5 StackPanels.
            double maxLine = Math.Ceiling((double)INTELLIGENT_DETECTION_NUMBER / 3.0);
            StackPanel[] imageDetectionStackPanel = new StackPanel[(int)maxLine];

            for (int i = 0; i < maxLine; i++)
            {
                // The first row sits 6 below the container's top edge, and each later row sits 4
                // below the row before it.
                imageDetectionStackPanel[i] = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, (i==0)?6:4, 0, 0)
                };

                Control_StackPanel_ImageDetection.Children.Add(imageDetectionStackPanel[i]);
            };

            for (int i = 0; i < INTELLIGENT_DETECTION_NUMBER; i++)
            {
                intelligentImageDetectionName[i] = new TextBlock()
                {
                    Margin = new Thickness(7, 0, 0, 0),
                    Width = 96,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (SolidColorBrush)FindResource("LabelFore_TextBoxBack"),
                    TextWrapping = System.Windows.TextWrapping.Wrap,                   
                };

                intelligentImageDetectionStatusImages[i] = new System.Windows.Controls.Image()
                {
                    Margin = new Thickness(0, 0, 11, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Width = 22,
                    Height = 22
                };

                // The first cell of each row has no left margin and the others have 3, so the
                // cells in a row are 3 apart.
                Grid eventTempletGrid = new Grid()
                {
                    Margin = new Thickness(((i % 3) == 0) ? 0 : 3, 0, 0, 0),
                    Width = 140,
                    Height = 30,
                    Background = new SolidColorBrush(new Color()
                    {
                        A = 255,
                        R = 80,
                        G = 80,
                        B = 80
                    })
                };

                eventTempletGrid.Children.Add(intelligentImageDetectionName[i]);
                eventTempletGrid.Children.Add(intelligentImageDetectionStatusImages[i]);
                // Integer division picks the row: cell 7 goes into row 2 as that row's second
                // cell.
                imageDetectionStackPanel[i / 3].Children.Add(eventTempletGrid);
            }

            //カクテル選択色と色符号を設定する  
            setSelectedColor(ref EventControl.eventSelectedColor);
        }
 
        //カクテル選択色と色符号を設定する  
        private static void setSelectedColor(ref System.Windows.Media.Color selectedColor)
        {
            // The ref parameter writes straight into the static field, so each new EventControl
            // sets the same shared value that EventSelectedColor and SetDetectionNameColor read.
            selectedColor.A = 255;
            selectedColor.R = 78;
            selectedColor.G = 216;
            selectedColor.B = 255;
        }

        /// <summary>
        /// 各機能のデフォルトの名称
        /// </summary>
        private string DefaultName = 
            (string)System.Windows.Application.Current.
            FindResource("Other_IntelligentDefaultCaption");
      

        /// <summary>
        /// 各機能のタイトルテキストオブジェクト
        /// </summary>
        public TextBlock[] IntelligentImageDetectionName
        {
            get
            {
                // Returns the live array rather than a copy, so changes to its elements show in
                // the control.
                return intelligentImageDetectionName;
            }
        }

        /// <summary>
        /// 各機能のステータスイメージオブジェクト
        /// </summary>
        public System.Windows.Controls.Image[] IntelligentImageDetectionStatusImages
        {
            get
            {
                return intelligentImageDetectionStatusImages;
            }
        }

        /// <summary>
        /// 選択されるのカクテルの色
        /// </summary>
        public static System.Windows.Media.Color EventSelectedColor
        {
            get
            {
                return EventControl.eventSelectedColor;
            }
        }

        /// <summary>
        /// 全体の幅（Readonly）
        /// </summary>
        public double TotalWidth
        {
            get
            {
                // Example: with Control_StackPanel_Event margins of 10 on each side, the result is
                // 420 + 6 + 20 = 446.
                double totalWidth = 420;
                totalWidth += 6;
                totalWidth += this.Control_StackPanel_Event.Margin.Left + this.Control_StackPanel_Event.Margin.Right;
                return totalWidth;
            }
        }

        //各機能のデテクション名を設定する
        /// <summary>
        /// デテクション名を設定する
        /// </summary>
        /// <param name="rule">動体検知ルールデータ</param>
        /// <param name="index">ルール番号</param>
        public void SetDetectionName(IntelligentRuleParameter rule, int index)
        {
            // A null rule leaves the caption unchanged; index must be 0 to 14 or the array access
            // throws.
            if (rule == null)
            {
                return;
            }

            intelligentImageDetectionName[index].Text = GetDetectionName(rule);   
        }

        private string GetDetectionName(IntelligentRuleParameter rule)
        {
            // NameUnicode wins over NameAscii; when both are null or empty, DefaultName is
            // formatted with RuleNo as its first argument.
            string name = string.Empty;
            if (!string.IsNullOrEmpty(rule.NameUnicode))
            {
                name = rule.NameUnicode;
            }
            else if (!string.IsNullOrEmpty(rule.NameAscii))
            {
                name = rule.NameAscii;
            }
            else
            {
                name = string.Format(DefaultName, rule.RuleNo); 
            }
            return name;
        }
        
        //各機能のデテクション名のフォントの色を設定する
        /// <summary>
        /// デテクション名の色を設定する
        /// </summary>
        /// <param name="index">ルール番号</param>
        /// <param name="color">色指定</param>
        public void SetDetectionNameColor(int index, System.Windows.Media.Color color)
        {
            // Only a color equal to the shared selected color gets the resource brush; every other
            // color gives white.
            System.Windows.Media.SolidColorBrush brush = System.Windows.Media.Brushes.White;
            if (EventControl.eventSelectedColor == color) brush = EventControl.eventSelectedColorBrush;
            intelligentImageDetectionName[index].Foreground = brush;
        }

        /// <summary>
        /// 言語を変更する時に、動体検知各機能の言語を変更する
        /// </summary>
        /// <param name="fontFamily">言語ファミリー</param>
        public void SetDisplayLang(System.Windows.Media.FontFamily fontFamily)
        {
            // Setting FontFamily here lets the captions inherit it, and the measurement below
            // reads it through the first caption.
            this.FontFamily = fontFamily;

            // 1行分の高さを求める
            double formattedHeight = new System.Windows.Media.FormattedText(
                " ",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(
                    intelligentImageDetectionName[0].FontFamily,
                    intelligentImageDetectionName[0].FontStyle,
                    intelligentImageDetectionName[0].FontWeight,
                    intelligentImageDetectionName[0].FontStretch),
                intelligentImageDetectionName[0].FontSize,
                System.Windows.Media.Brushes.Black
                ).Height;

            // デテクション名の最大高さ
            double maxHeight = formattedHeight * 2; 

            // Captions wrap within their width of 96, and this limit lets at most two lines of the
            // new font show.
            for (int i = 0; i < INTELLIGENT_DETECTION_NUMBER; i++)
            {
                intelligentImageDetectionName[i].MaxHeight = maxHeight;
            }
        }
    }

 
}
