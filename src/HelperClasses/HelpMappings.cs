namespace EVLAZA.HelpMappings
{
    /// <summary>
    /// Map IDs of help topics in the compiled help file, cast to int for CHMLauncher.OpenHelpByID.
    /// No manual is in the project to confirm the number; it is a free ID between the Maths Block
    /// (33) and Wiper (38) topics.
    /// </summary>
    public enum HelpTopic
    {
        HysteresisWizard = 35,
    }
}
