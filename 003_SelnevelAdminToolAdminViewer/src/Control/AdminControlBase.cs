/*
 * Turns WPF user controls into collapsible panels with a title row. A derived control supplies its
 * own Content. When initialization fires, the base moves that content into an inner stack panel
 * under a row holding a title toggle and down/up buttons. The toggle's checked state shows or
 * collapses the inner panel, and the Title dependency property sets the toggle's label. Clicks on
 * the down/up buttons are raised again as this control's own events, and combo-box drop-down
 * changes are passed on through a delegate field. The constructor loads the resource dictionary
 * first, because every FindResource style lookup after it depends on that load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    //
    // AdminViewerが各カメラ機種ごとに持っている管理コントロールによって派生して使われる基底クラス
    //
    public class AdminControlBase : UserControl
    {
        const int WIDTH        = 320;
        const int FONT_SIZE    = 12;

        private readonly SolidColorBrush BACKGROUND_COLOR = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color(){A = (byte)0xFF, R = (byte)0x22, G = (byte)0x22, B = (byte)0x22});
        /// <summary>
        /// Only left and top are non-zero. The childless Border that uses this thickness is
        /// therefore just 0.5 high and shows as a thin line across the top of the contents panel.
        /// </summary>
        private readonly Thickness       BORDER_THICKNESS = new Thickness(0.5, 0.5, 0.0, 0.0);
        private readonly SolidColorBrush BORDER_COLOR     = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color(){A = (byte)0xFF, R = (byte)0x64, G = (byte)0x64, B = (byte)0x64});

        /// <summary>
        /// The toggle is protected while the two position buttons are public, so outside code can
        /// reach the buttons but only derived classes can reach the toggle.
        /// </summary>
        protected               ToggleButton  Control_ToggleButton_Title              = new ToggleButton();
        public                  Button        Control_Button_ControlPositionUp        = new Button();
        public                  Button        Control_Button_ControlPositionDown      = new Button();
        /// <summary>
        /// MARGIN1 keeps the button row off the right edge; MARGIN2 leaves a gap between the down
        /// and up buttons.
        /// </summary>
        private readonly        Thickness     CONTROL_POSITION_BUTTON_MARGIN1         = new Thickness(0,0,8,0);
        private readonly        Thickness     CONTROL_POSITION_BUTTON_MARGIN2         = new Thickness(4,0,0,0);
        /// <summary>
        /// Holds the separator line and then the derived content. Its visibility follows the title
        /// toggle.
        /// </summary>
        private                 StackPanel    Control_StackPanel_Contents             = new StackPanel();



        //
        // コンストラクタ
        //
        public AdminControlBase()
        {
            // リソース設定を行う
            this.Resources = new ResourceDictionary();
            //
            // 注） .Netの実装の問題で、「AdminViewerUI.xaml」に記述されている、以下のようなソース記述では
            //    「AdminViewerUI.xaml」内から参照しているファイルが、相対パスの形式にかかわらずこのＤＬＬの
            //    インストール先を基準した場所を検索してしまい、ＤＬＬをデプロイしたk場所とは違ってしまう。
            //    そのため、ここで読み込みを指示するリソースには絶対パスを使っている。
            //
            //      <ResourceDictionary Source="/AdminControlViewerDLL;component/Resource/ToggleButton.xaml"/>
            //
            this.Resources.Source = new Uri("pack://application:,,,/adminviewer;component/Resource/AdminViewerUI.xaml");

            // BackGroundDarkColor の設定
            this.Background    = BACKGROUND_COLOR;
            this.Width         = WIDTH;
            this.FontSize      = FONT_SIZE;
            new DynamicResourceExtension("AdminToolsFont");

            //
            // 内部メンバを配置し初期化する
            //
            this.Initialized += new EventHandler(UserControl_Initialized);

            //  コントロールのタイトルとして使う、ラジオボタン
            Control_ToggleButton_Title.Style    = (Style)this.FindResource("AdminControlTitleRadioButton");
            // Checked and Unchecked share one handler because the handler reads the toggle's
            // current state rather than which event fired.
            Control_ToggleButton_Title.Checked += new RoutedEventHandler(Control_ToggleButton_Title_Checked);
            Control_ToggleButton_Title.Unchecked += new RoutedEventHandler(Control_ToggleButton_Title_Checked);

            //  コントロールのプライオリティを変更するために使う、ボタン
            Control_Button_ControlPositionUp.Style     = (Style)this.FindResource("AdminControlTitleUpButton");
            Control_Button_ControlPositionUp.Click    += new RoutedEventHandler(Control_Button_ControlPositionUp_Click);
            Control_Button_ControlPositionUp.Margin = CONTROL_POSITION_BUTTON_MARGIN2;
            Control_Button_ControlPositionDown.Style   = (Style)this.FindResource("AdminControlTitleDownButton");
            Control_Button_ControlPositionDown.Click  += new RoutedEventHandler(Control_Button_ControlPositionDown_Click);

            // Added here so the separator comes before the derived content, which is only appended
            // during initialization.
            Control_StackPanel_Contents.Children.Add(new Border() { BorderThickness = BORDER_THICKNESS, BorderBrush = BORDER_COLOR });
        }


        // ユーザーコントロールの表示が開かれているかのフラグ
        public bool IsOpenControl
        {
            get { return this.Control_ToggleButton_Title.IsChecked.Value; }
            set { this.Control_ToggleButton_Title.IsChecked = value; }
        }




        #region タイトルプロパティ

        /// <summary>
        /// Registered with a change callback so that every assignment, including one from XAML,
        /// reaches the toggle's label.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(AdminControlBase), new PropertyMetadata(OnTitleChanged));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var admin_control = d as AdminControlBase;
            // Ignores any object that is not this class.
            if (admin_control == null) { return; }

            admin_control.Control_ToggleButton_Title.Content = (string)e.NewValue;
        }
        #endregion



        #region ユーザコントロール初期化
        /// <summary>
        /// Initialized fires after a derived control's XAML has set Content, so Content here is the
        /// derived markup that is to be wrapped.
        /// </summary>
        protected virtual void UserControl_Initialized(object sender, EventArgs e)
        {
            // Contentプロパティにスタックパネルを設定
            if (this.Content != null)
            {
                var content = this.Content as UIElement;
                // Content is cleared first so the element has no logical parent; WPF rejects an
                // element that is added under a second parent.
                this.Content = null;

                this.Control_StackPanel_Contents.Children.Add(content);
            }

            // Down is added before Up, so the buttons read down then up from left to right,
            // right-aligned in the title row.
            var stack_buttons = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Margin = CONTROL_POSITION_BUTTON_MARGIN1, Orientation = Orientation.Horizontal };
            stack_buttons.Children.Add(this.Control_Button_ControlPositionDown);
            stack_buttons.Children.Add(this.Control_Button_ControlPositionUp);

            // The Grid has no rows or columns, so the toggle and the button row share one cell and
            // the buttons overlay the toggle's right end.
            var grid = new Grid();
            grid.Children.Add(this.Control_ToggleButton_Title);
            grid.Children.Add(stack_buttons);

            Content = new StackPanel();
            (Content as StackPanel).Children.Add(grid);
            (Content as StackPanel).Children.Add(Control_StackPanel_Contents);

            // Brings the first visibility in line with the toggle; for example, an unchecked
            // toggle collapses the contents before first display. The null arguments are safe
            // because the handler ignores them.
            Control_ToggleButton_Title_Checked(null, null);
        }
        #endregion

        #region イベントハンドラ
        void Control_ToggleButton_Title_Checked(object sender, RoutedEventArgs e)
        {
            // Only an explicit true shows the contents; false and null both collapse them.
            this.Control_StackPanel_Contents.Visibility = (this.Control_ToggleButton_Title.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        public delegate void ChangeComboBoxDropDownStateDelegate(bool isOpen);
        /// <summary>
        /// A plain delegate field, null until something assigns it, so every call is guarded.
        /// </summary>
        public          ChangeComboBoxDropDownStateDelegate   ChangeComboBoxDropDownState;

        /// <summary>
        /// Suited to both DropDownOpened and DropDownClosed, since it reports IsDropDownOpen at the
        /// time of the event. Senders that are not ComboBoxes are ignored.
        /// </summary>
        protected void Control_ComboBox_DropDownOpenedClosed(object sender, EventArgs e)
        {
            var combo_box = sender as ComboBox;
            if (combo_box != null)
            {
                if (ChangeComboBoxDropDownState != null)
                {
                    ChangeComboBoxDropDownState(combo_box.IsDropDownOpen);
                }
            }
        }

        public event RoutedEventHandler ControlPositionUp_Click;
        private void Control_Button_ControlPositionUp_Click(object sender, RoutedEventArgs e)
        {
            if (ControlPositionUp_Click != null)
            {
                // Re-raised with this control as the sender, so listeners can tell which panel
                // asked to move.
                ControlPositionUp_Click(this, e);
            }
        }
        public event RoutedEventHandler ControlPositionDown_Click;
        private void Control_Button_ControlPositionDown_Click(object sender, RoutedEventArgs e)
        {
            if (ControlPositionDown_Click != null)
            {
                ControlPositionDown_Click(this, e);
            }
        }
        #endregion
    }
}
