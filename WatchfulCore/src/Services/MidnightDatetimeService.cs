/*
 * Polls the local clock every 30 seconds on a background task and publishes a
 * CurrentDayChangedEvent to the app event hub whenever the local date differs from the previous
 * check. The constructor seeds the baseline time, and Start launches the endless loop.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;

namespace WatchfulCore.Services;

public class MidnightDatetimeService
{
    private readonly TimeSpan interval = TimeSpan.FromSeconds(numberOfIntervalSeconds);
    private const int numberOfIntervalSeconds = 30;
    private DateTime lastDateTimeChecked;

    private readonly ILogger<MidnightDatetimeService> logger;
    private readonly AppEventHub appEventHub;

    public MidnightDatetimeService(ILogger<MidnightDatetimeService> logger,
        AppEventHub appEventHub)
    {
        this.logger = logger;
        this.appEventHub = appEventHub;

        lastDateTimeChecked = DateTime.Now;
        lastDateTimeChecked = DateTime.SpecifyKind(lastDateTimeChecked, DateTimeKind.Local);
    }

    public void Start()
    {
        logger.LogInformation("[MidnightDatetimeService]: Starting Service...");

        Task.Run(async () =>
        {
            while (true)
            {
                await Task.Delay(interval).ConfigureAwait(true);
                var now = DateTime.Now;

                // Dates are compared rather than times, so checks at 23:59:50 and then 00:00:20
                // publish once.
                if (DateOnly.FromDateTime(lastDateTimeChecked) != DateOnly.FromDateTime(now))
                {
                    logger.LogInformation("[MidnightDatetimeService]: New Datetime detected.");
                    await appEventHub.Events.Writer.WriteAsync(new CurrentDayChangedEvent(now)).ConfigureAwait(true);
                }

                // Updated on every pass, so each new day is reported only once.
                lastDateTimeChecked = now;
            }
        }).ConfigureAwait(true);
    }
}
