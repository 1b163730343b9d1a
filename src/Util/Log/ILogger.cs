/*
 * Logging contract with five severities. Each severity offers four overloads: a plain message, a
 * format string with arguments, a single object and an object array.
 */
namespace EVLAZA.Util.Log;

public interface ILogger
{
    /// <summary>
    /// Current logging level, which can be changed at runtime through the setter.
    /// </summary>
    LogLevel LogLevel { get; set; }

    void LogCritical(string message);

    void LogCritical(string format, params object[] args);

    void LogCritical(object data);

    /// <summary>
    /// A string first argument binds to the format overload instead, so LogCritical("a", 1) goes
    /// there, while LogCritical(1, 2) comes here.
    /// </summary>
    void LogCritical(params object[] data);

    void LogError(string message);

    void LogError(string format, params object[] args);

    void LogError(object data);

    void LogError(params object[] data);

    void LogWarning(string message);

    void LogWarning(string format, params object[] args);

    void LogWarning(object data);

    void LogWarning(params object[] data);

    void LogInfo(string message);

    void LogInfo(string format, params object[] args);

    void LogInfo(object data);

    void LogInfo(params object[] data);

    void LogVerbose(string message);

    void LogVerbose(string format, params object[] args);

    void LogVerbose(object data);

    void LogVerbose(params object[] data);
}
