using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// A panel floating over the page: a title bar to drag it by, a close button, its content and,
    /// when IsResizableHeight, a grip to change its height. Open puts it into the page's grid named
    /// GridForFloatingWindow; a page without one gets that grid around its content.
    /// </summary>
    public class FloatingWindow : UserControl
    {
        private const string HOST_GRID_NAME = "GridForFloatingWindow";

        public delegate void ClosedDelegate();
        public delegate bool ClosingDelegate();

        /// <summary>Raised when the panel is closed, by its button or by Close.</summary>
        public event ClosedDelegate Closed;
        /// <summary>Raised when the close button is pressed; a handler returning false keeps the panel open.</summary>
        public event ClosingDelegate Closing;

        private readonly TextBlock title = new TextBlock() { Margin = new Thickness(4, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center };
        private readonly ContentControl contentHolder = new ContentControl();
        private readonly Border resizeGrip = new Border() { Height = 6, Background = Brushes.Transparent, Cursor = Cursors.SizeNS, Visibility = Visibility.Collapsed };
        private Point windowOffset = new Point(-1, -1);
        private Point dragPoint;
        private bool isPausedResizing = false;

        public FloatingWindow()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Visibility = Visibility.Collapsed;

            Button closeButton = new Button() { Content = "\u00D7", Width = 20, Margin = new Thickness(2), IsTabStop = false };
            closeButton.Click += CloseButton_Click;
            DockPanel titleBar = new DockPanel() { Background = Brushes.SteelBlue, Cursor = Cursors.SizeAll };
            DockPanel.SetDock(closeButton, Dock.Right);
            titleBar.Children.Add(closeButton);
            titleBar.Children.Add(title);
            titleBar.MouseLeftButtonDown += Grip_MouseLeftButtonDown;
            titleBar.MouseMove += TitleBar_MouseMove;
            titleBar.MouseLeftButtonUp += Grip_MouseLeftButtonUp;
            resizeGrip.MouseLeftButtonDown += Grip_MouseLeftButtonDown;
            resizeGrip.MouseMove += ResizeGrip_MouseMove;
            resizeGrip.MouseLeftButtonUp += Grip_MouseLeftButtonUp;

            DockPanel frame = new DockPanel();
            DockPanel.SetDock(titleBar, Dock.Top);
            DockPanel.SetDock(resizeGrip, Dock.Bottom);
            frame.Children.Add(titleBar);
            frame.Children.Add(resizeGrip);
            frame.Children.Add(contentHolder);
            base.Content = new Border() { Background = Brushes.White, BorderBrush = Brushes.SteelBlue, BorderThickness = new Thickness(1), Child = frame };
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        /// <summary>What the panel shows under its title bar.</summary>
        public new object Content
        {
            get { return contentHolder.Content; }
            set { contentHolder.Content = value; }
        }

        /// <summary>Shows the grip that changes the panel's height.</summary>
        public bool IsResizableHeight
        {
            get { return resizeGrip.Visibility == Visibility.Visible; }
            set { resizeGrip.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsOpen
        {
            get { return (Parent != null) && (Visibility == Visibility.Visible); }
        }

        /// <summary>The panel's place on the host grid; (-1, -1) before it has one.</summary>
        public Point WindowOffset
        {
            get { return windowOffset; }
        }

        /// <summary>Opens the panel where it was last, else at the top left of the host grid.</summary>
        public void Open()
        {
            Open((windowOffset.X < 0) || (windowOffset.Y < 0) ? new Point(0, 0) : windowOffset);
        }

        /// <summary>Opens the panel at <paramref name="point"/> on the host grid.</summary>
        public void Open(Point point)
        {
            if (Parent == null)
            {
                Grid host = FindHostGrid();
                if (host == null)
                {
                    return;
                }
                Grid.SetRowSpan(this, Math.Max(1, host.RowDefinitions.Count));
                Grid.SetColumnSpan(this, Math.Max(1, host.ColumnDefinitions.Count));
                host.Children.Add(this);
            }
            MoveTo(point);
            Visibility = Visibility.Visible;
            ShowTop();
        }

        /// <summary>Hides the panel and raises Closed.</summary>
        public void Close()
        {
            Visibility = Visibility.Collapsed;
            if (Closed != null)
            {
                Closed();
            }
        }

        /// <summary>Brings the panel above the other panels of its grid.</summary>
        public void ShowTop()
        {
            Panel host = Parent as Panel;
            if (host != null)
            {
                Panel.SetZIndex(this, host.Children.Cast<UIElement>().Max(child => Panel.GetZIndex(child)) + 1);
            }
        }

        /// <summary>Sets the panel's width and height; NaN keeps that one.</summary>
        public void SetWindowSize(Size size)
        {
            if (!double.IsNaN(size.Width))
            {
                Width = size.Width;
            }
            if (!double.IsNaN(size.Height))
            {
                Height = size.Height;
            }
        }

        /// <summary>Forgets the panel's place: the next Open without a point puts it at the top left.</summary>
        public void ResetWindowPosition()
        {
            windowOffset = new Point(-1, -1);
        }

        /// <summary>Stops (true) or allows again (false) resizing, while a drop-down of the content is open.</summary>
        public void PauseResizingEvents(bool isPause)
        {
            isPausedResizing = isPause;
        }

        private void MoveTo(Point point)
        {
            windowOffset = new Point(Math.Max(0, point.X), Math.Max(0, point.Y));
            Margin = new Thickness(windowOffset.X, windowOffset.Y, 0, 0);
        }

        /// <summary>The grid named GridForFloatingWindow on the program's page; a page without one gets it around its content.</summary>
        private static Grid FindHostGrid()
        {
            NavigationWindow window = (Application.Current != null) ? Application.Current.MainWindow as NavigationWindow : null;
            Page page = (window != null) ? window.Content as Page : null;
            if (page == null)
            {
                return null;
            }
            Grid host = LogicalTreeHelper.FindLogicalNode(page, HOST_GRID_NAME) as Grid;
            if (host == null)
            {
                host = new Grid() { Name = HOST_GRID_NAME };
                ScrollViewer scrollViewer = page.Content as ScrollViewer;
                UIElement content = (UIElement)((scrollViewer != null) ? scrollViewer.Content : page.Content);
                if (scrollViewer != null)
                {
                    scrollViewer.Content = host;
                }
                else
                {
                    page.Content = host;
                }
                if (content != null)
                {
                    host.Children.Add(content);
                }
            }
            return host;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Closing != null)
            {
                foreach (ClosingDelegate closing in Closing.GetInvocationList())
                {
                    if (!closing())
                    {
                        return;
                    }
                }
            }
            Close();
        }

        private void Grip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragPoint = e.GetPosition(Parent as UIElement);
            ((UIElement)sender).CaptureMouse();
            e.Handled = true;
        }

        private void Grip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (!((UIElement)sender).IsMouseCaptured)
            {
                return;
            }
            Point point = e.GetPosition(Parent as UIElement);
            MoveTo(new Point(windowOffset.X + point.X - dragPoint.X, windowOffset.Y + point.Y - dragPoint.Y));
            dragPoint = point;
        }

        private void ResizeGrip_MouseMove(object sender, MouseEventArgs e)
        {
            if (!((UIElement)sender).IsMouseCaptured || isPausedResizing)
            {
                return;
            }
            Point point = e.GetPosition(Parent as UIElement);
            Height = Math.Min(Math.Max(ActualHeight + point.Y - dragPoint.Y, MinHeight), MaxHeight);
            dragPoint = point;
        }
    }
}
