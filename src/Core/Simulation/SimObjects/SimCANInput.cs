/*
 * Turns received CAN frames and stimuli into the real-time values of CAN input variables, keypad
 * buttons and output-trigger bitmasks. DecodeVariable is the shared decoder: it pulls the
 * variable's bits from the frame and reads them as bool, signed, unsigned or 32-bit float, then
 * scales them. SimCANInputVariable calls it with its parent message's frame and falls back to a
 * per-variable stimulus or a fallback value. SimCANPOTriggering keeps per-object state across
 * ticks so it can hold or clear its mask when frames stop arriving.
 */
using EVLAZA.PDMObjects;

namespace EVLAZA.Core.Simulation.SimObjects;

internal sealed class SimCANInputMessage : SimulationObjectBehavior<objCANInputMessage>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANInputMessage;

    protected override void Evaluate(objCANInputMessage obj, SimulationTickContext context)
    {
    }

    /// <summary>
    /// Example: a 16-bit unsigned field holding 0x0190 (400) with Multiplier 0.1 and Offset -40
    /// gives 400 * 0.1 - 40 = 0. The scaling is done in double and cast to float only at the end.
    /// </summary>
    public static float DecodeVariable(objCANInputMessage message, objCANInputVariable variable, byte[] data)
    {
        var rawValue = ExtractBits(data, variable.StartBit, variable.BitLength, message.LittleEndian);
        var value = variable.DataFormat switch
        {
            objCANInputMessage.CANDataInputFormats.Bool => rawValue != 0 ? 1d : 0d,
            objCANInputMessage.CANDataInputFormats.SignedInt => SignExtend(rawValue, variable.BitLength),
            objCANInputMessage.CANDataInputFormats.Float when variable.BitLength == 32 => DecodeFloat32(data, variable.StartBit, message.LittleEndian),
            _ => rawValue
        };

        return (float)((value * variable.Multiplier) + variable.Offset);
    }

    /// <summary>
    /// Bit 0 is the least significant bit of byte 0, and bits run upward through the bytes. Lengths
    /// above 64 are capped.
    /// </summary>
    private static ulong ExtractBits(byte[] data, int startBit, int bitLength, bool littleEndian)
    {
        if (bitLength <= 0)
        {
            return 0;
        }

        var cappedLength = Math.Min(bitLength, 64);
        // A big-endian field that is byte-aligned and whole bytes long is read most-significant
        // byte first. Any other big-endian field falls through to the bit loop, which uses the
        // little-endian bit numbering.
        if (!littleEndian && startBit % 8 == 0 && cappedLength % 8 == 0)
        {
            return ExtractBigEndianBytes(data, startBit / 8, cappedLength / 8);
        }

        ulong value = 0;
        for (var bitIndex = 0; bitIndex < cappedLength; bitIndex++)
        {
            var sourceBit = startBit + bitIndex;
            // Bits before the frame or past its end read as 0, so a short frame yields a
            // zero-padded value instead of throwing.
            if (sourceBit < 0 || sourceBit >= data.Length * 8)
            {
                continue;
            }

            var dataByteIndex = sourceBit / 8;
            var dataBitIndex = sourceBit % 8;

            if (((data[dataByteIndex] >> dataBitIndex) & 0x01) != 0)
            {
                value |= 1UL << bitIndex;
            }
        }

        return value;
    }

    /// <summary>
    /// Example: bytes 0x12, 0x34 give (0x12 &lt;&lt; 8) | 0x34 = 0x1234. Bytes outside the frame
    /// count as 0, and at most 8 bytes are used.
    /// </summary>
    private static ulong ExtractBigEndianBytes(byte[] data, int startByte, int byteLength)
    {
        ulong value = 0;
        for (var i = 0; i < Math.Min(byteLength, 8); i++)
        {
            var index = startByte + i;
            var b = (index >= 0 && index < data.Length) ? data[index] : (byte)0;
            value = (value << 8) | b;
        }
        return value;
    }

    /// <summary>
    /// Example: 8 bits of 0xFF has sign bit 0x80 set, so every bit above bit 7 is filled with 1 and
    /// the result is -1. 0x7F keeps its sign bit clear and stays 127.
    /// </summary>
    private static long SignExtend(ulong value, int bitLength)
    {
        if (bitLength <= 0)
        {
            return 0;
        }

        var cappedLength = Math.Min(bitLength, 64);
        var signMask = 1UL << (cappedLength - 1);
        if ((value & signMask) == 0)
        {
            return (long)value;
        }

        var extensionMask = cappedLength == 64 ? ulong.MaxValue : (1UL << cappedLength) - 1;
        return unchecked((long)(value | ~extensionMask));
    }

    private static double DecodeFloat32(byte[] data, int startBit, bool littleEndian)
    {
        // The float must start on a byte boundary and all 4 bytes must lie inside the frame.
        // Otherwise the result is 0.
        if (startBit % 8 != 0 || startBit < 0 || startBit + 31 >= data.Length * 8)
        {
            return 0;
        }

        var bytes = data.Skip(startBit / 8).Take(4).ToArray();
        if (!littleEndian)
        {
            Array.Reverse(bytes);
        }

        return BitConverter.ToSingle(bytes, 0);
    }
}

