namespace EVLAZA.PDMObjects
{
/// <summary>
/// Fixed ObjectID assignments. Reserved slots are pinned at these IDs and never
/// change across devices.
/// </summary>
public static class InternalObjectIDs
{
    /// <summary>OBJ_SYSTEM_STATS_ID.</summary>
    public const int SystemStats = 1;
    /// <summary>OBJ_ONBOARD_DATALOGGER_ID.</summary>
    public const int OnboardDatalogger = 2;
    /// <summary>OBJ_STATUS_REPORTING_ID.</summary>
    public const int StatusReporting = 3;
    /// <summary>
    /// IDs 1..10 are reserved for internal objects even where unused. User objects begin at 11.
    /// </summary>
    public const int ReservedRangeEnd = 10;
    public const int UserObjectStartID = ReservedRangeEnd + 1;
    /// <summary>
    /// 0 means "no fixed ID". IsInternalType relies on this, so no internal type may map to 0.
    /// </summary>
    public static int GetFixedID(PDMObjectType type) => type switch
    {
        PDMObjectType.SystemStats => SystemStats,
        PDMObjectType.OnboardDatalogger => OnboardDatalogger,
        PDMObjectType.StatusReporting => StatusReporting,
        _ => 0
    };
    public static bool IsInternalType(PDMObjectType type) => GetFixedID(type) != 0;
    public static bool IsReservedID(int id) => id >= SystemStats && id <= ReservedRangeEnd;
}
}
