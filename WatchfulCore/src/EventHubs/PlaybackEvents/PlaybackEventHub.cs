/*
 * Defines the playback event, which carries a sequence of vessel history entries under a source
 * name, and the hub that delivers these events. The Data sequence is stored as the reference
 * passed in, so subscribers enumerate whatever the sender supplied.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;

namespace WatchfulCore.EventHubs.PlaybackEvents
{
    public record PlaybackEvent(string SourceName, IEnumerable<WatchfulModels.VesselHistory> Data) 
        : BaseDataEvent(SourceName)
    {
        public IEnumerable<WatchfulModels.VesselHistory> Data { get; init; } = Data;
    }

    public class PlaybackEventHub : BaseEventHub<PlaybackEvent>
    {
        public PlaybackEventHub(ILogger<PlaybackEventHub> logger) : base(logger)
        {
        }
    }
}
