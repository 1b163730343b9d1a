/*
 * Output drive mode, either on/off switching or PWM, with on/off as zero.
 */
namespace EVLAZA.PDMObjects
{
    public enum PowerOutputType
    {
        OnOff = 0,
        PWM = 1,
    }
}
