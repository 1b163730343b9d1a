using EVLAZA.Util.Config;

namespace EVLAZA.HelperClasses;

/// <summary>One DBC available for decoding (bundled with the app or added by the user).</summary>
public sealed class DbcLibraryEntry
{
    public DbcLibraryEntry(string displayName, string filePath, bool isBundled)
    {
        DisplayName = displayName;
        FilePath = filePath;
        IsBundled = isBundled;
    }

    /// <summary>Path relative to its folder without the extension, e.g. "l1 / sen / TP350".</summary>
    public string DisplayName { get; }

    /// <summary>Full path to the .dbc file.</summary>
    public string FilePath { get; }

    /// <summary>True when shipped with the app, false when added by the user.</summary>
    public bool IsBundled { get; }

    /// <summary>Shows a ' (user)' marker on user-added DBCs so they stand out from the bundled ones.</summary>
    public override string ToString() => IsBundled ? DisplayName : DisplayName + "  (user)";
}

/// <summary>
/// Catalogue of DBC files usable by the raw CAN decoder.
/// Two locations are scanned: the <see cref="BundledFolder"/> that ships with
/// the software, and the <see cref="UserFolder"/> where users can drop their own DBCs.
/// </summary>
public static class DbcLibrary
{
    /// <summary>DBCs bundled with the app.</summary>
    public static string BundledFolder => Defaults.BUNDLED_DBC_FOLDER_PATH;

    /// <summary>DBCs added by the user.</summary>
    public static string UserFolder => Defaults.USER_DBC_FOLDER_PATH;

    /// <summary>Entries found at the last <see cref="Refresh"/>.</summary>
    public static IReadOnlyList<DbcLibraryEntry> Entries
    {
        // Returns the whole list reference; Refresh swaps in a new list rather than editing this
        // one, so readers never see a partial scan.
        get { lock (_sync) return _entries; }
    }

    /// <summary>Creates the user folder and does the first scan. Call once at application start.</summary>
    public static void Initialize()
    {
        EnsureUserFolder();
        Refresh();
        var entries = Entries;
        AppLogger.LogInformation($"DBC library: {entries.Count(e => e.IsBundled)} bundled, {entries.Count(e => !e.IsBundled)} user file(s). Bundled='{BundledFolder}' User='{UserFolder}'");
    }

    /// <summary>Re-scans both folders.</summary>
    public static void Refresh()
    {
        List<DbcLibraryEntry> found = new();
        found.AddRange(Scan(BundledFolder, isBundled: true));
        found.AddRange(Scan(UserFolder, isBundled: false));

        // Bundled files come first, then priority folders by their index, then name ignoring case.
        found = found.OrderByDescending(e => e.IsBundled).ThenBy(e => PriorityRank(e.DisplayName)).ThenBy(e => e.DisplayName, StringComparer.OrdinalIgnoreCase).ToList();

        lock (_sync) _entries = found;
    }

    /// <summary>Creates the user DBC folder if it is missing.</summary>
    public static void EnsureUserFolder()
    {
        try { Directory.CreateDirectory(UserFolder); }
        catch (Exception ex) { AppLogger.LogWarning($"Could not create user DBC folder '{UserFolder}': {ex.Message}"); }
    }

    // =====================================================================
    // Scanning
    // =====================================================================

    private static IEnumerable<DbcLibraryEntry> Scan(string root, bool isBundled)
    {
        string[] files;
        try
        {
            if (!Directory.Exists(root))
                return Enumerable.Empty<DbcLibraryEntry>();
            // A scan error on either folder logs and yields no entries, so the other folder still
            // loads.
            files = Directory.GetFiles(root, "*.dbc", SearchOption.AllDirectories);
        }
        catch (Exception ex)
        {
            AppLogger.LogWarning($"Could not scan DBC folder '{root}': {ex.Message}");
            return Enumerable.Empty<DbcLibraryEntry>();
        }

        // Re-checks the extension, since the "*.dbc" pattern can also match longer extensions on
        // Windows.
        return files.Where(f => string.Equals(Path.GetExtension(f), ".dbc", StringComparison.OrdinalIgnoreCase)).Select(f => new DbcLibraryEntry(ToDisplayName(root, f), f, isBundled)).ToList();
    }

    /// <summary>
    /// Sort rank used to bubble known/important DBC folders up to the top of
    /// the dropdown. Folders matched here are ranked by their index in
    /// <see cref="PriorityFolders"/>; everything else falls to the
    /// alphabetical bucket below. Comparison is on the top-level display
    /// segment (the part before the first " / ").
    /// </summary>
    private static int PriorityRank(string displayName)
    {
        int slash = displayName.IndexOf(" / ", StringComparison.Ordinal);
        // Files directly in the root have no " / " and get an empty top folder, so they fall to
        // the unranked bucket.
        string topFolder = slash < 0 ? string.Empty : displayName.Substring(0, slash);
        int idx = Array.FindIndex(PriorityFolders, f => string.Equals(f, topFolder, StringComparison.OrdinalIgnoreCase));
        // Unmatched folders rank after every listed one.
        return idx >= 0 ? idx : PriorityFolders.Length;
    }

    private static string ToDisplayName(string root, string file)
    {
        string rel = Uri.UnescapeDataString(new Uri(Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(Path.GetFullPath(file))).ToString()).Replace('/', Path.DirectorySeparatorChar);
        // A file "a\b\X.dbc" under root shows as "a / b / X".
        return Path.Combine(Path.GetDirectoryName(rel) ?? string.Empty, Path.GetFileNameWithoutExtension(rel))
            .Replace(Path.DirectorySeparatorChar, '/').Replace(Path.AltDirectorySeparatorChar, '/').Replace("/", " / ");
    }

    /// <summary>Folders sorted to the top of the dropdown, in this order. Match is case-insensitive.</summary>
    private static readonly string[] PriorityFolders = { "MelneTor" };

    private static readonly object _sync = new();
    private static List<DbcLibraryEntry> _entries = new();
}
