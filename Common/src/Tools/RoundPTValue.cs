namespace Selnevel.Common.Tools
{
    /// <summary>
    /// Pan and tilt as the camera reports them (hundredths of a degree, an endless pan may pass
    /// 180°) brought round into one turn, -180° to 180°, as the panels show them.
    /// </summary>
    public static class RoundPTValue
    {
        private const int HALF_TURN = 18000;
        private const int TURN = 36000;

        /// <summary>The pan within -180° (included) to 180° (excluded); 190° gives -170°.</summary>
        public static int RoundPan(int pan)
        {
            return Wrap(pan);
        }

        /// <summary>
        /// The tilt within one turn; 180° itself is put on the side the tilt range reaches
        /// farther (+180° when <paramref name="isUpwardWider"/>, else -180°).
        /// </summary>
        public static int RoundTilt(int tilt, bool isUpwardWider)
        {
            int wrapped = Wrap(tilt);
            return (wrapped == -HALF_TURN && isUpwardWider) ? HALF_TURN : wrapped;
        }

        private static int Wrap(int value)
        {
            int offset = (int)(((long)value + HALF_TURN) % TURN);
            return (offset < 0 ? offset + TURN : offset) - HALF_TURN;
        }
    }
}
