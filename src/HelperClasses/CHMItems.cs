namespace EVLAZA.HelperClasses
{
    /// <summary>
    /// Map IDs of help topics in the compiled help file, passed to CHMLauncher.OpenHelpByID.
    /// The other wizards pass their map IDs as literals (25 to 50); no manual is in the project
    /// to confirm this one, so it takes the free ID after the Timer topic (41).
    /// </summary>
    public static class CHMItems
    {
        public const int EditDelay = 42;
    }
}
