/*
 * Implements ILogger by sending entries at or above a settable level to a shared ObservableLog
 * through the application's dispatcher. Log queues the work, and LogOnMainThread formats the text
 * and can append the exception.
 */
using Microsoft.Extensions.Logging;

namespace WatchfulAppMaui.Logging
{
    public class ObservableLogger : ILogger
    {
        private ObservableLog observableLog;

        public LogLevel LogLevel { get; set; } = LogLevel.Information;
        public bool AppendException { get; set; } = true;

        public ObservableLogger(ObservableLog observableLog)
        {
            this.observableLog = observableLog;
        }

        IDisposable ILogger.BeginScope<TState>(TState state)
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel >= LogLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel >= LogLevel)
            {
                try
                {
                    // Dispatching runs the write on the UI thread; with no current application the
                    // entry is silently dropped, and a TaskCanceledException raised while
                    // dispatching is swallowed.
                    Application.Current?.Dispatcher.Dispatch(() =>
                    {
                        LogOnMainThread(logLevel, state, exception, formatter);
                    });
                }
                catch (TaskCanceledException) { }
            }
        }

        private void LogOnMainThread<TState>(LogLevel logLevel, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var message = formatter(state, exception);
            // The exception is appended through its ToString, so the message gains its type,
            // message and stack trace on a new line.
            if (AppendException && exception is not null)
            {
                message += $"{Environment.NewLine}{exception}";
            }

            observableLog.AddMessage(logLevel, message);
        }
    }
}
