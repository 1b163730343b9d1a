/*
 * Shared numeric helpers for simulated objects: a near-zero test, the input filter coefficient and
 * rounding of halves away from zero.
 */
namespace EVLAZA.Core.Simulation.SimObjects;

internal static class FirmwareSimulationHelpers
{
    public const float MaxSupplyVoltage = 20f;
    public const float MinSupplyVoltage = 6f;
    public const float MaxBoardTempC = 100f;
    public const float MaxMcuTempC = 85f;

    public static bool IsNonZero(float value)
    {
        return Math.Abs(value) > 0.000001f;
    }

    public static float ComputeWiredInputEmaAlpha(float filterLevel)
    {
        // The level is clamped to 1..10; level 1 gives alpha 0.5, and level 10 gives about 0.05.
        float clamped = Math.Max(1, Math.Min(10, filterLevel));
        return 0.5f - (clamped - 1f) * 0.049999997f;
    }

    public static int RoundLikeFirmware(float value)
    {
        return (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }
}
