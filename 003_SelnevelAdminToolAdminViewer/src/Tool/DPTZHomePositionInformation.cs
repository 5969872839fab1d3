using System;
using System.Collections.Generic;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using System.Collections.ObjectModel;

namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// Digital PTZ home position information.
    /// </summary>
    public class DPTZHomePositionInformation
    {
        /// <summary>
        /// Camera information parameters.
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>
            /// Home position Pan.
            /// </summary>
            HomePositionPan,

            /// <summary>
            /// Home position Tilt.
            /// </summary>
            HomePositionTilt,

            /// <summary>
            /// Home position Zoom.
            /// </summary>
            HomePositionZoom,
        }

        /// <summary>
        /// Digital PTZ home position information status for assessed whether information is completed. 
        /// </summary>
        [Flags]
        private enum HomePositionInfoStatus
        {
            /// <summary>
            /// Default value.
            /// </summary>
            None = 0x00,

            /// <summary>
            /// Home position Pan has filled.
            /// </summary>
            HomePositionPan = 0x01,

            /// <summary>
            /// Home position Tilt has filled.
            /// </summary>
            HomePositionTilt = 0x02,

            /// <summary>
            /// Home position Zoom has filled.
            /// </summary>
            HomePositionZoom = 0x04,
        }

        #region Constants

        /// <summary>
        /// Gets or Sets Camera information parameter list.
        /// </summary>
        private ReadOnlyCollection<string> CAMERA_INFO_PARAM_LIST = new ReadOnlyCollection<string>( new string[]
        {
            "w.{0}.home.pan",
            "w.{0}.home.tilt",
            "w.{0}.home.zoom",
        } );

        /// <summary>
        /// Camera information parameters type.
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[]{
            typeof(string),
            typeof(string),
            typeof(string),
            };
        #endregion

        #region Fields

        /// <summary>
        /// To get and set if Digital PTZ home information status.
        /// </summary>
        private HomePositionInfoStatus homeInfoStatus;

        #endregion

        /// <summary>
        /// Gets or Sets Control camera parameter.
        /// </summary>
        public ControlCameraParameter CameraParameter { get; private set; }

        /// <summary>
        /// Gets assess whether camera information has filled or not.
        /// </summary>
        public bool IsFill
        {
            get
            {        
                // This is true only when all three home values have been received.
                return homeInfoStatus == ( HomePositionInfoStatus.HomePositionPan | HomePositionInfoStatus.HomePositionTilt | HomePositionInfoStatus.HomePositionZoom );
            }
        }

        #region Method
        /// <summary>
        /// Constructor.
        /// </summary>
        public DPTZHomePositionInformation()
        {
            CameraParameter = new ControlCameraParameter();
        }

        /// <summary>
        /// Get the latest and valid setting camera information.
        /// </summary>
        /// <param name="cameraInfo">Target camera information.</param>
        public void CameraInformationCompleted( CameraInformation cameraInfo )
        {
            CameraInformation.CameraOperator[] cameraOperator;

            string[] cameraInfoParamList = new string[CAMERA_INFO_PARAM_LIST.Count];

            // A copy is passed so the callee receives a plain array and cannot change the
            // read-only template list.
            CAMERA_INFO_PARAM_LIST.CopyTo( cameraInfoParamList, 0 );

            // Get camera information parameters.
            string[] getCameraInfoParameterNames = DigitaiPTZStreamParameter.GetCameraInfoParameterList( cameraInfo, cameraInfoParamList );

            // Get the lastest settings.
            object[] getCameraInfoParameterValues = cameraInfo.GetLastCameraInformationArray( getCameraInfoParameterNames, cameraInfoParametersType, out cameraOperator );

            // The loop index is cast to CameraInfoParameter, so the returned values must stay in
            // the same order as CAMERA_INFO_PARAM_LIST and the enum: pan, tilt, zoom.
            for( int i = 0; i < getCameraInfoParameterValues.Length; i++ )
            {
                // A null entry means no value is available, so the previous parameter and its
                // status flag are left untouched.
                if( getCameraInfoParameterValues[i] == null )
                {
                    continue;
                }

                CameraInfoParameter infoType = ( CameraInfoParameter )i;

                switch( infoType )
                {
                    case CameraInfoParameter.HomePositionPan:
                        // The assignment happens even when the value is empty, but the flag is set
                        // only for a non-empty value. Flags are only ever added here and never
                        // cleared.
                        if( !string.IsNullOrEmpty( CameraParameter.Pan = ( string )getCameraInfoParameterValues[i] ) )
                        {
                            homeInfoStatus |= HomePositionInfoStatus.HomePositionPan;
                        }
                        break;
                    case CameraInfoParameter.HomePositionTilt:
                        if( !string.IsNullOrEmpty( CameraParameter.Tilt = ( string )getCameraInfoParameterValues[i] ) )
                        {
                            homeInfoStatus |= HomePositionInfoStatus.HomePositionTilt;
                        }
                        break;
                    case CameraInfoParameter.HomePositionZoom:
                        if( !string.IsNullOrEmpty( CameraParameter.Zoom = ( string )getCameraInfoParameterValues[i] ) )
                        {
                            homeInfoStatus |= HomePositionInfoStatus.HomePositionZoom;
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
