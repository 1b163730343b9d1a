/*
 * Holds one lazily created shared repository that hands out named loggers, creating each on first
 * request with the repository's current level. Setting LogLevel updates every logger created so
 * far, and loggers created later start from the stored value.
 */
using EVLAZA.Util.Log.Trace;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace EVLAZA.Util.Log
{
    public class LogRepository
    {
        #region singleton

        private static object syncRoot = new Object();
        private static volatile LogRepository instance;

        private ConcurrentDictionary<string, ILogger> Loggers { get; set; }

        private LogRepository()
        {
            Loggers = new();
        }

        public static LogRepository Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked read see a
                // completed instance, and the second check inside the lock stops two threads from
                // each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new LogRepository();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        private LogLevel logLevel;
        public LogLevel LogLevel
        {
            get
            {
                return logLevel;
            }
            set
            {
                logLevel = value;
                foreach(var logger in Loggers)
                {
                    logger.Value.LogLevel = value;
                }
            }
        }

        /// <summary>
        /// Names are matched case-sensitively by the dictionary's default comparer.
        /// </summary>
        public ILogger this[string name]
        {
            get
            {
                if (Loggers.TryGetValue(name, out var logger))
                {
                    return logger;
                }
                else
                {
                    logger = new TraceSourceLogger(name, LogLevel);
                    Loggers.TryAdd(name, logger);
                    return logger;
                }
            }
        }
    }
}
