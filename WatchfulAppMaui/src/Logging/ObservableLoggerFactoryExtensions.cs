/*
 * Registers ObservableLoggerProvider as a singleton ILoggerProvider, so the logging system builds
 * its loggers from it, and returns the builder so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace WatchfulAppMaui.Logging
{
    public static class ObservableLoggerFactoryExtensions
    {
        public static ILoggingBuilder AddObservableLogger(this ILoggingBuilder builder)
        {
            builder.Services.AddSingleton<ILoggerProvider, ObservableLoggerProvider>();

            return builder;
        }
    }
}
