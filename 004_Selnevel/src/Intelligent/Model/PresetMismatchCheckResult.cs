/*
 * Preset mismatch check outcome: OK, or one of three coded results.
 */
namespace Selnevel.Intelligent.Model
{
    public enum PresetMismatchCheckResult
    {
        OK,
        I_11A,
        I_11B,
        I_12
    }
}
