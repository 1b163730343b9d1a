namespace EVLAZA.PDMObjects;

/// <summary>
/// What to do when importing a sensor and an Analog input or Freq Input with the
/// same name already exists on the target PDM.
/// </summary>
public enum SensorImportCollisionMode
{
    /// <summary>Don't import this sensor — leave the existing resource consumer untouched.</summary>
    Skip = 0,

    /// <summary>Overwrite the existing resource consumer's settings + bind the consumer to this sensor.</summary>
    ReplaceExisting = 1,

    /// <summary>Add a new resource consumer with " (2)", " (3)", etc. suffix so the original stays untouched.</summary>
    KeepBothAutoRename = 2,
}
