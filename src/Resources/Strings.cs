/*
 * Keeps the firmware update tool's user-facing texts as compile-time constants, so they are read
 * as Strings members and never change at run time.
 */
namespace EVLAZA.Resources
{
    /// <summary>
    /// User-facing texts of the firmware update tool.
    /// </summary>
    public static class Strings
    {
        public const string StartFWUpdateFileTitle = "Firmware Update";
        public const string FWUpdateCompletedTitle = "Firmware Update Completed";
        public const string Success = "Success!";
        public const string Failure = "Failure!";
        public const string GenericErrorLogMessage = "An error occurred. See the log file for details.";
        /// <summary>
        /// The two newlines put a blank line between the warning and the closing yes-or-no
        /// question.
        /// </summary>
        public const string FWUpdateDialogLast = "The firmware update is about to start. Do not disconnect or power off the PDM until it has finished.\n\nDo you want to start the update now?";
    }
}
