/*
 * Holds a panorama's pan, tilt and zoom limits and widens them by half a field of view to give the
 * outer edges that can be seen. Each edge method reads the running App. Whether a wide image has
 * been received decides if Wide is used as it is or first converted with ConvertAngle4_3To16_9.
 * The connection's camera type picks the conversion table or the fixed vertical extent.
 * WVPanoSchSub is a plain set of properties with no behaviour.
 */
using System.Windows;
namespace Selnevel.AdminTool.Panorama
{
    public class WVPanoPTZHLimit
    {
        /// <summary>
        /// The copy constructor copies all six integer limits, so later edits to the copy leave the
        /// source unchanged.
        /// </summary>
        public WVPanoPTZHLimit() { Left=Right=Up=Down=Wide=Tele=0; } public WVPanoPTZHLimit(WVPanoPTZHLimit src) { Left=src.Left; Right=src.Right; Up=src.Up; Down=src.Down;Wide=src.Wide;Tele=src.Tele; }
        public int Left { get; set; } public int Right { get; set; } public int Up { get; set; } public int Down { get; set; } public int Wide { get; set; } public int Tele { get; set; }
        /// <summary>
        /// Any camera type other than VB770 is treated as VB780. For example, with a wide image
        /// received, Left=-10000 and Wide=6000 give -10000-3000=-13000.
        /// </summary>
        public int GetSightLeft() { if (((App)App.Current).IsWideImageReceived) { return Left-Wide/2; } else { var cameraType=((App)App.Current).ConnectData.CamType==Selnevel.Common.NetWork.ConnectionData.CameraType.VB770?Selnevel.Common.Tools.AngleTable.CameraType.VB770:Selnevel.Common.Tools.AngleTable.CameraType.VB780; var angle=Selnevel.Common.Tools.AngleConversion.ConvertAngle4_3To16_9(Wide, cameraType); return Left-angle/2; } }
        public int GetSightRight() { if (((App)Application.Current).IsWideImageReceived) { return Right+Wide/2; } else { var cameraType=((App)Application.Current).ConnectData.CamType==Selnevel.Common.NetWork.ConnectionData.CameraType.VB770?Selnevel.Common.Tools.AngleTable.CameraType.VB770:Selnevel.Common.Tools.AngleTable.CameraType.VB780; var angle=Selnevel.Common.Tools.AngleConversion.ConvertAngle4_3To16_9(Wide, cameraType); return Right+angle/2; } }
        /// <summary>
        /// Top and bottom ignore Wide and use a fixed extent chosen by camera type. For VB770,
        /// Up=5000 gives 5000+4040/2=7020.
        /// </summary>
        public int GetSightTop() { int height=0; if (((App)Application.Current).ConnectData.CamType==Selnevel.Common.NetWork.ConnectionData.CameraType.VB770) { height=4040; } else { height=6000; } return Up+height/2; }
        public int GetSightBottom() { int height=0; if (((App)Application.Current).ConnectData.CamType==Selnevel.Common.NetWork.ConnectionData.CameraType.VB770) { height=4040; } else { height=6000; } return Down-height/2; }
        public int GetSightTopForImageInfo() {
            if (((App)Application.Current).

            IsWideImageReceived) {
                // Multiplying by 9 before dividing by 16 keeps integer precision. Wide=4000 gives
                // 4000*9/16/2=1125, so the top is Up+1125.
                return Up+Wide*9/16/2;
            } else { var cameraType = ((App)Application.Current).ConnectData.CamType == Selnevel.Common.NetWork.ConnectionData.CameraType.VB770 ? Selnevel.Common.Tools.AngleTable.CameraType.VB770 : Selnevel.Common.Tools.AngleTable.CameraType.VB780; var angle = Selnevel.Common.Tools.AngleConversion.ConvertAngle4_3To16_9(Wide, cameraType); return Up+angle*9/16/2; }
        }
        public int GetSightBottomForImageInfo() {
            if (((App)Application.Current).IsWideImageReceived) {
                return Down-Wide*9/16/2;
            } else { var cameraType = ((App)Application.Current).ConnectData.CamType == Selnevel.Common.NetWork.ConnectionData.CameraType.VB770 ? Selnevel.Common.Tools.AngleTable.CameraType.VB770 : Selnevel.Common.Tools.AngleTable.CameraType.VB780; var angle = Selnevel.Common.Tools.AngleConversion.ConvertAngle4_3To16_9(Wide, cameraType); return Down-angle*9/16/2; }
        }
    }
    public class WVPanoSchSub
    {
        public int angle { get; set; } public int pos1 { get; set; } public bool fmargin1 { get; set; } public int pos2 { get; set; } public bool fmargin2 { get; set; }
        public WVPanoSchSub() { }
    }
}
