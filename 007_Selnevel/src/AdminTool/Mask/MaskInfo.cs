/*
 * MaskInfo holds one privacy mask: a pixel rectangle on a base image of a standard size, the
 * camera pan, tilt and zoom it was set at, its colour, an on/off flag, and angle values read from
 * the camera. Int32.MinValue and double.MinValue mark a value as unset, and IsEmpty,
 * CameraAngleRect and DegreeMaskRect check for them before using it. The ItemFlag bit set picks
 * which members SetInfo copies and which members Equals compares. CameraAngleRect turns pan, tilt
 * and zoom into a view rectangle, and DegreeMaskRect maps the pixel rectangle into it, scaled by
 * BaseImageSize. Static helpers convert colour types to WPF colours and size types to pixel sizes,
 * and GetRoundMaskSize clamps a mask array to 640x480.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Selnevel.AdminTool.Mask
{
    /// <summary>
    /// Every member is a public field or a plain property with no checks, so any of them may still
    /// be at its unset value; test IsEmpty, or look for Rect.Empty from the angle properties,
    /// before using them.
    /// </summary>
    public class MaskInfo : ICloneable, IEquatable <MaskInfo>
    {
#region Value of image size and position.
/// <summary>
/// Value of image size and position.
/// </summary>
        /// <summary>Left value of rectangle by pixel size.</summary>
        public int Left = Int32.MinValue;
        /// <summary>Top value of rectangle by pixel size.</summary>
        public int Top = Int32.MinValue;
        /// <summary>Width value of rectangle by pixel size.</summary>
        public int Width = Int32.MinValue;
        /// <summary>Height value of rectangle by pixel size.</summary>
        public int Height = Int32.MinValue;

        /// <summary>Base image size type.</summary>
        public ImageSizeType BaseImageSizeType = ImageSizeType.Default;

        /// <summary>Mask location by pixel size.</summary>
        public Point MaskLocation
        {
            // An unset Left or Top comes back as a Point coordinate of Int32.MinValue rather than
            // an empty Point.
            get { return new Point(Left, Top); }
            set
            {
                // Math.Round rounds halves to the even neighbour by default, so 10.5 stores 10 and
                // 11.5 stores 12.
                Left = (int)Math.Round(value.X);
                Top = (int)Math.Round(value.Y);
            }
        }

        /// <summary>Mask size by pixel size.</summary>
        public Size MaskSize
        {
            get { return new Size(Width, Height); }
            set
            {
                Width = (int)Math.Round(value.Width);
                Height = (int)Math.Round(value.Height);
            }
        }
#endregion Value of image size and position.
#region Value of mask angle as the camera holds it.
        /// <summary>Left value of mask by degree, as read from the camera (double.MinValue = empty).</summary>
        public double DegLeft = double.MinValue;
        /// <summary>Top value of mask by degree (double.MinValue = empty).</summary>
        public double DegTop = double.MinValue;
        /// <summary>Width value of mask by degree (double.MinValue = empty).</summary>
        public double DegWidth = double.MinValue;
        /// <summary>Height value of mask by degree (double.MinValue = empty).</summary>
        public double DegHeight = double.MinValue;
        /// <summary>Pan, Tilt or Zoom was missing on the camera and substituted by the start position.</summary>
        public bool isUseSubstituteValue;
#endregion Value of mask angle as the camera holds it.
#region Value of camera angle and zoom.
        /// <summary>
        /// Backing fields start at the same Int32.MinValue unset marker; Clone copies them directly
        /// rather than through the properties.
        /// </summary>
        private int pan = Int32.MinValue;
        private int tilt = Int32.MinValue;
        private int zoom = Int32.MinValue;

        /// <summary>Pan of camera control.</summary>
        public int Pan
        {
            get { return pan; }
            set { pan = value; }
        }
        /// <summary>Tilt of camera control.</summary>
        public int Tilt
        {
            get { return tilt; }
            set { tilt = value; }
        }
        /// <summary>Zoom of camera control.</summary>
        public int Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }
#endregion Value of camera angle and zoom.
#region Color of masking.

/// <summary>Color type.</summary>
		public enum ColorType
		{
            /// <summary>
            /// OutOfRange has no RGB entry, so ConvertColorTypeToColor sends it to the default
            /// branch, which gives black.
            /// </summary>
            Black,
            Blue,
            Cyan,
            Green,
            Yellow,
            Red,
            Magenta,
            White,
			Gray,
            OutOfRange
        }
        /// <summary>Default color of masking.</summary>
        public const ColorType DefaultColor = ColorType.Black;
		/// <summary>Color of masking.</summary>
        public ColorType MaskColorType = ColorType.Black;

        /// <summary>
        /// Each array holds red, green and blue in that order and is read by index 0 to 2 in
        /// ConvertColorTypeToColor.
        /// </summary>
        private static readonly byte[] MASK_COLOR_BLACK = {0, 0, 0};
        private static readonly byte[] MASK_COLOR_BLUE = {0, 0, 255};
        private static readonly byte[] MASK_COLOR_CYAN = {0, 255, 255};
        private static readonly byte[] MASK_COLOR_GREEN = {0, 255, 0};
        private static readonly byte[] MASK_COLOR_YELLOW = {255, 255, 0};
        private static readonly byte[] MASK_COLOR_RED = {255, 0, 0};
        private static readonly byte[] MASK_COLOR_MAGENTA = {255, 0, 255};
        private static readonly byte[] MASK_COLOR_WHITE = {255, 255, 255};
		private static readonly byte[] MASK_COLOR_GRAY = {97, 97, 97};

        /// <summary>Convert mask color type to mask color.</summary>
        public static Color ConvertColorTypeToColor(ColorType type)
        {
            // Each case builds a fully opaque colour with Color.FromRgb; Black and OutOfRange both
            // fall through to the default branch.
            switch (type)
            {
                case ColorType.Blue:
                    return Color.FromRgb(MASK_COLOR_BLUE[0],
                                         MASK_COLOR_BLUE[1],
                                         MASK_COLOR_BLUE[2]);
                case ColorType.Cyan:
                    return Color.FromRgb(MASK_COLOR_CYAN[0],
                                         MASK_COLOR_CYAN[1],
                                         MASK_COLOR_CYAN[2]);
                case ColorType.Green:
                    return Color.FromRgb(MASK_COLOR_GREEN[0],
                                         MASK_COLOR_GREEN[1],
                                         MASK_COLOR_GREEN[2]);
                case ColorType.Yellow:
                    return Color.FromRgb(MASK_COLOR_YELLOW[0],
                                         MASK_COLOR_YELLOW[1],
                                         MASK_COLOR_YELLOW[2]);
                case ColorType.Red:
                    return Color.FromRgb(MASK_COLOR_RED[0],
                                         MASK_COLOR_RED[1],
                                         MASK_COLOR_RED[2]);
                case ColorType.Magenta:
                    return Color.FromRgb(MASK_COLOR_MAGENTA[0],
                                         MASK_COLOR_MAGENTA[1],
                                         MASK_COLOR_MAGENTA[2]);
                case ColorType.White:
                    return Color.FromRgb(MASK_COLOR_WHITE[0],
                                         MASK_COLOR_WHITE[1],
                                         MASK_COLOR_WHITE[2]);
				case ColorType.Gray:
                    return Color.FromRgb(MASK_COLOR_GRAY[0],
                                         MASK_COLOR_GRAY[1],
                                         MASK_COLOR_GRAY[2]);
                default:
                    return Color.FromRgb(MASK_COLOR_BLACK[0],
                                         MASK_COLOR_BLACK[1],
                                         MASK_COLOR_BLACK[2]);
            }
        }
        /// <summary>Convert mask color to color type.</summary>
        public static ColorType ConvertColorToColorType(Color color)
        {
            // Enum.GetValues lists the values in declared order, so Black is tried first and a
            // black colour returns Black, never OutOfRange; any colour matching no entry exactly
            // also returns Black.
            foreach (ColorType type in Enum.GetValues(typeof(ColorType)))
            {
                if (color == ConvertColorTypeToColor(type)) return type;
            }
            return ColorType.Black;
        }

        /// <summary>Mask color by Color (WPF).</summary>
        public Color MaskColor
        {
            get { return ConvertColorTypeToColor(MaskColorType); }
            // Only colours in the table survive the setter; setting any other colour stores Black,
            // and the getter then returns black.
            set { MaskColorType = ConvertColorToColorType(value); }
        }
#endregion Color of masking.
#region Use or not for masking.
        /// <summary>Use or not for masking.</summary>
        public bool IsApply;
#endregion Use or not for masking.

/// <summary>Flag of Mask information item.</summary>
        [FlagsAttribute]
        public enum ItemFlag
        {
            None              = 0x0,
            MaskColorType     = 0x1,
            IsApply           = 0x2,
            Left              = 0x4,
            Top               = 0x8,
            Width             = 0x10,
            Height            = 0x20,
            /// <summary>
            /// LocationItems combines the Left, Top, Width, Height, Pan, Tilt and Zoom bits;
            /// AllItems adds MaskColorType and IsApply to it.
            /// </summary>
            LocationItems     = 0x37c,
            Pan               = 0x40,
            Tilt              = 0x100,
            Zoom              = 0x200,
            AllItems          = 0x37f
        }

        /// <summary>Set new MaskInfo with or without IP value like Pan, Tilt and Zoom.</summary>
        public void SetInfo(MaskInfo newInfo, ItemFlag item, bool isControlablePT)
        {
            // A null newInfo returns before anything changes, including the Pan and Tilt resets
            // below.
            if (newInfo == null) return;
            if ((item & ItemFlag.MaskColorType) != 0) MaskColorType = newInfo.MaskColorType;
            if ((item & ItemFlag.IsApply) != 0) IsApply = newInfo.IsApply;
            if ((item & ItemFlag.Left) != 0) Left = newInfo.Left;
            if ((item & ItemFlag.Top) != 0) Top = newInfo.Top;
            if ((item & ItemFlag.Width) != 0) Width = newInfo.Width;
            if ((item & ItemFlag.Height) != 0) Height = newInfo.Height;
            // When the Pan or Tilt bit is absent, the value is kept if isControlablePT is true and
            // set to 0 if it is false; for example SetInfo(x, ItemFlag.MaskColorType, false)
            // copies the colour and sets Pan and Tilt to 0.
            if ((item & ItemFlag.Pan) != 0)
            {
                Pan = newInfo.Pan;
            }
            else if (!isControlablePT)
            {
                Pan = 0;
            }
            if ((item & ItemFlag.Tilt) != 0)
            {
                Tilt = newInfo.Tilt;
            }
            else if (!isControlablePT)
            {
                Tilt = 0;
            }
            // Zoom has no reset branch: without its bit it keeps its current value whatever
            // isControlablePT is.
            if ((item & ItemFlag.Zoom) != 0)
            {
                Zoom = newInfo.Zoom;
            }
        }

        #region Camera Angle

        /// <summary>The Rectangle value of camera view 
        /// which in Pan-Tilt-Zoom of current base image.</summary>
        public Rect CameraAngleRect
        {
            get
            {
                // If any of pan, tilt or zoom is unset there is no view to compute, and
                // DegreeMaskRect depends on this Rect.Empty result.
                if (Pan == Int32.MinValue ||
                    Tilt == Int32.MinValue ||
                    Zoom == Int32.MinValue)
                {
                    return Rect.Empty;
                }
                // The half-width is (Zoom+1)/2 and the half-height is (3*Zoom+7)/8, both in
                // integer division; for Pan 1000, Tilt 500, Zoom 400 this gives l 800, r 1200, t
                // 650, b 350.
                int l = Pan - ((Zoom + 1) / 2);
                int r = Pan + ((Zoom + 1) / 2);
                int t = Tilt + (Zoom * 3 + 7) / 8;
                int b = Tilt - (Zoom * 3 + 7) / 8;
                // The Rect's Y is t, the higher tilt bound, and its height is t minus b; the
                // example above gives Rect(800, 650, 400, 300). Zoom must not be negative here,
                // because Rect throws on a negative width or height.
                return new Rect(l, t, r - l, t - b);
            }
        }
        /// <summary>Deg value for masking size.</summary>
        public Rect DegreeMaskRect
        {
            get
            {
                Rect angleRect = CameraAngleRect;
                // The result is also empty while any of the pixel values is unset; it is computed
                // fresh each time and does not read or write DegLeft, DegTop, DegWidth or
                // DegHeight.
                if (angleRect.IsEmpty ||
                    Left == Int32.MinValue ||
                    Top == Int32.MinValue ||
                    Width == Int32.MinValue ||
                    Height == Int32.MinValue)
                {
                    return Rect.Empty;
                }
                Size baseSize = BaseImageSize;
                // These are angle units per pixel; with the 400x300 view above on a VGA base of
                // 640x480, both rates are 0.625.
                double rateWidthDeg = angleRect.Width / baseSize.Width;
                double rateHeightDeg = angleRect.Height / baseSize.Height;
                Rect maskRect = new Rect(Left, Top, Width, Height);
                 // The pixel Top is subtracted because tilt falls as image rows go down; mask
                 // 80,80,320,320 with the example view gives Rect(850, 600, 200, 200), with each
                 // value rounded to a whole number.
                 Rect rect = new Rect(
                            (int)Math.Round(angleRect.Left + maskRect.Left * rateWidthDeg),
                            (int)Math.Round(angleRect.Top - maskRect.Top * rateHeightDeg),
                            (int)Math.Round(maskRect.Width * rateWidthDeg),
                            (int)Math.Round(maskRect.Height * rateHeightDeg));
                 return rect;
            }
        }
        #endregion Camera Angle

        #region Object
        public static MaskInfo Empty {
            // Each access returns a new instance with every value unset, so changing the result
            // affects no other caller.
            get { return new MaskInfo(); }
        }

        public static MaskInfo Default {
            get {
                // Pan, Tilt and Zoom stay unset here, so Default.IsEmpty is true and
                // CameraAngleRect is empty until the caller sets all three.
                MaskInfo info = new MaskInfo();
                info.MaskColorType = ColorType.Black;
                info.IsApply = true;
                info.Left = 80;
                info.Top = 80;
                info.Width = 320;
                info.Height = 320;
                info.BaseImageSizeType = ImageSizeType.VGA;
                info.Pan = Int32.MinValue;
                info.Tilt = Int32.MinValue;
                info.Zoom = Int32.MinValue;
                return info;
            }
        }

        public bool IsEmpty
        {
            get {
                // A zero width or height also counts as empty, but a negative one does not, and
                // colour, IsApply and the angle fields are not checked.
                return Left == Int32.MinValue ||
                       Top == Int32.MinValue ||
                       Width == Int32.MinValue ||
                       Height == Int32.MinValue ||
                       Pan == Int32.MinValue ||
                       Tilt == Int32.MinValue ||
                       Zoom == Int32.MinValue ||
                       Width == 0 || Height == 0;  // Invalid value
            }
        }

        public object Clone()
        {
            // The copy includes BaseImageSizeType, the angle fields and isUseSubstituteValue, none
            // of which Equals compares.
            MaskInfo maskInfo = new MaskInfo();
            maskInfo.MaskColorType = this.MaskColorType;
            maskInfo.IsApply = this.IsApply;
            maskInfo.Left = this.Left;
            maskInfo.Top = this.Top;
            maskInfo.Width = this.Width;
            maskInfo.Height = this.Height;
            maskInfo.BaseImageSizeType = this.BaseImageSizeType;
            maskInfo.pan = this.pan;
            maskInfo.tilt = this.tilt;
            maskInfo.zoom = this.zoom;
            maskInfo.DegLeft = this.DegLeft;
            maskInfo.DegTop = this.DegTop;
            maskInfo.DegWidth = this.DegWidth;
            maskInfo.DegHeight = this.DegHeight;
            maskInfo.isUseSubstituteValue = this.isUseSubstituteValue;
            return maskInfo;
        }

        public bool Equals(MaskInfo value)
        {
            // This compares every ItemFlag member, so two masks that differ only in base image
            // size, angle values or the substitute flag are still equal.
            return Equals(value, ItemFlag.AllItems);
        }

        public bool Equals(MaskInfo value, ItemFlag item)
        {
            // A null argument is never equal; with ItemFlag.None every check is skipped and any
            // non-null value is equal.
            if (value == null) return false;
            if ((item & ItemFlag.MaskColorType) != 0 &&
                this.MaskColorType != value.MaskColorType) return false;
            if ((item & ItemFlag.IsApply) != 0 && 
               this.IsApply != value.IsApply) return false;
            if ((item & ItemFlag.Left) != 0 && 
                this.Left != value.Left) return false;
            if ((item & ItemFlag.Top) != 0 && 
                this.Top != value.Top) return false;
            if ((item & ItemFlag.Width) != 0 && 
                this.Width != value.Width) return false;
            if ((item & ItemFlag.Height) != 0 && 
                this.Height != value.Height) return false;
            if ((item & ItemFlag.Pan) != 0 && 
                this.Pan != value.Pan) return false;
            if ((item & ItemFlag.Tilt) != 0 && 
                this.Tilt != value.Tilt) return false;
            if ((item & ItemFlag.Zoom) != 0 && 
                this.Zoom != value.Zoom) return false;
            return true;
        }
        #endregion Object

        #region Image Size
        /// <summary> Image size type. (Defalut = VGA)</summary>
        public enum ImageSizeType {
            /// <summary>
            /// Default is another name for VGA rather than a separate member, so both hold the same
            /// value.
            /// </summary>
            QQVGA,
            QVGA,
            VGA,
            QuadVGA,
            Default = VGA
        }

        /// <summary>Convert enum type to size.</summary>
        public static Size ConvertImageSizeTypeToSize(ImageSizeType sizeType) {
            // The sizes keep a 4:3 ratio, with each step doubling both sides; Default lands on the
            // VGA case because it has the same value.
            switch (sizeType) {
                case ImageSizeType.QQVGA:
                    return new Size(160, 120);
                case ImageSizeType.QVGA:
                    return new Size(320, 240);
                case ImageSizeType.QuadVGA:
                    return new Size(1280, 960);
                case ImageSizeType.VGA:
                default:
                    return new Size(640, 480);
            }
        }
        /// <summary>Convert size to enum type.</summary>
        public static ImageSizeType ConvertSizeToImageSizeType(Size size) {
            ImageSizeType imageSize = ImageSizeType.Default;
            // Size.Empty or a NaN side leaves the result at VGA.
            if (!size.IsEmpty &&
                !Double.IsNaN(size.Width) &&
                !Double.IsNaN(size.Height)) {
                // Only the width is checked, and each limit sits halfway between two standard
                // widths, so an exact tie goes to the smaller size; 240 gives QQVGA and 800 gives
                // VGA.
                if (size.Width <= 240) {
                    imageSize = ImageSizeType.QQVGA;
                } else if (size.Width <= 480) {
                    imageSize = ImageSizeType.QVGA;
                } else if (size.Width <= 960) {
                    imageSize = ImageSizeType.VGA;
                } else {
                    imageSize = ImageSizeType.QuadVGA;
                }
            }
            return imageSize;
        }

        /// <summary>Base image size.</summary>
        public Size BaseImageSize
        {
            get
            {
                return ConvertImageSizeTypeToSize(BaseImageSizeType);
            }
            set
            {
                // The setter loses the exact size: setting 800x600 stores VGA, and the getter then
                // returns 640x480.
                BaseImageSizeType = ConvertSizeToImageSizeType(value);
            }
        }
        #endregion Image Size

        #region Round Mask Size
		/// <summary>
		/// These limits are fixed at VGA size and do not follow BaseImageSizeType.
		/// </summary>
		private static readonly int MAX_LEFT_WIDTH_VALUE = 640;
		private static readonly int MAX_TOP_HEIGHT_VALUE = 480;
		public static readonly int ZOOM_POSOTION_VALUE = 10000;

        /// <summary>Return an array based on capability
        /// by making adjustments if any given mask size value is out of range.
        /// [left, top, width, height]
        /// </summary>
        public int[] GetRoundMaskSize(int[] oldMask) {
            // oldMask needs at least four items in left, top, width, height order; a shorter array
            // makes these reads throw, and any further items are ignored.
            int left = oldMask[0];
            int top = oldMask[1];
            int width = oldMask[2];
            int height = oldMask[3];

            if (left < 0) {
                left = 0;
            }
            // A box that runs past the right edge is first narrowed to at most 640 and then moved
            // left to touch the edge; left 500 with width 200 becomes left 440, and left -10 with
            // width 700 becomes left 0 with width 640.
            if (left + width > MAX_LEFT_WIDTH_VALUE) {
                if (width > MAX_LEFT_WIDTH_VALUE) {
                    width = MAX_LEFT_WIDTH_VALUE;
                }
                left = MAX_LEFT_WIDTH_VALUE - width;
            }
            if (top < 0) {
                top = 0;
            }
            // Same steps on the vertical axis against 480; top 400 with height 200 becomes top
            // 280.
            if (top + height > MAX_TOP_HEIGHT_VALUE) {
                if (height > MAX_TOP_HEIGHT_VALUE) {
                    height = MAX_TOP_HEIGHT_VALUE;
                }
                top = MAX_TOP_HEIGHT_VALUE - height;
            }
            // The minimum size of 1 is applied after the edge checks, so those checks see the
            // original zero or negative size.
            if (width <= 0) {
                width = 1;
            }
            if (height <= 0) {
                height = 1;
            }

            // A new array is returned and oldMask is left unchanged; the method reads no instance
            // state.
            int[] newMask = new int[4];
            newMask[0] = left;
            newMask[1] = top;
            newMask[2] = width;
            newMask[3] = height;

            return newMask;
        }
        #endregion Round Mask Size
    }
}
