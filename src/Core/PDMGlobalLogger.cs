/*
 * Writes the current values of attached objects' outputs as delimited text rows to a file, through
 * one shared instance. The caller sets a path, attaches objects and picks a separator, then starts
 * logging, which opens the file and writes a header with one column per output. Each
 * LogCurrentValues call appends one row of elapsed seconds and output values. A one second timer
 * flushes the writer, and stopping flushes and closes it.
 */
using EVLAZA.PDMObjects;
using System.Globalization;
using System.IO;
using System.Text;

namespace EVLAZA.Core
{
    internal class PDMGlobalLogger
    {
        private static readonly Lazy<PDMGlobalLogger> _instance = new(() => new PDMGlobalLogger());
        public static PDMGlobalLogger Instance => _instance.Value;

        private readonly object _lock = new();

        // Logging state
        private string _filePath;
        private bool _isLogging;
        private StreamWriter _writer;
        private System.Timers.Timer _flushTimer;
        private DateTime _startTime;

        // Attached objects
        private List<PDMobjBaseClass> _attachedObjects = new();

        // Separator
        private char _separator = ',';

        private PDMGlobalLogger()
        {
        }

        /// <summary>
        /// Configure file path (call before starting)
        /// </summary>
        public void Configure(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Start logging
        /// </summary>
        public void StartLogging()
        {
            if (_isLogging || string.IsNullOrWhiteSpace(_filePath))
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            // Passing false overwrites any existing file at the path rather than appending to it.
            _writer = new StreamWriter(_filePath, false, Encoding.UTF8);

            // Write header
            _writer.WriteLine(BuildHeader());

            _isLogging = true;

            // Start auto-flush timer (every second)
            _flushTimer = new System.Timers.Timer(1000);
            // Elapsed runs on a thread pool thread, so it takes the lock and tolerates a writer
            // that StopLogging has already set to null.
            _flushTimer.Elapsed += (s, e) =>
            {
                lock (_lock) { _writer?.Flush(); }
            };
            _flushTimer.Start();
            _startTime = DateTime.Now;
        }

        /// <summary>
        /// Stop logging
        /// </summary>
        public void StopLogging()
        {
            if (!_isLogging) return;
            // The timer is stopped before the writer is closed, and closing happens under the lock
            // so that a flush already in progress finishes first.
            _flushTimer?.Stop();
            _flushTimer?.Dispose();
            _flushTimer = null;


            lock (_lock)
            {
                _writer?.Flush();
                _writer?.Dispose();
                _writer = null;
            }

            _isLogging = false;
        }

        public void SetSeparator(char separator)
        {
            // The header is written with the separator in force at start, so a change while
            // logging is refused; it applies from the next log.
            if (_isLogging) return;
            _separator = separator;
        }

        /// <summary>
        /// Attach PDM objects to log
        /// </summary>
        public void AttachObjects(IEnumerable<PDMobjBaseClass> objects)
        {
            lock (_lock)
            {
                _attachedObjects = objects.ToList();
            }
        }
        public char CurrentSeparator => _separator;
        public bool IsLogging => _isLogging;

        /// <summary>
        /// Log the current values of all attached outputs
        /// </summary>
        public void LogCurrentValues()
        {
            if (!_isLogging || _writer == null) return;

            // Elapsed time since StartLogging, so 2.5 seconds gives "2.5000"; the invariant
            // culture keeps a period as the decimal mark so it cannot clash with a comma
            // separator.
            string relativeTime = (DateTime.Now - _startTime).TotalSeconds.ToString("F4", CultureInfo.InvariantCulture);
            var values = new List<string> { relativeTime };


            lock (_lock)
            {
                foreach (var obj in _attachedObjects)
                {
                    // Objects without output links add no value, matching the same skip in
                    // BuildHeader so row values line up with header names.
                    if (obj.OutputLinks == null) continue;

                    foreach (var output in obj.OutputLinks)
                    {
                        float value = obj.GetOutputValue(output.OutputLinkID);
                        // Two decimals are kept, so 3.14159 is written as "3.14".
                        values.Add(value.ToString("F2", CultureInfo.InvariantCulture));
                    }
                }
                _writer.WriteLine(string.Join(_separator.ToString(), values));
            }
        }

        private string BuildHeader()
        {
            var headers = new List<string> { "Timestamp" };

            foreach (var obj in _attachedObjects)
            {
                if (obj.OutputLinks == null) continue;

                foreach (var output in obj.OutputLinks)
                {
                    // Each column is named as object name, colon, output link name, in the same
                    // order LogCurrentValues reads the values.
                    headers.Add($"{obj.Name}:{output.OutputLinkName}");
                }
            }

            return string.Join(_separator.ToString(), headers);
        }
    }


}
