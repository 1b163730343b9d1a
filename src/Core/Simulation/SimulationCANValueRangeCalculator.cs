/*
 * Works out the span of physical values a CAN input variable can report, so the simulation can
 * bound and step its stimulus. The raw integer span comes from the data format and bit length. The
 * multiplier and offset then scale it, and the result is packed with the raw limits so later
 * snapping can reverse the scaling.
 */
using System;
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation;

public static class SimulationCANValueRangeCalculator
{
    public static SimulationCANValueRange GetOutputRange(global::EVLAZA.PDMObjects.objCANInputVariable variable)
    {
        // Keeps the exponent between 1 and 63, so a zero or negative bit length still gives a
        // non-empty span.
        var bitLength = Math.Clamp(variable.BitLength, 1, 63);
        (double Min, double Max) rawRange = variable.DataFormat switch
        {
            objCANInputMessage.CANDataInputFormats.SignedInt =>
                (-Math.Pow(2d, bitLength - 1), Math.Pow(2d, bitLength - 1) - 1d),
            objCANInputMessage.CANDataInputFormats.Bool =>
                (0d, 1d),
            _ =>
                (0d, Math.Pow(2d, bitLength) - 1d),
        };

        // Example: unsigned 8-bit with multiplier 0.5 and offset -10 gives raw 0..255, scaled
        // -10..117.5.
        var min = (rawRange.Min * variable.Multiplier) + variable.Offset;
        var max = (rawRange.Max * variable.Multiplier) + variable.Offset;
        // A negative multiplier reverses the scaled ends, so Min/Max reorder them into low and
        // high.
        var low = (float)Math.Min(min, max);
        var high = (float)Math.Max(min, max);
        // Only a 32-bit Float counts as continuous. Its raw span still comes from the unsigned
        // default arm above.
        var discrete = !(variable.DataFormat == objCANInputMessage.CANDataInputFormats.Float &&
            variable.BitLength == 32);

        // A zero multiplier makes both ends equal to the offset, so the span is widened by 1 each
        // way to stay usable.
        if (Math.Abs(high - low) < 0.0001f)
        {
            low -= 1f;
            high += 1f;
        }

        return new SimulationCANValueRange(
            low,
            high,
            rawRange.Min,
            rawRange.Max,
            variable.Multiplier,
            variable.Offset,
            discrete);
    }
}
