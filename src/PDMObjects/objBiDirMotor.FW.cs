/*
 * Index enums shared with firmware for the bi-directional motor. ConfigIndex and OutputIndex are
 * numbered from 0 in declaration order, and every member is tagged valid from version 1, so
 * Capability lists them in that order and each position maps to one serialized slot.
 * DirectionPolarity is a plain UI choice; only its numeric value goes over the wire.
 */
using System;

namespace EVLAZA.PDMObjects
{
    public partial class objBiDirMotor
    {

        #region UI ONLY ENUM -- Duplicates are nec. for FW compat, bit sloppy.
        /// <summary>
        /// RelayOffIsForward is 0 and RelayOffIsReverse is 1, and these numbers are sent as the
        /// RelayPolarity config float.
        /// </summary>
        public enum DirectionPolarity : byte
        {
            [System.ComponentModel.Description("Relay OFF = Forward")] RelayOffIsForward,
            [System.ComponentModel.Description("Relay OFF = Reverse")] RelayOffIsReverse
        }
        #endregion

        #region CONFIGURATION ENUMS -- Order is VITAL as serialised data is sent/received 
        /// <summary>
        /// Six configs at version 1, so the config count byte is 6 and 24 bytes of floats follow
        /// it.
        /// </summary>
        public enum ConfigIndex : byte
        {
            [System.ComponentModel.Description("MaxRunTimeMs")][FirmwareRange(1)] MaxRunTimeMs = 0,
            [System.ComponentModel.Description("DirectionChangeDeadtimeMs")][FirmwareRange(1)] DirectionChangeDeadtimeMs,
            [System.ComponentModel.Description("RelayPolarity")][FirmwareRange(1)] RelayPolarity,
            [System.ComponentModel.Description("Flags")][FirmwareRange(1)] Flags,
            [System.ComponentModel.Description("StallCurrentThreshold")][FirmwareRange(1)] StallCurrentThreshold,
            [System.ComponentModel.Description("StallTimeMs")][FirmwareRange(1)] StallTimeMs
        }
        #endregion

        #region OUTPUT ENUMS -- Order is VITAL as serialised data is sent/received 
        public enum OutputIndex : byte
        {
            [System.ComponentModel.Description("Motor PO")][FirmwareRange(1)] MotorPO = 0,
            [System.ComponentModel.Description("Relay Control PO")][FirmwareRange(1)] RelayControlPO,
            [System.ComponentModel.Description("Is Running")][FirmwareRange(1)] IsRunning,
            [System.ComponentModel.Description("Is Forward")][FirmwareRange(1)] IsForward,
            [System.ComponentModel.Description("Is Reverse")][FirmwareRange(1)] IsReverse,
            [System.ComponentModel.Description("Stall Detected")][FirmwareRange(1)] StallDetected,
            [System.ComponentModel.Description("Fault")][FirmwareRange(1)] Fault,
        }
        #endregion

    }
}
