/*
 * Implements a leveled logger that prefixes every message with its category in brackets and passes
 * it to AppLogger. Each level has four overloads: a plain message, a format string with arguments,
 * a single object and an object array. Each level's overloads share one level check and one Format
 * helper.
 */
using System.Diagnostics;
using System.Linq;

namespace EVLAZA.Util.Log.Trace
{
    internal class TraceSourceLogger : ILogger
    {
        private readonly string _category;

        /// <summary>
        /// Compared against each method's own level with &gt;=, so the numeric order of the
        /// LogLevel members decides which messages a given setting lets through.
        /// </summary>
        public virtual LogLevel LogLevel { get; set; }

        internal TraceSourceLogger(string sourceName, LogLevel level)
        {
            _category = sourceName;
            LogLevel = level;
        }

        /// <summary>
        /// Example: category Net and message up give [Net] up.
        /// </summary>
        private string Format(string message) => $"[{_category}] {message}";

        private string Format(string format, params object[] args)
        {
            // A format string that does not match its arguments makes string.Format throw, and the
            // catch returns the raw format instead. Example: {0} of {1} with one argument yields
            // [cat] {0} of {1}.
            try
            {
                return $"[{_category}] {string.Format(format, args)}";
            }
            catch
            {
                return $"[{_category}] {format}";
            }
        }

        /// <summary>
        /// A null object prints as an empty string after the prefix.
        /// </summary>
        private string Format(object data) => $"[{_category}] {data}";

        /// <summary>
        /// Items are joined with a comma and a space: the array a, 1 gives [cat] a, 1.
        /// </summary>
        private string Format(object[] data) => $"[{_category}] {string.Join(", ", data)}";

        /// <summary>
        /// Critical messages pass no level check and are written as errors, so they appear whatever
        /// LogLevel is set.
        /// </summary>
        public virtual void LogCritical(string message)
        {
            AppLogger.LogError(Format(message));
        }

        /// <summary>
        /// This still formats through the shared helper, so a mismatched format degrades to the raw
        /// text rather than throwing.
        /// </summary>
        public virtual void LogCritical(string format, params object[] args)
        {
            AppLogger.LogError(Format(format, args));
        }

        public virtual void LogCritical(object data)
        {
            AppLogger.LogError(Format(data));
        }

        public virtual void LogCritical(params object[] data)
        {
            AppLogger.LogError(Format(data));
        }

        public virtual void LogError(string message)
        {
            // Error messages go out when LogLevel is at least Error; the other three Error
            // overloads apply the same check.
            if (LogLevel >= LogLevel.Error)
            {
                AppLogger.LogError(Format(message));
            }
        }

        public virtual void LogError(string format, params object[] args)
        {
            if (LogLevel >= LogLevel.Error)
            {
                AppLogger.LogError(Format(format, args));
            }
        }

        public virtual void LogError(object data)
        {
            if (LogLevel >= LogLevel.Error)
            {
                AppLogger.LogError(Format(data));
            }
        }

        public virtual void LogError(params object[] data)
        {
            if (LogLevel >= LogLevel.Error)
            {
                AppLogger.LogError(Format(data));
            }
        }

        public virtual void LogWarning(string message)
        {
            // Warnings go to AppLogger.LogWarning under the same >= rule.
            if (LogLevel >= LogLevel.Warning)
            {
                AppLogger.LogWarning(Format(message));
            }
        }

        public virtual void LogWarning(string format, params object[] args)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                AppLogger.LogWarning(Format(format, args));
            }
        }

        public virtual void LogWarning(object data)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                AppLogger.LogWarning(Format(data));
            }
        }

        public virtual void LogWarning(params object[] data)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                AppLogger.LogWarning(Format(data));
            }
        }

        public virtual void LogInfo(string message)
        {
            // Info messages are written through AppLogger.LogInformation.
            if (LogLevel >= LogLevel.Info)
            {
                AppLogger.LogInformation(Format(message));
            }
        }

        public virtual void LogInfo(string format, params object[] args)
        {
            if (LogLevel >= LogLevel.Info)
            {
                AppLogger.LogInformation(Format(format, args));
            }
        }

        public virtual void LogInfo(object data)
        {
            if (LogLevel >= LogLevel.Info)
            {
                AppLogger.LogInformation(Format(data));
            }
        }

        public virtual void LogInfo(params object[] data)
        {
            if (LogLevel >= LogLevel.Info)
            {
                AppLogger.LogInformation(Format(data));
            }
        }

        /// <summary>
        /// Verbose output is gated on Verbose and written as debug entries.
        /// </summary>
        public virtual void LogVerbose(string message)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                AppLogger.LogDebug(Format(message));
            }
        }

        public virtual void LogVerbose(string format, params object[] args)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                AppLogger.LogDebug(Format(format, args));
            }
        }

        public virtual void LogVerbose(object data)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                AppLogger.LogDebug(Format(data));
            }
        }

        public virtual void LogVerbose(params object[] data)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                AppLogger.LogDebug(Format(data));
            }
        }
    }
}