internal sealed class SimCANInputVariable : SimulationObjectBehavior<objCANInputVariable>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANInputVariable;

    protected override void Evaluate(objCANInputVariable obj, SimulationTickContext context)
    {
        // A frame received for the parent message takes priority. Without one, the variable's own
        // stimulus is used, and if that is also absent the configured FallbackValue is published
        // with the received flag cleared.
        if (context.Repository.GetParentOf(obj.ObjectID) is objCANInputMessage message)
        {
            var frame = context.Stimuli.GetCANInputMessageStimulus(message.ObjectID);
            if (frame.Received)
            {
                WriteValue(obj, SimCANInputMessage.DecodeVariable(message, obj, frame.Data), true);
                return;
            }
        }

        var stimulus = context.Stimuli.GetCANInputVariableStimulus(obj.ObjectID);
        WriteValue(obj, stimulus.Received ? stimulus.Value : (float)obj.FallbackValue, stimulus.Received);
    }

    public static void WriteValue(objCANInputVariable obj, float value, bool received)
    {
        // Slot 0 holds the received flag (1 or 0) and slot 1 holds the value.
        obj.UpdateRealTimeValue(0, received ? 1f : 0f);
        obj.UpdateRealTimeValue(1, value);
    }
}

internal sealed class SimCANKeyPad : SimulationObjectBehavior<objCANKeyPad>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANKeyPad;

    protected override void Evaluate(objCANKeyPad obj, SimulationTickContext context)
    {
    }
}

internal sealed class SimCANKeyPadButton : SimulationObjectBehavior<objCANKeyPadButton>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANKeyPadButton;

    protected override void Evaluate(objCANKeyPadButton obj, SimulationTickContext context)
    {
        // The stimulus state is clamped to 0..4 before it is published.
        var state = Math.Max(0, Math.Min(4, context.Stimuli.GetKeypadButtonStimulus(obj.ObjectID).State));
        WriteState(obj, state);
    }

    public static void WriteState(objCANKeyPadButton obj, int state)
    {
        // Slot 0 holds the state number, and slots 1 to 4 are one-hot flags for states 0 to 3.
        // State 4 sets none of the flags.
        obj.UpdateRealTimeValue(0, state);
        obj.UpdateRealTimeValue(1, state == 0 ? 1f : 0f);
        obj.UpdateRealTimeValue(2, state == 1 ? 1f : 0f);
        obj.UpdateRealTimeValue(3, state == 2 ? 1f : 0f);
        obj.UpdateRealTimeValue(4, state == 3 ? 1f : 0f);
    }
}

internal sealed class SimCANOutputMessage : SimulationObjectBehavior<objCANOutputMessage>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANOutputMessage;

    protected override void Evaluate(objCANOutputMessage obj, SimulationTickContext context)
    {
    }
}

internal sealed class SimCANOutputVariable : SimulationObjectBehavior<objCANOutputVariable>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANOutputVariable;

    protected override void Evaluate(objCANOutputVariable obj, SimulationTickContext context)
    {
    }
}

internal sealed class SimCANPOTriggering : SimulationObjectBehavior<objCANPOTriggering>
{
    public override PDMObjectType ObjectType => PDMObjectType.CANPOTriggering;

    protected override void Evaluate(objCANPOTriggering obj, SimulationTickContext context)
    {
        var state = context.GetState<POTriggeringState>(obj);
        var frame = context.Stimuli.GetCANInputMessageStimulus(obj.ObjectID);
        if (frame.Received)
        {
            ulong raw = 0;
            // Up to 8 frame bytes are packed little-endian, with byte 0 in the lowest 8 bits.
            for (int i = 0; i < frame.Data.Length && i < 8; i++)
            {
                raw |= (ulong)frame.Data[i] << (i * 8);
            }

            var width = Math.Max(0, Math.Min(32, obj.BitCount));
            // The width is clamped to 0..32. Example: data 0x0F, 0x01 gives raw 0x010F; with
            // StartBit 4 and BitCount 8, (0x010F >> 4) & 0xFF = 0x10.
            var extracted = width == 0 ? 0u : (uint)((raw >> obj.StartBit) & ((1UL << width) - 1));
            state.LiveBitmask = extracted & obj.EnabledOutputsMask;
            state.TimeSinceRxMs = 0;
            state.StreamValid = true;
        }
        else if (state.StreamValid)
        {
            // Time without frames only accumulates while the stream is valid. Once it reaches
            // TimeoutMs the stream is marked invalid, and it stays so until the next frame.
            state.TimeSinceRxMs += context.DeltaMs;
            if (state.TimeSinceRxMs >= obj.TimeoutMs)
            {
                state.StreamValid = false;
            }
        }

        if (state.StreamValid)
        {
            state.AppliedMask = state.LiveBitmask & obj.EnabledOutputsMask;
        }
        else if (obj.TimeoutMode != CANPOTimeoutMode.HoldLastState)
        {
            state.AppliedMask = 0;
        }

        obj.UpdateRealTimeValue(0, state.LiveBitmask);
        obj.UpdateRealTimeValue(1, state.StreamValid ? 1f : 0f);
        obj.UpdateRealTimeValue(2, state.AppliedMask);
    }

    /// <summary>
    /// Persists between ticks through context.GetState, one instance per object.
    /// </summary>
    private sealed class POTriggeringState
    {
        public uint LiveBitmask;
        public uint AppliedMask;
        public float TimeSinceRxMs;
        public bool StreamValid;
    }
}
