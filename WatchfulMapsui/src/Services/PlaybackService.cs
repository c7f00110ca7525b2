/*
 * Replays vessel history. SetInterval fixes a ten-minute window ending now. SetSelectedTime then
 * picks a moment inside that window and publishes each vessel's latest record before that moment
 * on the playback event hub.
 */
using Mapsui.Layers;
using WatchfulCore.EventHubs.PlaybackEvents;
using WatchfulLocalSqliteDatabase;
using WatchfulModels;

namespace WatchfulMapsui.Services;
public class PlaybackService
{
  private DateTime _to = new();
  private DateTime _from = new();
  private TimeSpan _duration = new();
  private DateTime _selectedTime = new();
  private readonly TimeSpan _graceTime = new(0, 10, 0); //10 minute
  private readonly PlaybackEventHub _eventHub;
  private readonly LocalSqliteDbContext _dbContext;

  public PlaybackService(PlaybackEventHub eventHub, LocalSqliteDbContext dbContext)
  {
    _eventHub = eventHub;
    _dbContext = dbContext;
  }
  public void SetInterval()
  {
    _duration = new TimeSpan(0, 10, 0); //10 minute
    _to = DateTime.UtcNow;
    _from = _to.Subtract(_duration);
  }

  /// <summary>
  /// Proportion runs from 0 to 1000, so in the ten-minute window 500 gives the window start plus
  /// five minutes. Nothing happens until SetInterval has run.
  /// </summary>
  public void SetSelectedTime(double proportion)
  {
    if (_to == DateTime.MinValue)
      return;
    if (_from == DateTime.MinValue)
      return;
    if (_duration == TimeSpan.Zero)
      return;

    _selectedTime = _from.Add(_duration * proportion / 1000);

    // Keeps records up to ten minutes older than the window start. For each MMSI it then picks the
    // newest record before the selected time, and drops MMSIs that have none.
    var i = _dbContext.VesselHistory?
      .Where(x => x.ModifiedDate.Ticks > (_from - _graceTime).Ticks)?
      .GroupBy(x => x.MMSI)?.Select(g => g.OrderByDescending(v => v.ModifiedDate).FirstOrDefault(v => v.ModifiedDate.Ticks < _selectedTime.Ticks))
      .Where(i => i != null);
    if (i != null)
      _eventHub.Events.Writer.WriteAsync(new PlaybackEvent("Playback", i));
  }
}
