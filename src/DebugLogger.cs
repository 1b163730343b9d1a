/*
 * Sets up process-wide logging once, in AppLogger's static constructor. Static helpers stamp each
 * message with elapsed milliseconds, caller member, line and thread, then pass it to a
 * Microsoft.Extensions.Logging factory. The factory forwards to the debugger output and, when the
 * log folder can be created, to an asynchronous Serilog daily-rolling file sink under the common
 * application data folder. Every AppLogger logging call returns without writing in the Windows
 * Forms designer, while the factory is null, or after Shutdown has run. DebugLogger separately
 * keeps two editable tables: one maps a caller's source file name to a group, the other maps a
 * group to an on/off flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Serilog;

// ==============================================================================
// PUBLIC API WRAPPER
// ==============================================================================
public static class AppLogger
{
    /// <summary>
    /// Stays null in design mode. Otherwise the static constructor sets it to the file-plus-debug
    /// factory, or to a debug-only factory if setup throws. The logging methods check it for null
    /// before use.
    /// </summary>
    private static readonly ILoggerFactory? _factory = null;
    /// <summary>
    /// Started in the static constructor, so the millisecond stamps count from the first use of
    /// AppLogger rather than from process start.
    /// </summary>
    private static readonly System.Diagnostics.Stopwatch _applicationStopwatch;
    /// <summary>
    /// True when LicenseManager reports design time, that is, inside the Windows Forms designer. It
    /// disables setup, logging, Shutdown and GetLogDirectory.
    /// </summary>
    private static readonly bool _isDesignMode;

    /// <summary>
    /// Runs its body at most once, because _isShutdown is set before disposal; later logging calls
    /// see the flag and return before touching the disposed factory. Any exception while flushing
    /// is swallowed, so this never throws to the caller.
    /// </summary>
    public static void Shutdown()
    {
        if (_isDesignMode || _isShutdown) return;
        _isShutdown = true;

        try
        {
            // Disposing the factory flushes pending log events to disk.
            _factory?.Dispose();

            // Log.Logger was assigned the same Serilog instance in the static constructor.
            // CloseAndFlush closes it, drains the async wrapper's queue and resets the global
            // logger to a silent one.
            Serilog.Log.CloseAndFlush();
        }
        catch { }
    }

    // We use volatile so that the logging threads see the "True" value immediately 
    // once the main thread sets it.
    private static volatile bool _isShutdown = false;

    /// <summary>
    /// Runs once, on first access to any AppLogger member, including a first call to Shutdown or
    /// GetLogDirectory. The folder combines the assembly's company attribute (or a fixed fallback
    /// name when the attribute is absent) with the assembly name, giving
    /// CommonAppData\Company\App\Logs.
    /// </summary>
    static AppLogger()
    {
        _applicationStopwatch = System.Diagnostics.Stopwatch.StartNew();
        _isDesignMode = System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;

        if (_isDesignMode)
        {
            return;
        }

        try
        {
            // --- Log folder under the common application data folder ---
            var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            var companyName = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<System.Reflection.AssemblyCompanyAttribute>()?.Company ?? "YourCompanyName";

            var logFolder = Path.Combine(commonAppData, companyName, appName, "Logs");
            // CreateDirectory does nothing if the folder already exists. If it throws, for example
            // on access denied, the catch below installs the debug-only factory instead.
            Directory.CreateDirectory(logFolder);
            // ----------------------------------------------------------

            var logFilePath = Path.Combine(logFolder, $"log-.txt");

            // With RollingInterval.Day the sink inserts the date as yyyyMMdd between "log-" and
            // ".txt". With rollOnFileSizeLimit, a file that reaches 52,428,800 bytes (50 × 1024 ×
            // 1024) continues in a file with a _001, _002 suffix. The retention limit counts
            // files, not days, so several size rolls in one day shorten the kept history. The
            // logger-wide Debug minimum still drops Verbose events before they reach the sink.
            var serilogLogger = new Serilog.LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Async(a => a.File(
                    logFilePath,
                    // Logging level set to minimum to capture everything.
                    restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 50 * 1024 * 1024, // 50MB limit
                    buffered: false,
                    shared: false,
                    flushToDiskInterval: null,
                    rollingInterval: Serilog.RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 7    // Keep the last 7 files
                ))
                .CreateLogger();

            // Makes the static Serilog.Log API write to the same file sink.
            Serilog.Log.Logger = serilogLogger;

            // dispose: true hands ownership of serilogLogger to the factory, so disposing the
            // factory in Shutdown also disposes the Serilog logger.
            _factory = LoggerFactory.Create(builder =>
            {
                builder
                    .AddDebug()
                    .AddSerilog(serilogLogger, dispose: true);
            });
        }
        catch (Exception)
        {
            // Fallback in case of permission errors or file locks
            _factory = LoggerFactory.Create(builder => { builder.AddDebug(); });
        }
    }

    public static void LogInformation(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0)
    {
        if (_isDesignMode || _factory == null || _isShutdown) return;

        var currentThread = System.Threading.Thread.CurrentThread;
        string threadInfo = $"{(currentThread.Name != null ? $"{currentThread.Name}/{currentThread.ManagedThreadId}" : $"{currentThread.ManagedThreadId}")}";
        long timestamp = _applicationStopwatch.ElapsedMilliseconds;
        string className = System.IO.Path.GetFileNameWithoutExtension(file);

        try
        {
            var logger = _factory.CreateLogger(className);
            logger.LogInformation($"[{timestamp}ms][{memberName}:{lineNumber}][Thread:{threadInfo}] {message}");
        }
        catch { }
    }

    /// <summary>
    /// Same guards, category and prefix as LogInformation, written at Error level.
    /// </summary>
    public static void LogError(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0)
    {
        if (_isDesignMode || _factory == null || _isShutdown) return;

        var currentThread = System.Threading.Thread.CurrentThread;
        string threadInfo = $"{(currentThread.Name != null ? $"{currentThread.Name}/{currentThread.ManagedThreadId}" : $"{currentThread.ManagedThreadId}")}";
        long timestamp = _applicationStopwatch.ElapsedMilliseconds;
        string className = System.IO.Path.GetFileNameWithoutExtension(file);

        try
        {
            var logger = _factory.CreateLogger(className);
            logger.LogError($"[{timestamp}ms][{memberName}:{lineNumber}][Thread:{threadInfo}] {message}");
        }
        catch { }
    }

    /// <summary>
    /// Passes the exception to the logger, so the file template's {Exception} token prints its
    /// type, message and stack trace after the line. This overload's prefix has no thread part,
    /// e.g. "[1234ms][Save:88] message". message defaults to empty.
    /// </summary>
    public static void LogError(Exception ex, string message = "", [CallerMemberName] string memberName = "", [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0)
    {
        if (_isDesignMode || _factory == null || _isShutdown) return;

        long timestamp = _applicationStopwatch.ElapsedMilliseconds;
        string className = System.IO.Path.GetFileNameWithoutExtension(file);

        try
        {
            var logger = _factory.CreateLogger(className);
            logger.LogError(ex, $"[{timestamp}ms][{memberName}:{lineNumber}] {message}");
        }
        catch { }
    }

    /// <summary>
    /// Warning-level counterpart of LogInformation, with the same guards, category and prefix.
    /// </summary>
    public static void LogWarning(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0)
    {
        if (_isDesignMode || _factory == null || _isShutdown) return;

        var currentThread = System.Threading.Thread.CurrentThread;
        string threadInfo = $"{(currentThread.Name != null ? $"{currentThread.Name}/{currentThread.ManagedThreadId}" : $"{currentThread.ManagedThreadId}")}";
        long timestamp = _applicationStopwatch.ElapsedMilliseconds;
        string className = System.IO.Path.GetFileNameWithoutExtension(file);

        try
        {
            var logger = _factory.CreateLogger(className);
            logger.LogWarning($"[{timestamp}ms][{memberName}:{lineNumber}][Thread:{threadInfo}] {message}");
        }
        catch { }
    }

    /// <summary>
    /// Debug-level counterpart of LogInformation, with the same guards, category and prefix.
    /// </summary>
    public static void LogDebug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0)
    {
        if (_isDesignMode || _factory == null || _isShutdown) return;

        var currentThread = System.Threading.Thread.CurrentThread;
        string threadInfo = $"{(currentThread.Name != null ? $"{currentThread.Name}/{currentThread.ManagedThreadId}" : $"{currentThread.ManagedThreadId}")}";
        long timestamp = _applicationStopwatch.ElapsedMilliseconds;
        string className = System.IO.Path.GetFileNameWithoutExtension(file);

        try
        {
            var logger = _factory.CreateLogger(className);
            logger.LogDebug($"[{timestamp}ms][{memberName}:{lineNumber}][Thread:{threadInfo}] {message}");
        }
        catch { }
    }

    // Log directory retrieval
    public static string GetLogDirectory()
    {
        // Rebuilds the path with the same steps as the static constructor, so both must change
        // together. It does not create the folder, and it returns an empty string in design mode.
        if (_isDesignMode) return string.Empty;

        var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        var companyName = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<System.Reflection.AssemblyCompanyAttribute>()?.Company ?? "YourCompanyName";

        return Path.Combine(commonAppData, companyName, appName, "Logs");
    }

}

// ==============================================================================
// INTERNAL OLD LOGGER
// ==============================================================================
public static class DebugLogger
{
    /// <summary>
    /// Keys are source file names without extension, matched case-sensitively against the caller's
    /// file path. Two entries map to groups (IO and UIVD) that have no flag in enabledGroups, so
    /// those classes follow DefaultEnabled.
    /// </summary>
    private static Dictionary<string, string> classGroups = new Dictionary<string, string>
    {
        { "objWiredInput", "IOWiredInputs" },
        { "objAnalogInput", "IO" },

        { "objCANReceiver", "CAN" },
        { "objCANSender", "CAN" },

        { "objWebInterface", "WebUI" },

        { "cnVisualDesigner", "UIVD" }
    };

    /// <summary>
    /// Per-group switches. A group missing from this table is treated as DefaultEnabled.
    /// </summary>
    private static Dictionary<string, bool> enabledGroups = new Dictionary<string, bool>
    {
        { "IOWiredInputs", false },
        { "CAN", true },
        { "WebUI", true }
    };

    /// <summary>
    /// Applies to callers whose file is not in classGroups and to groups with no entry in
    /// enabledGroups.
    /// </summary>
    public static bool DefaultEnabled = true;

    /// <summary>
    /// Resolves the caller's group and enabled state from the two tables. For example, a call from
    /// objWiredInput.cs maps to IOWiredInputs, which is off. A call from objAnalogInput.cs maps to
    /// IO, which has no flag, so it takes DefaultEnabled (true unless changed).
    /// </summary>
    public static void Log(string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
    {
        // 1. Resolve Class Name from File Path (e.g., "C:\...\objWiredInput.cs" -> "objWiredInput")
        string className = Path.GetFileNameWithoutExtension(filePath);

        // 2. Find the Group for this Class
        string groupName;
        if (!classGroups.TryGetValue(className, out groupName))
        {
            groupName = "Default"; // Fallback for unmapped classes
        }

        // 3. Check if Group is Enabled
        bool isEnabled;
        if (groupName == "Default")
        {
            isEnabled = DefaultEnabled;
        }
        else if (!enabledGroups.TryGetValue(groupName, out isEnabled))
        {
            isEnabled = DefaultEnabled; // Fallback if group state is missing
        }
    }

    // Helper methods
    public static void SetGroupLogging(string groupName, bool enable) { enabledGroups[groupName] = enable; }
    /// <summary>
    /// Both helpers add or overwrite an entry. A class can be moved between groups, and a group can
    /// be switched on or off without being listed beforehand.
    /// </summary>
    public static void AssignClassToGroup(string className, string groupName) { classGroups[className] = groupName; }
}
