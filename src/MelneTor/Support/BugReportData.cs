/*
 * Carries the fields of a bug report as plain settable properties, with no validation or behavior;
 * every string starts null and every flag false until a caller sets it.
 */
namespace MelneTor.Support
{
    public sealed class BugReportData
    {
        public string Summary { get; set; }
        public string StepsToReproduce { get; set; }
        public string Expected { get; set; }
        public string Actual { get; set; }
        /// <summary>
        /// Severity is free text, so nothing here limits it to a fixed set of levels.
        /// </summary>
        public string Severity { get; set; }
        public string ContactName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        /// <summary>
        /// These four flags are independent; nothing in this class ties ConsentAttachFile to the
        /// Include flags.
        /// </summary>
        public bool IncludeProjectFile { get; set; }
        public bool IncludeScreenshot { get; set; }
        public bool IncludeLogs { get; set; }
        public bool ConsentAttachFile { get; set; }

        public string FWVersionInfo { get; set; }
    }
}
