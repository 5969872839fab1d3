namespace Selnevel.Common.Tools
{
    /// <summary>Camera models whose view angles are converted between 16:9 and 4:3.</summary>
    public static class AngleTable
    {
        public enum CameraType
        {
            VBP510,
            VBP510R2,
            MulanAndTerus,
            NecAndSelnevel,
            VB770,
            VB780,
        }
    }
}
