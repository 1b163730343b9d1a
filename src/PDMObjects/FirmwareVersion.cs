namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Named firmware (object) versions for the FirmwareRange attributes. The values are the
    /// object versions the other enums give as plain numbers: 1 and 2.
    /// </summary>
    public static class FirmwareVersion
    {
        /// <summary>The first released firmware.</summary>
        public const int OriginalLaunch = 1;

        /// <summary>The firmware that added the reset-with-sensitivity configs (e.g. StatusLEDBrightness).</summary>
        public const int ResetWithSensitivity = 2;
    }
}
