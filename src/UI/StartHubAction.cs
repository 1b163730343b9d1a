namespace EVLAZA.UI;

/// <summary>
/// Action returned by the Start Hub when the user dismisses it. The main form
/// dispatches accordingly — None means "User pressed the window's X — keep the
/// app sitting at the blank Hub fallback".
/// </summary>
public enum StartHubAction
{
    /// <summary>
    /// Members have implicit values from zero; None is the default result.
    /// </summary>
    None,
    NewBlankOfflineMode,
    OpenExisting,
    ConnectToPDM,
}
