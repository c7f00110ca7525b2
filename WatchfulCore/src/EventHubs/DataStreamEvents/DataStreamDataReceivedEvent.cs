/*
 * Defines the root event record, which carries a source name, and the hub that delivers it and its
 * derived records to subscribers.
 */
using Microsoft.Extensions.Logging;

namespace WatchfulCore.EventHubs.DataStreamEvents
{
    public record DataStreamDataReceivedEvent(string SourceName)
    {
        public string SourceName { get; init;} = SourceName;
    }

    public class DataStreamEventHub : BaseEventHub<DataStreamDataReceivedEvent>
    {

        public DataStreamEventHub(ILogger<DataStreamEventHub> logger) : base(logger) { }
    }
}
