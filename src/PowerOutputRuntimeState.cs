/// <summary>
/// Runtime state of a power output: unknown, off, on or fault.
/// </summary>
public enum PowerOutputRuntimeState
{
    Unknown = 0,
    Off = 1,
    On = 2,
    Fault = 3
}
