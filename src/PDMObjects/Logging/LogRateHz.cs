namespace EVLAZA.PDMObjects.Logging
{
    /// <summary>
    /// Runtime update rates the PDM firmware can be configured to log at.
    /// </summary>
    public enum LogRateHz
    {
        /// <summary>
        /// Each member's value equals its rate in hertz, so casting to int gives the rate.
        /// </summary>
        Hz1 = 1,
        Hz5 = 5,
        Hz10 = 10,
        Hz25 = 25,
        Hz50 = 50,
        Hz100 = 100,
    }
}
