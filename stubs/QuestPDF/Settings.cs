// Stand-in for the QuestPDF package (namespace QuestPDF): the global settings the program sets.
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        public static LicenseType? License { get; set; }
    }
}
