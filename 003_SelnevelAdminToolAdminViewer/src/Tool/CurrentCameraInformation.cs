using System;
using System.Linq;
using System.Windows;
using Selnevel.Common.NetWork;
using static Selnevel.Common.Tools.ImageSizeForVBAdminTools;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// Camera information class displays the Common Camera status.
    /// </summary>
    public class CurrentCameraInformation
    {
        #region Constructor, destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public CurrentCameraInformation()
        {
            // Every numeric position and limit starts at int.MinValue, which the rest of this
            // class treats as "not received yet"; the IsFill properties and the Round/Crop methods
            // all test for it, so a real value of int.MinValue cannot be stored.
            ConnectData = new ConnectionData();
            IsControlRight = false;
            IsViewRestriction = false;
            IsRecording = false;
            CropMode = CropModeList.Normal;

            // Control limits are used when the view is restricted and movable limits otherwise, so
            // both pairs must be filled before PanMin and PanMax are meaningful in either mode.
            PanControlLimitMin = int.MinValue;
            PanControlLimitMax = int.MinValue;
            PanMovableLimitMin = int.MinValue;
            PanMovableLimitMax = int.MinValue;

            TiltControlLimitMin = int.MinValue;
            TiltControlLimitMax = int.MinValue;
            TiltMovableLimitMin = int.MinValue;
            TiltMovableLimitMax = int.MinValue;

            ZoomControlLimitMin = int.MinValue;
            ZoomControlLimitMax = int.MinValue;
            ZoomMovableLimitMin = int.MinValue;
            ZoomMovableLimitMax = int.MinValue;
            // ZoomDigitalBoundary is part of the IsFillZoom check, so zoom counts as unfilled
            // until this value has been received as well.
            ZoomDigitalBoundary = int.MinValue;

            // None (-1) marks an IS setting not yet received, kept apart from Off (0), which is a
            // real camera value.
            IS = ISType.None;
            // Rect.Empty marks the viewer PTZ trim area as unset.
            ViewerPTZTrimRect = Rect.Empty;

            DigitalPTZPanControlLimitMin = int.MinValue;
            DigitalPTZPanControlLimitMax = int.MinValue;
            DigitalPTZPanMovableLimitMin = int.MinValue;
            DigitalPTZPanMovableLimitMax = int.MinValue;
            DigitalPTZPan = int.MinValue;

            DigitalPTZTiltControlLimitMin = int.MinValue;
            DigitalPTZTiltControlLimitMax = int.MinValue;
            DigitalPTZTiltMovableLimitMin = int.MinValue;
            DigitalPTZTiltMovableLimitMax = int.MinValue;
            DigitalPTZTilt = int.MinValue;

            DigitalPTZZoomControlLimitMin = int.MinValue;
            DigitalPTZZoomControlLimitMax = int.MinValue;
            DigitalPTZZoomMovableLimitMin = int.MinValue;
            DigitalPTZZoomMovableLimitMax = int.MinValue;
            DigitalPTZZoom = int.MinValue;
        }

        #endregion

        #region Enum

        /// <summary>
        /// This is for IS setting list.
        /// </summary>
        public enum ISType
        {
            /// <summary>
            /// -1 is a sentinel outside the camera's range; Off, On1 and On2 follow on as 0, 1 and
            /// 2.
            /// </summary>
            None = -1,
            Off = 0,
            On1,
            On2
        }

        /// <summary>
        /// Crop mode list.
        /// </summary>
        public enum CropModeList
        {
            /// <summary>
            /// None (-1) stands for a mode not yet known; only Normal, ViewerPTZ and DigitalPTZ are
            /// values the viewer acts on.
            /// </summary>
            None = -1,
            Normal = 0,
            ViewerPTZ = 1,
            DigitalPTZ = 2
        }

        #endregion

        #region Public method

        /// <summary>
        /// Method 'RoundX' retrun the value of Digital PTZ Pan setting.
        /// Digital PTZ Pan must be a multiple of DisplayUnit,
        /// Calculate the closest value to the current value. Also asses whether it is within the bounds.
        /// </summary>
        /// <param name="x">Digital PTZ Pan value which viewer has.</param>
        /// <param name="videoSeries">Current camera video series.</param>
        /// <returns>To set up a proper value.</returns>
        public int RoundX( int x, VideoSeriesType videoSeries )
        {
            // Nothing can be rounded until the digital zoom and its movable maximum are known,
            // because the crop width that bounds the result comes from both of them; otherwise the
            // int.MinValue sentinel is returned.
            if( DigitalPTZZoom != int.MinValue && DigitalPTZZoomMovableLimitMax != int.MinValue )
            {
                // Calculate down the digits means, whether is the closest value of a multiple of DisplayUnit or not.
                int downCalculated = x / ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal( videoSeries ) * ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal( videoSeries );

                // Compare the digit which has been calculated down, with the current value, whether the down value is the closest value or not
                if( ( ( downCalculated + ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal( videoSeries ) ) - x ) < ( x - downCalculated ) )
                {
                    // The up value is the closest than down value.
                    downCalculated += ValueConversionForDigitalPTZ.GetImagePositionUnitHorizontal( videoSeries );
                }

                string[] imageSize = null;

                // Get full image size of the video series.
                switch( videoSeries )
                {
                    case VideoSeriesType.SD_FULL_HD:
                        imageSize = ReceiveImageSizeInformations.FULL_HD_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                    case VideoSeriesType.SD_NORMAL:
                        imageSize = ReceiveImageSizeInformations.HIGH_DEFINITION_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                    // Any series other than the two named here falls back to the quad VGA size
                    // list.
                    default:
                        imageSize = ReceiveImageSizeInformations.QUAD_VGA_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                }

                int imageWidth = int.Parse( imageSize[0] );
                // The result is clamped to the range 0 to (image width - crop width), so the crop
                // never starts left of the image or runs past its right edge. For example, with a
                // 1920-wide image and a 640-wide crop, 1300 becomes 1280.
                return Math.Min( Math.Max( downCalculated, 0 ), imageWidth - GetCropWidth( videoSeries ) );
            }

            return int.MinValue;
        }
        
        /// <summary>
        /// Get crop image with according to the zoom.
        /// </summary>
        /// <param name="videoSeries">Current camera video series.</param>
        /// <returns>Crop image width.</returns>
        public int GetCropWidth( VideoSeriesType videoSeries )
        {
            // The crop width is derived from the current digital zoom against its movable maximum.
            // Without both values the int.MinValue sentinel is returned, and RoundX relies on that
            // same check so it never subtracts the sentinel.
            if( DigitalPTZZoom != int.MinValue && DigitalPTZZoomMovableLimitMax != int.MinValue )
            {
                // Get crop image width. 
                int cropWidth = ValueConversionForDigitalPTZ.ZoomToWidth( DigitalPTZZoom, DigitalPTZZoomMovableLimitMax, videoSeries );

                return cropWidth;
            }

            return int.MinValue;
        }

        /// <summary>
        /// Method 'RoundY' retrun the value of Digital PTZ Tilt setting.
        /// Digital PTZ Tilt must be a multiple of DisplayUnit,
        /// Calculate the closest value to the current value. Also asses whether it is within the bounds.
        /// </summary>
        /// <param name="y">Digital PTZ Tilt value which viewer has.</param>
        /// <param name="videoSeries">Current camera video series.</param>
        /// <returns>To set up a proper value.</returns>
        public int RoundY( int y, VideoSeriesType videoSeries )
        {
            // The same precondition as RoundX applies: the crop height needed for the upper bound
            // cannot be computed until the digital zoom and its maximum are known.
            if( DigitalPTZZoom != int.MinValue && DigitalPTZZoomMovableLimitMax != int.MinValue )
            {
                // Calculate down the digits means, whether is the closest value of a multiple of DisplayUnit or not.
                int downCalculated = y / ValueConversionForDigitalPTZ.GetImagePositionUnitVertical( videoSeries ) * ValueConversionForDigitalPTZ.GetImagePositionUnitVertical( videoSeries );

                // Compare the digit which has been calculated down, with the current value, whether the down value is the closest value or not
                if( ( ( downCalculated + ValueConversionForDigitalPTZ.GetImagePositionUnitVertical( videoSeries ) ) - y ) < ( y - downCalculated ) )
                {
                    // The up value is the closest than down value.
                    downCalculated += ValueConversionForDigitalPTZ.GetImagePositionUnitVertical( videoSeries );
                }

                string[] imageSize = null;

                // Get full image size of the video series.
                switch( videoSeries )
                {
                    case VideoSeriesType.SD_FULL_HD:
                        imageSize = ReceiveImageSizeInformations.FULL_HD_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                    case VideoSeriesType.SD_NORMAL:
                        imageSize = ReceiveImageSizeInformations.HIGH_DEFINITION_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                    default:
                        imageSize = ReceiveImageSizeInformations.QUAD_VGA_IMAGE_SIZE_LIST[2].Split( 'x' );
                        break;
                }

                int imageHeight = int.Parse( imageSize[1] );
                // The result is clamped to the range 0 to (image height - crop height), so the
                // crop stays inside the full image vertically.
                return Math.Min( Math.Max( downCalculated, 0 ), imageHeight - GetCropHeight( videoSeries ) );
            }

            return int.MinValue;
        }
        
        /// <summary>
        /// Get crop image height with according to the zoom.
        /// </summary>
        /// <param name="videoSeries">Current camera video series.</param>
        /// <returns>Crop image height.</returns>
        public int GetCropHeight( VideoSeriesType videoSeries )
        {
            // The height is derived from the crop width through the series' aspect ratio, so both
            // sizes follow the same zoom value.
            if( DigitalPTZZoom != int.MinValue && DigitalPTZZoomMovableLimitMax != int.MinValue )
            {
                // Get crop image height. 
                int cropHeight = ValueConversionForDigitalPTZ.ZoomToWidth( DigitalPTZZoom, DigitalPTZZoomMovableLimitMax, videoSeries ) / ValueConversionForDigitalPTZ.GetCropImageWidthRatio( videoSeries ) * ValueConversionForDigitalPTZ.GetCropImageHeightRatio( videoSeries );

                return cropHeight;
            }

            return int.MinValue;
        }
        #endregion

        /// <summary>
        /// Gets or Sets Connect Data.
        /// </summary>
        public ConnectionData ConnectData { get; set; }

        /// <summary>
        /// Gets or Sets Control Right.
        /// </summary>
        public bool IsControlRight { get; set; }

        /// <summary>
        /// Gets or Sets View Limitation.
        /// </summary>
        public bool IsViewRestriction { get; set; }

        /// <summary>
        /// Gets or Sets Recording.
        /// </summary>
        public bool IsRecording { get; set; }

        /// <summary>
        /// Gets or Sets Crop Mode.
        /// </summary>
        public CropModeList CropMode { get; set; }

        #region PanTiltZom

        /// <summary>
        /// Gets or Sets Pan Control limit minimum.
        /// </summary>
        public int PanControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Pan Control limit maximum.
        /// </summary>
        public int PanControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Pan Movable limit minimum.
        /// </summary>
        public int PanMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Pan Movable limit maximum.
        /// </summary>
        public int PanMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Pan.
        /// </summary>
        public int Pan
        {
            get
            {
                // The stored pan is clamped to the movable range only once it and both movable
                // limits have been received; before that the raw value, which may still be
                // int.MinValue, is passed through as it is.
                if( pan != int.MinValue && PanMovableLimitMin != int.MinValue && PanMovableLimitMax != int.MinValue )
                {
                    return Math.Min( Math.Max( pan, PanMovableLimitMin ), PanMovableLimitMax );
                }
                return pan;
            }

            set
            {
                pan = value;
            }
        }

        /// <summary>
        /// Gets Pan minimum.
        /// Pan minimum must be the control limit minimum in viewer.
        /// Or the movable limit minimum.
        /// </summary>
        public int PanMin
        {
            get
            {
                // When the view is restricted, the tighter control limits are used; otherwise the
                // full movable range is used.
                return IsViewRestriction ? PanControlLimitMin : PanMovableLimitMin;
            }
        }

        /// <summary>
        /// Gets Pan maximum.
        /// Pan maximum must be the control limit maximum in viewer.
        /// Or the movable limit maximum.
        /// </summary>
        public int PanMax
        {
            get
            {
                return IsViewRestriction ? PanControlLimitMax : PanMovableLimitMax;
            }
        }

        /// <summary>
        /// Gets assess whether Pan is filled or not.
        /// </summary>
        public bool IsFillPan
        {
            get
            {
                // Pan itself is clamped by the movable limits, but this check also needs the
                // mode-specific minimum and maximum, so it fails while either limit set for the
                // current mode is missing.
                return PanMin != int.MinValue && PanMax != int.MinValue && Pan != int.MinValue;
            }
        }

        /// <summary>
        /// Gets or Sets Tilt Control limit minimum.
        /// </summary>
        public int TiltControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Tilt Control limit maximum.
        /// </summary>
        public int TiltControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Tilt Movable limit minimum.
        /// </summary>
        public int TiltMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Tilt Movable limit maximum.
        /// </summary>
        public int TiltMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Tilt.
        /// </summary>
        public int Tilt
        {
            get
            {
                // Clamping waits until the tilt and both movable tilt limits are known, so nothing
                // is clamped against the int.MinValue sentinel.
                if( tilt != int.MinValue && TiltMovableLimitMin != int.MinValue && TiltMovableLimitMax != int.MinValue )
                {
                    return Math.Min( Math.Max( tilt, TiltMovableLimitMin ), TiltMovableLimitMax );
                }
                return tilt;
            }

            set
            {
                tilt = value;
            }
        }

        /// <summary>
        /// Gets Tilt minimum.
        /// Tilt minimum must be the control limit minimum in viewer.
        /// Or the movable limit minimum.
        /// </summary>
        public int TiltMin
        {
            get
            {
                // The restricted view switches the tilt range to the control limits.
                return IsViewRestriction ? TiltControlLimitMin : TiltMovableLimitMin;
            }
        }

        /// <summary>
        /// Gets Tilt maximum.
        /// Tilt maximum must be the control limit maximum in viewer.
        /// Or the movable limit maximum.
        /// </summary>
        public int TiltMax
        {
            get
            {
                return IsViewRestriction ? TiltControlLimitMax : TiltMovableLimitMax;
            }
        }

        /// <summary>
        /// Gets assess whether Tilt is filled or not.
        /// </summary>
        public bool IsFillTilt
        {
            get
            {
                return TiltMin != int.MinValue && TiltMax != int.MinValue && Tilt != int.MinValue;
            }
        }

        /// <summary>
        /// Gets or Sets Zoom Control limit minimum.
        /// </summary>
        public int ZoomControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Zoom Control limit maximum.
        /// </summary>
        public int ZoomControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Zoom Movable limit minimum.
        /// </summary>
        public int ZoomMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets Zoom Movable limit maximum.
        /// </summary>
        public int ZoomMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets Zoom Digital boundary.
        /// </summary>
        public int ZoomDigitalBoundary { get; set; }

        /// <summary>
        /// Gets or Sets Zoom.
        /// </summary>
        public int Zoom
        {
            get
            {
                // Clamping waits until the zoom and both movable zoom limits are known.
                if( zoom != int.MinValue && ZoomMovableLimitMin != int.MinValue && ZoomMovableLimitMax != int.MinValue )
                {
                    return Math.Min( Math.Max( zoom, ZoomMovableLimitMin ), ZoomMovableLimitMax );
                }
                return zoom;
            }

            set
            {
                zoom = value;
            }
        }

        /// <summary>
        /// Gets Zoom minimum.
        /// Zoom minimum must be the control limit minimum in viewer.
        /// Or the movable limit minimum.
        /// </summary>
        public int ZoomMin
        {
            get
            {
                // The restricted view switches the zoom range to the control limits.
                return IsViewRestriction ? ZoomControlLimitMin : ZoomMovableLimitMin;
            }
        }

        /// <summary>
        /// Gets Zoom maximum.
        /// Zoom maximum must be the control limit maximum in viewer.
        /// Or the movable limit maximum.
        /// </summary>
        public int ZoomMax
        {
            get
            {
                return IsViewRestriction ? ZoomControlLimitMax : ZoomMovableLimitMax;
            }
        }

        /// <summary>
        /// Gets assess whether Zoom is filled or not.
        /// </summary>
        public bool IsFillZoom
        {
            get
            {
                // Unlike pan and tilt, zoom also requires the digital boundary to be present
                // before it counts as filled.
                return ZoomMin != int.MinValue && ZoomMax != int.MinValue && ZoomDigitalBoundary != int.MinValue && Zoom != int.MinValue;
            }
        }

        /// <summary>
        /// Gets assess whether Pan, Tilt and Zoom are filled or not.
        /// </summary>
        public bool IsFillPTZ
        {
            get
            {
                // This checks only the three positions and not their limits, so it can be true
                // while IsFillPan, IsFillTilt or IsFillZoom is still false.
                return Pan != int.MinValue && Tilt != int.MinValue && Zoom != int.MinValue;
            }
        }
        #endregion

        /// <summary>
        /// Gets or Sets IS.
        /// </summary>
        public ISType IS { get; set; }

        /// <summary>
        /// Gets or Sets Rectangle.
        /// </summary>
        public Rect ViewerPTZTrimRect { get; set; }

        #region DigitalPTZ

        /// <summary>
        /// Gets or Sets DigitalPTZ Pan Control limit minimum.
        /// </summary>
        public int DigitalPTZPanControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Pan Control limit maximum.
        /// </summary>
        public int DigitalPTZPanControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Pan Movable limit minimum.
        /// </summary>
        public int DigitalPTZPanMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Pan Movable limit maximum.
        /// </summary>
        public int DigitalPTZPanMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Pan.
        /// </summary>
        public int DigitalPTZPan { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Tilt Control limit minimum.
        /// </summary>
        public int DigitalPTZTiltControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Tilt Control limit maximum.
        /// </summary>
        public int DigitalPTZTiltControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Tilt Movable limit minimum.
        /// </summary>
        public int DigitalPTZTiltMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Tilt Movable limit maximum.
        /// </summary>
        public int DigitalPTZTiltMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Tilt.
        /// </summary>
        public int DigitalPTZTilt { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Zoom Control limit minimum.
        /// </summary>
        public int DigitalPTZZoomControlLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Zoom Control limit maximum.
        /// </summary>
        public int DigitalPTZZoomControlLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Zoom Movable limit minimum.
        /// </summary>
        public int DigitalPTZZoomMovableLimitMin { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Zoom Movable limit maximum.
        /// </summary>
        public int DigitalPTZZoomMovableLimitMax { get; set; }

        /// <summary>
        /// Gets or Sets DigitalPTZ Zoom.
        /// </summary>
        public int DigitalPTZZoom { get; set; }
        #endregion

        /// <summary>
        /// Gets assess whether DigitalPTZ; Pan, Tilt and Zoom are filled or not.
        /// </summary>
        public bool IsFillDigitalPTZ
        {
            get
            {
                // This checks only the current digital positions; the digital limits are not part
                // of it.
                return DigitalPTZPan != int.MinValue && DigitalPTZTilt != int.MinValue && DigitalPTZZoom != int.MinValue;
            }
        }

        #region Private fields

        /// <summary>
        /// int.MinValue marks a position that has not been received; the getters return it
        /// unclamped.
        /// </summary>
        private int pan = int.MinValue;
        private int tilt = int.MinValue;
        private int zoom = int.MinValue;
        #endregion
    }
}
