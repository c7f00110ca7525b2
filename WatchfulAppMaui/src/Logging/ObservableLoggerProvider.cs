/*
 * Hands out one ObservableLogger per category name, cached in a concurrent dictionary, and every
 * logger writes to the same ObservableLog; Dispose empties the cache.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace WatchfulAppMaui.Logging
{
    public class ObservableLoggerProvider : ILoggerProvider
    {
        private ObservableLog observableLog;
        private readonly ConcurrentDictionary<string, ObservableLogger> _loggers = new ConcurrentDictionary<string, ObservableLogger>();

        public ObservableLoggerProvider(ObservableLog observableLog)
        {
            this.observableLog = observableLog;
        }

        public ILogger CreateLogger(string categoryName)
        {
            // A repeated category name gets back the cached logger, so a level set on it still
            // applies the next time that category is requested.
            return _loggers.GetOrAdd(categoryName, name => new ObservableLogger(observableLog));
        }

        public void Dispose()
        {
            _loggers.Clear();
        }
    }
}
