/*
 * Shows a camera's defog (haze) setting as radio buttons and sends the user's changes back through
 * the ControlCamera delegate. CameraInformationCompleted reads the latest camera values, keyed by
 * the parallel cameraInfoParameters, cameraInfoParametersType and CameraInfoParameter lists, into
 * private fields. It then has SetControlStatus redraw the buttons on the dispatcher thread once a
 * relevant value changed and both level limits are known. The click handlers build
 * ControlCameraParameter requests from the buttons and the cached state, and CloseCameraProcess
 * resets that state. ArrowLine is a separate WPF shape that draws a straight line with a filled
 * arrowhead near (X2, Y2).
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows;

using Selnevel.Common.NetWork.WVHttp;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// HazeControl.xaml の相互作用ロジック
    /// </summary>
    public partial class HazeControl : AdminControlBase
    {
        /// <summary>
        /// Invoked with (false, parameter) by the click handlers and with (false, null) by the
        /// overlay rectangles; every caller checks it for null first, so an unassigned delegate
        /// just makes clicks do nothing remotely.
        /// </summary>
        public MainPage.ControlCameraDelegate ControlCamera;

        private bool isControlRight = false;
        /// <summary>
        /// int.MinValue serves as the "not received yet" marker, so the buttons are only refreshed
        /// from camera data after both the min and max level have arrived at least once.
        /// </summary>
        private bool isMinMaxValue { get { return minDefogParam != int.MinValue && maxDefogParam != int.MinValue; } }

        private ControlCameraParameter.ShadeCorrectionMode currentShadeCorrectionMode = ControlCameraParameter.ShadeCorrectionMode.off;
        private ControlCameraParameter.DefogMode currentDefogMode = ControlCameraParameter.DefogMode.off;
        private int currentDefogParam = int.MinValue;
        private int minDefogParam = int.MinValue;
        private int maxDefogParam = int.MinValue;

        /// <summary>
        /// These names, the enum on the next line and the type array below are matched purely by
        /// index, so all three must keep the same order and length; index 4 ("c.1.defog.param") is
        /// read as int because the type array says typeof(int) there.
        /// </summary>
        private string[] cameraInfoParameters = new string[] { "s.control", "c.1.shade", "c.1.defog", "c.1.defog.list", "c.1.defog.param", "c.1.defog.param.min", "c.1.defog.param.max" };
        private enum CameraInfoParameter { ControlRight, Shade, Defog, DefogList, DefogParam, MinDefogParam, MaxDefogParam };
        private Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int), typeof(int) };

        public HazeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 카메라 연결 닫을때 변수 초기화
        /// </summary>
        public void CloseCameraProcess()
        {
            // Restores the same sentinel and off values the fields start with, so the next
            // connection's first full report is needed before the buttons are refreshed again.
            isControlRight = false;

            currentDefogMode = ControlCameraParameter.DefogMode.off;
            currentShadeCorrectionMode = ControlCameraParameter.ShadeCorrectionMode.off;
            currentDefogParam = int.MinValue;
            minDefogParam = int.MinValue;
            maxDefogParam = int.MinValue;

            // Called directly rather than through Dispatcher, so this method must be called on the
            // UI thread; with isControlRight false it disables both button panels and shows the
            // overlay rectangles.
            SetControlStatus();
        }

        /// <summary>
        /// 카메라 정보 파싱 콜
        /// </summary>
        /// <param name="cameraInfo"></param>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            CameraInformation.CameraOperator[] cameraOperator;
            object[] infos = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out cameraOperator);
            bool isUpdated = false;

            // Entries that come back null are skipped, so a parameter the camera didn't report
            // keeps its previous value.
            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i] == null)
                    continue;

                CameraInfoParameter infoType = (CameraInfoParameter)i;
                switch (infoType)
                {
                    #region [02.09 -> 1.01.9.0.3]control right (on:true)
                    case CameraInfoParameter.ControlRight:
                        // A substring, case-sensitive test: any reported value containing
                        // "enabled" grants control.
                        isControlRight = ((string)infos[i]).Contains("enabled");
                        isUpdated = true;
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3]shade correction mode
                    // Unlike Defog and DefogParam, this case doesn't set isUpdated, so a shade
                    // change alone does not trigger a redraw.
                    case CameraInfoParameter.Shade:
                        try
                        {
                            currentShadeCorrectionMode = (ControlCameraParameter.ShadeCorrectionMode)Enum.Parse(typeof(ControlCameraParameter.ShadeCorrectionMode), (string)infos[i], true);
                        }
                        catch
                        {
                            currentShadeCorrectionMode = ControlCameraParameter.ShadeCorrectionMode.off;
                        }
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3]fog corre mode
                    case CameraInfoParameter.Defog:
                        try
                        {
                            // Parsing ignores case, so "Auto" and "auto" both map to
                            // DefogMode.auto; any value that fails to parse falls back to off.
                            currentDefogMode = (ControlCameraParameter.DefogMode)Enum.Parse(typeof(ControlCameraParameter.DefogMode), (string)infos[i], true);
                        }
                        catch
                        {
                            currentDefogMode = ControlCameraParameter.DefogMode.off;
                        }
                        isUpdated = true;
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3] fog corre auto mode
                    // The auto button is shown only if "auto" appears in the comma-separated list,
                    // e.g. "off,auto,manual" shows it and "off,manual" hides it. Because
                    // Dispatcher.Invoke runs synchronously and this index precedes the final
                    // redraw, SetControlStatus already sees the new visibility.
                    case CameraInfoParameter.DefogList:
                        Visibility autoVisibility = Visibility.Collapsed;
                        string[] defogModes = ((string)infos[i]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string defogMode in defogModes)
                        {
                            if (defogMode.Equals(ControlCameraParameter.DefogMode.auto.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                autoVisibility = Visibility.Visible;
                            }
                        }
                        this.Dispatcher.Invoke(new Action(() => { Control_RadioButton_HazeAuto.Visibility = autoVisibility; }));
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3] fog corre manual setting value
                    case CameraInfoParameter.DefogParam:
                        currentDefogParam = (int)infos[i];
                        isUpdated = true;
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3]  get min
                    case CameraInfoParameter.MinDefogParam:
                        minDefogParam = (int)infos[i];
                        break;
                    #endregion

                    #region [02.09 -> 1.01.9.0.3]  get max
                    case CameraInfoParameter.MaxDefogParam:
                        maxDefogParam = (int)infos[i];
                        break;
                    #endregion
                }
            }

            #region StatusSetting
            // Min and max only gate the redraw; their values are not used by SetControlStatus
            // itself.
            if (isUpdated && isMinMaxValue)
            {
                this.Dispatcher.Invoke(new Action(() => { SetControlStatus(); }));
            }
            #endregion
        }

        /// <summary>
        /// 현재 카메라 세팅 정보 조회
        /// </summary>
        private void SetControlStatus()
        {
            // The panels are enabled only when control right is held and the mode's numeric value
            // is not -1.
            bool hazeControlVisibility = isControlRight && (int)currentDefogMode != -1;
            // The two rectangles are shown exactly when the buttons are unusable, so they sit over
            // the disabled panels and catch clicks there.
            Control_Rectangle_HazeONOFFButtons.Visibility = Control_Rectangle_LevelManualButtons.Visibility = hazeControlVisibility ? Visibility.Collapsed : Visibility.Visible;
            if(hazeControlVisibility)
            {
                Control_StackPanel_HazeONOFFButtons.IsEnabled = true;
                
                switch (currentDefogMode)
                {
                    case ControlCameraParameter.DefogMode.auto:
                        // If the camera reports auto but its mode list lacked auto, the hidden
                        // auto button can't be checked, so Off is shown instead.
                        if (Control_RadioButton_HazeAuto.Visibility == Visibility.Visible) Control_RadioButton_HazeAuto.IsChecked = true;
                        else Control_RadioButton_HazeOff.IsChecked = true;
                        break;
                    case ControlCameraParameter.DefogMode.manual:
                        Control_RadioButton_HazeManual.IsChecked = true;
                        break;
                    default:
                        Control_RadioButton_HazeOff.IsChecked = true;
                        break;
                }

                // Each level button's Uid holds its level as text; only the one equal to
                // currentDefogParam ends up checked, e.g. a level of 3 checks the button with Uid
                // "3", and the sentinel int.MinValue checks none.
                foreach (UIElement element in Control_StackPanel_LevelManualButtons.Children)
                {
                    (element as RadioButton).IsChecked = element is RadioButton && element.Uid == currentDefogParam.ToString();
                }
                // Level buttons are usable only while Manual is selected.
                Control_StackPanel_LevelManualButtons.IsEnabled = Control_RadioButton_HazeManual.IsChecked.Value;
            }
            else
            {
                Control_StackPanel_HazeONOFFButtons.IsEnabled = false;
                Control_StackPanel_LevelManualButtons.IsEnabled = false;
            }
            
        }

        private void Control_RadioButton_Haze_Click(object sender, RoutedEventArgs e)
        {
            ControlCameraParameter ctrl = new ControlCameraParameter();
            
            // Reads whichever mode button WPF has just checked on this click.
            if (Control_RadioButton_HazeAuto.IsChecked == true)
            {
                ctrl.Defog = ControlCameraParameter.DefogMode.auto;
            }
            else if (Control_RadioButton_HazeManual.IsChecked == true)
            {
                ctrl.Defog = ControlCameraParameter.DefogMode.manual;
            }
            else if (Control_RadioButton_HazeOff.IsChecked == true)
            {
                ctrl.Defog = ControlCameraParameter.DefogMode.off;
            }

            Control_StackPanel_LevelManualButtons.IsEnabled = Control_RadioButton_HazeManual.IsChecked.Value;

            // A request is sent only when the mode really differs, and currentDefogMode is updated
            // at once, before any camera reply, so repeated clicks on the same button send
            // nothing.
            if (ControlCamera != null && ctrl.Defog != currentDefogMode)
            {
                currentDefogMode = ctrl.Defog;
                // Switching defog to auto or manual while shade correction is on also puts Shade =
                // off into the same request and records off locally.
                if (currentDefogMode != ControlCameraParameter.DefogMode.off && currentShadeCorrectionMode != ControlCameraParameter.ShadeCorrectionMode.off)
                {
                    ctrl.Shade = currentShadeCorrectionMode = ControlCameraParameter.ShadeCorrectionMode.off;
                }
                ControlCamera(false, ctrl);
            }
        }

        private void Control_RadioButton_LevelManual_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the mode handler, this one also requires control right before sending
            // anything.
            if(sender is RadioButton && ControlCamera != null && isControlRight)
            {
                int temp = int.Parse((sender as RadioButton).Uid);
                // Only a new level is sent; the request carries DefogParam alone, with no mode.
                if (currentDefogParam != temp)
                {
                    currentDefogParam = temp;
                    ControlCamera(false, new ControlCameraParameter() { DefogParam = temp });
                }
            }
        }

        private void Control_Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sends a request with no parameters whenever the left button is released over an
            // overlay rectangle.
            if (ControlCamera != null) ControlCamera(false, null);
        }
    }

    #region ArrowLineClasses
    public class ArrowLine : System.Windows.Shapes.Shape
    {
        const int ARROW_ANGLE = 26;  // 矢印の角度[°] 
        const int ARROW_SIZE = 10;   // 矢印の線の長さ
        /// <summary>
        /// Below this size in both directions the arrowhead is shrunk, see the branch further down.
        /// </summary>
        const int ARROW_HEIGHT = 12;  // 矢印とみなさない長さ

        /// <summary>
        /// AffectsMeasure makes any coordinate change re-run layout, which rebuilds the geometry
        /// below.
        /// </summary>
        public static readonly DependencyProperty X1Property = DependencyProperty.Register("X1", typeof(double), typeof(ArrowLine), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty Y1Property = DependencyProperty.Register("Y1", typeof(double), typeof(ArrowLine), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty X2Property = DependencyProperty.Register("X2", typeof(double), typeof(ArrowLine), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty Y2Property = DependencyProperty.Register("Y2", typeof(double), typeof(ArrowLine), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double X1
        {
            get { return (double)GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        public double Y1
        {
            get { return (double)GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        /// <summary>
        /// One PathGeometry is reused; its figures are cleared at the start of every
        /// DefiningGeometry call so old lines don't accumulate.
        /// </summary>
        private System.Windows.Media.PathGeometry pathGeometry = new System.Windows.Media.PathGeometry();
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                pathGeometry.Figures.Clear();

                System.Windows.Media.PathFigure aLine = new System.Windows.Media.PathFigure();
                System.Windows.Media.PolyLineSegment aSegment = new System.Windows.Media.PolyLineSegment();

                // v points from the end back toward the start; after normalizing it is used to
                // pull the line end back and to aim the arrowhead wings.
                Vector v = new Point(X1, Y1)
                    - new Point(X2, Y2);
                int arrowsize = ARROW_SIZE;

                int width = (int)Math.Abs(X1 - X2);
                int height = (int)Math.Abs(Y1 - Y2);
                // Width and height are truncated to int; e.g. a line from (0,0) to (8,3) gives
                // width 8 and height 3, so arrowsize becomes min(6, 8) = 6, and (0,0) to (4,2)
                // gives 4.
                if (width < ARROW_HEIGHT && height < ARROW_HEIGHT)
                {
                    // 12px x 12px未満の図
                    arrowsize = Math.Min(6, Math.Max(width, height));
                }
                v.Normalize();

                aLine.Segments.Add(aSegment);
                aLine.StartPoint = new Point(X1, Y1);

                // 矢印部分を除いた直線
                const double LINE_END_ANGLE = (90 - ARROW_ANGLE) / 180.0 * Math.PI;
                // The angle is (90 − 26)° = 64°, tan ≈ 2.05; with StrokeThickness 2 the shift is
                // ceil(2.05 × 1) = 3, so the line stops 3 px short of (X2, Y2) toward the start.
                aSegment.Points.Add(new Point(X2, Y2) + v * Math.Ceiling(Math.Tan(LINE_END_ANGLE) * StrokeThickness / 2));

                pathGeometry.Figures.Add(aLine);

                // 矢印部分
                System.Windows.Media.PathFigure arrow = new System.Windows.Media.PathFigure();
                arrow.IsClosed = true;
                System.Windows.Media.PolyLineSegment arrowSegment = new System.Windows.Media.PolyLineSegment();

                System.Windows.Media.Matrix m = new System.Windows.Media.Matrix();
                m.Rotate(ARROW_ANGLE);

                // The arrowhead's tip is the shortened line end, not (X2, Y2); the first wing is v
                // rotated by +26° and scaled by arrowsize.
                arrow.StartPoint = aSegment.Points[0] + v * m * arrowsize;
                arrowSegment.Points.Add(aSegment.Points[0]);

                // The matrix already holds +26°, so rotating by −52° leaves a net −26° for the
                // second wing, mirroring the first about the line.
                m.Rotate(-ARROW_ANGLE * 2);
                arrowSegment.Points.Add(aSegment.Points[0] + v * m * arrowsize);

                // IsClosed joins wing, tip and wing into a triangle, so the arrowhead is drawn as
                // a closed shape rather than two strokes.
                arrow.Segments.Add(arrowSegment);

                pathGeometry.Figures.Add(arrow);

                return pathGeometry;
            }
        }
    }
    #endregion
}
