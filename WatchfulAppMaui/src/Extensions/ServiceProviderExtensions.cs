/*
 * Forwards Mapsui's own log output into the app's Microsoft.Extensions.Logging pipeline. Each
 * message is tagged with a fixed prefix, and each Mapsui level is mapped to the matching ILogger
 * method.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using WatchfulModels.Loggers;
using Mapsui.Logging;

namespace WatchfulAppMaui.Extensions;

/// <summary>
/// Extension methods for IServiceProvider.
/// </summary>

public static class ServiceProviderExtensions
{

    /// <summary>
    /// Attaches the Mapsui Logging to the service provider.
    /// </summary>
    /// <param name="serviceProvider">The service provider.</param>
    public static void AttachMapsuiLogging(this IServiceProvider serviceProvider)
    {
        // Resolved once, before subscribing. GetRequiredService throws if no such logger is
        // registered, and in that case the delegate is never attached.
        ILogger<DefaultLoggerCategory> logger = serviceProvider.GetRequiredService<ILogger<DefaultLoggerCategory>>(); 

        const string mapsuiPrefix = "[Mapsui]";

        // Adds to a static delegate, so calling this method again attaches a second forwarder and
        // every message is logged twice. Levels not listed in the switch are dropped.
        Logger.LogDelegate += (level, message, ex) =>
        {
            switch (level)
            {
                case Mapsui.Logging.LogLevel.Error:
                    logger.LogError(ex, $"{mapsuiPrefix} {message}");
                    break;
                case Mapsui.Logging.LogLevel.Warning:
                    logger.LogWarning(ex, $"{mapsuiPrefix} {message}");
                    break;
                case Mapsui.Logging.LogLevel.Information:
                    logger.LogInformation(ex, $"{mapsuiPrefix} {message}");
                    break;
                case Mapsui.Logging.LogLevel.Debug:
                    logger.LogDebug(ex, $"{mapsuiPrefix} {message}");
                    break;
                case Mapsui.Logging.LogLevel.Trace:
                    logger.LogTrace(ex, $"{mapsuiPrefix} {message}");
                    break;
            }
        };
    }
}
