/*
 * Value types the simulation uses for CAN stimuli. One holds a frame's payload and receive flag.
 * The other holds a signal's scaled value range, which clamps values, maps them to and from 0..1,
 * and rounds them to reachable steps.
 */
using System;

namespace EVLAZA.Core.Simulation;

public readonly record struct SimulationCANFrameStimulus(byte[] Data, bool Received)
{
    /// <summary>
    /// Eight zero bytes, marked not received.
    /// </summary>
    public static SimulationCANFrameStimulus Missing { get; } = new(new byte[8], false);
}

public readonly record struct SimulationCANValueRange(
    float Min,
    float Max,
    double RawMin,
    double RawMax,
    double Multiplier,
    double Offset,
    bool IsDiscrete)
{
    public float Clamp(float value) => Math.Max(Min, Math.Min(Max, value));

    public float ToUnitInterval(float value)
    {
        var range = Max - Min;
        // A zero-width range maps every value to 0.
        return Math.Abs(range) < 0.0001f ? 0f : Math.Clamp((value - Min) / range, 0f, 1f);
    }

    public float FromUnitInterval(float t)
    {
        var value = Min + (Math.Clamp(t, 0f, 1f) * (Max - Min));
        return Snap(value);
    }

    /// <summary>
    /// Clamps the value and then, for a discrete signal, rounds it to the nearest raw step.
    /// Example: multiplier 0.5, offset 0, value 3.3 gives raw 6.6, rounded to 7, returned as 3.5.
    /// </summary>
    public float Snap(float value)
    {
        value = Clamp(value);
        if (!IsDiscrete)
        {
            return value;
        }

        // With no usable multiplier the offset is the only reachable value.
        if (Math.Abs(Multiplier) < 1e-7)
        {
            return (float)Offset;
        }

        var raw = Math.Round((value - Offset) / Multiplier, MidpointRounding.AwayFromZero);
        // Rounding can step past the raw ends, so the raw value is clamped again.
        raw = Math.Max(RawMin, Math.Min(RawMax, raw));
        return (float)((raw * Multiplier) + Offset);
    }
}
