// Trial-client shims: the few types the linked src message classes name that live outside
// src/Comms/Messages or are not in this tree yet. Test code only; the program has its own.
using System.Diagnostics;

public static class AppLogger
{
    public static void LogInformation(string message, params object[] args) => Debug.WriteLine(message);
    public static void LogError(string message, params object[] args) => Debug.WriteLine(message);
}

namespace EVLAZA.PDMObjects
{
    public class PDMobjBaseClass
    {
        public static (int sourceID, int outputID) FWToLinkid(int fwLinkID)
        {
            if (fwLinkID == 0) return (0, 0);
            int sourceID = (fwLinkID - 1000) / 100;
            return (sourceID, fwLinkID - ((sourceID * 100) + 1000));
        }
    }
}

namespace EVLAZA.Models.Firmware
{
    /// <summary>The members of src's FWImageRegion (Models/Firmware/FWImageFile.cs) the firmware
    /// responses read.</summary>
    public class FWImageRegion
    {
        public ulong StartAddress { get; set; }
        public byte[] data { get; set; }
        public int PaddingBytes { get; set; }
        public ushort Crc { get; set; }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Range slicing of arrays (payload[5..n]) for net48, which lacks this helper.</summary>
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            var (offset, length) = range.GetOffsetAndLength(array.Length);
            var result = new T[length];
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
    }
}
