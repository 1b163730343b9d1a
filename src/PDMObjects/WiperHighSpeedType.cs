/*
 * Two ways to get wiper high speed, by PWM or by an output, with PWM as zero.
 */
namespace EVLAZA.PDMObjects
{
    public enum WiperHighSpeedType
    {
        HighbyPWM = 0,
        HighByOutput = 1
    }
}
