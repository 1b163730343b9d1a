/*
 * Compares a firmware image's device information with the connected device and returns a status
 * with a message. Checks run in a fixed order (no device, no image, product name, model name,
 * version, firmware version), and the first one that matches decides the result. When expert
 * mode's ignore flag is set, product and model mismatches become WARNING_EXPERT_MODE instead of
 * FAIL, while a version mismatch is always only a WARNING.
 */
using System;
using EVLAZA.Comms;
using EVLAZA.Models.App;

namespace EVLAZA.UI.Model.Tools
{
    public class FirmwareUpdateCompatibilityReport
    {

        /// <summary>
        /// Values are powers of two, but each report carries one value; SUCCESS is zero, so it has
        /// no flag bit.
        /// </summary>
        [Flags]
        public enum ComatibilityStatus
        {
            SUCCESS = 0, 
            FAIL = 1, 
            FAIL_NO_ECU = 2, 
            WARNING = 4, 
            WARNING_EXPERT_MODE = 8
        }

        public ComatibilityStatus Status { get; private set; }
        public string Report { get; private set; }

        public FirmwareUpdateCompatibilityReport(ComatibilityStatus status, string report)
        {
            Report = report;
            Status = status;
        }
        /// <summary>
        /// True only for exactly SUCCESS, so any warning also counts as not successful.
        /// </summary>
        public bool isSuccessful()
        {
            return Status == ComatibilityStatus.SUCCESS;
        }

        public static FirmwareUpdateCompatibilityReport GetCompatibilityReport(DeviceInformationModel fwImage, DeviceInformationModel current, bool fwUpdateIgnoreCheck)
        {
            string report = "";
            FirmwareUpdateCompatibilityReport.ComatibilityStatus status = FirmwareUpdateCompatibilityReport.ComatibilityStatus.SUCCESS;
            // A missing device is checked before a missing image, so when both are null the result
            // is FAIL_NO_ECU.
            if (current == null)
            {
                report = "No device information available";
                status = FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL_NO_ECU;

            }
            else if (fwImage == null)
            {
                report = "No firmware update file selected";
                status = FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL;

            }
            else
            {
                if (!fwImage.ProductName.Equals(current.ProductName))
                {
                    report = "Product name " + fwImage.ProductName + " is different than " + current.ProductName;
                    status = fwUpdateIgnoreCheck == true ? FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING_EXPERT_MODE : FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL;

                }
                else if (!fwImage.ModelName.Equals(current.ModelName))
                {
                    report = "Model name " + fwImage.ModelName + " is different than " + current.ModelName;
                    status = fwUpdateIgnoreCheck == true ? FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING_EXPERT_MODE : FirmwareUpdateCompatibilityReport.ComatibilityStatus.FAIL;

                }
                else if (!fwImage.Version.Equals(current.Version))
                {

                    // Equal product and model but a different version is a WARNING, whatever
                    // fwUpdateIgnoreCheck is.
                    report = "DEF version "+fwImage.Version.ToString()+" is different than " + current.Version.ToString();
                    status = FirmwareUpdateCompatibilityReport.ComatibilityStatus.WARNING;

                }

                else if (fwImage.FWVersion.Equals(current.FWVersion))
                {
                    report = "The firmware version you're running is the same as the one in the update file.";

                }

            }

            return new FirmwareUpdateCompatibilityReport(status, report);

        }
    }
}
