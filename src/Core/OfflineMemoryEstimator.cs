using EVLAZA.PDMObjects;

namespace EVLAZA.Core;

/// <summary>
/// Estimates PDM malloc memory usage from the current in-graph object set.
/// Anything not explicitly listed in the per-type table falls back to
/// BaseModuleBytes (200).
/// </summary>
public static class OfflineMemoryEstimator
{
    /// <summary>Default device malloc ceiling.</summary>
    public const long DEFAULT_TOTAL_MALLOC = 131072L;

    /// <summary>Fixed overhead added to every estimate.</summary>
    public const long BaselineMallocOverheadBytes = 14608L;

    private const int BaseModuleBytes = 200;

    /// <summary>Estimate the malloc footprint of a single PDM configuration: each
    /// module's type cost (from MallocBytesPerType), plus a fixed
    /// <see cref="BaselineMallocOverheadBytes"/>.
    ///
    /// Children of each object are walked one level deep so their cost is
    /// included.
    /// </summary>
    public static long EstimateMallocBytes(IEnumerable<PDMobjBaseClass> objects)
    {
        // The baseline is included even for null or empty input.
        long bytes = BaselineMallocOverheadBytes;
        if (objects == null) return bytes;

        foreach (var obj in objects)
        {
            if (obj == null) continue;
            // Types missing from the table are charged BaseModuleBytes.
            bytes += BytesFor(obj.ObjectType);
            // Only direct children are counted. Their own children are not.
            foreach (var child in obj.GetChildObjects())
                if (child != null) bytes += BytesFor(child.ObjectType);
        }

        return bytes;
    }

    /// <summary>
    /// Returns a percentage clamped to 0..100. For example, the baseline 14608 of 131072 gives
    /// about 11.1.
    /// </summary>
    public static double EstimatePercUsed(long usedBytes, long totalMalloc)
    {
        // A non-positive total returns 0 instead of dividing by it.
        if (totalMalloc <= 0) return 0;
        if (usedBytes <= 0)   return 0;
        double p = usedBytes * 100.0 / totalMalloc;
        return p < 0 ? 0 : p > 100 ? 100 : p;
    }

    private static int BytesFor(PDMObjectType type) =>
        MallocBytesPerType.TryGetValue(type, out var n) ? n : BaseModuleBytes;

    /// <summary>Per-type module cost table.</summary>
    public static readonly IReadOnlyDictionary<PDMObjectType, int> MallocBytesPerType = new Dictionary<PDMObjectType, int>
    {
        [PDMObjectType.Empty]            = 0,
        [PDMObjectType.Unknown]          = 0,
        [PDMObjectType.PowerOutput]      = 0x394,
        [PDMObjectType.AnalogInput]      = 0x2EC,
        [PDMObjectType.DigitalInput]     = 0x204,
        [PDMObjectType.MathsBlock]       = 0x204,
        [PDMObjectType.ModuleBlinker]    = 0x55A,
        [PDMObjectType.ModuleWiper]      = 0x378,
        [PDMObjectType.SystemStats]      = 0x140,
        [PDMObjectType.Variable]         = 0x1B8,
        [PDMObjectType.CANInputMessage]  = 0x1F4,
        [PDMObjectType.CANOutputMessage] = 0x15E,
        [PDMObjectType.Timer]            = 0x2A8,
        [PDMObjectType.LogicBlock]       = 0x1FC,
        [PDMObjectType.Counter]          = 0x3A0,
        [PDMObjectType.TransferFunction1D] = 0x28A,
        [PDMObjectType.Denumerator]      = 0x178,
        [PDMObjectType.CANInputVariable] = 0x231,
        [PDMObjectType.CANOutputVariable]= 0x0FC,
        [PDMObjectType.CANKeyPad]        = 3900,
        [PDMObjectType.CANKeyPadButton]  = 300,
        [PDMObjectType.Constant]         = 0x168,
        [PDMObjectType.ModuleLighting]   = 0x464,
        [PDMObjectType.Hysteresis]       = 0x208,
        [PDMObjectType.Multiplexer]      = 0x17C,
        [PDMObjectType.LevelSwitch]      = 0x1A4,
        [PDMObjectType.FreqInput]        = 0x1E0,
        [PDMObjectType.PidRegulator]     = 0x424,
        [PDMObjectType.Connector]        = 0x198,
        [PDMObjectType.ToggleLatch]      = 0x0D8,
        [PDMObjectType.BiDirMotor]       = 0x3C8,
        [PDMObjectType.OnboardDatalogger]= 0x258,
        [PDMObjectType.Delay]            = 0x390,
        [PDMObjectType.StatusReporting]  = BaseModuleBytes,
        [PDMObjectType.CANPOTriggering]  = 0x0FA,
    };
}
