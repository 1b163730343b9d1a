/*
 * Numeric identifiers for the kinds of PDM object. Every member has an explicit value from 0 to
 * 34, so a stored or exchanged integer keeps its meaning even if members are reordered.
 */
namespace EVLAZA.PDMObjects
{
    public enum PDMObjectType
    {
        /// <summary>
        /// Zero is the default value of any field of this type that is never set.
        /// </summary>
        Empty = 0,
        PowerOutput = 1,
        AnalogInput = 2,
        DigitalInput = 3,
        MathsBlock = 4,
        ModuleBlinker = 5,
        ModuleWiper = 6,
        SystemStats = 7,
        Variable = 8,
        CANInputMessage = 9,
        CANOutputMessage = 10,
        /// <summary>
        /// Unknown has value 11, in the middle of the range, so it is not the highest value.
        /// </summary>
        Unknown = 11,
        Timer = 12,
        LogicBlock = 13,
        Counter = 14,
        TransferFunction1D = 15,
        Denumerator = 16,
        CANInputVariable = 17,
        CANOutputVariable = 18,
        CANKeyPad = 19,
        CANKeyPadButton = 20,
        Constant = 21,
        ModuleLighting = 22,
        Hysteresis = 23,
        Multiplexer = 24,
        LevelSwitch = 25,
        FreqInput = 26,
        PidRegulator = 27,
        Connector = 28,
        ToggleLatch = 29,
        BiDirMotor = 30,
        OnboardDatalogger = 31,
        Delay = 32,
        StatusReporting = 33,
        CANPOTriggering = 34,
    }
}
