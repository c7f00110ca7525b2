/*
 * Runs a background consumer that takes received stream data from an unbounded channel, drops
 * entries that are null or fail the checksum check, parses the rest into NMEA objects and posts
 * them to the data stream event hub. ReadConnectionAsync marks one connection as watched. While it
 * runs, the consumer keeps that connection's latest raw sentences in ConnectionBeingReadData, and
 * the method hands a snapshot to its callback once a second until cancelled. The two share
 * connectionBeingRead and the queue across threads, and the queue is emptied whenever nothing is
 * watched.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Threading.Channels;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA;
using WatchfulModels.Connections;
using WatchfulModels.Utilities;

namespace WatchfulCore.DataInput
{
    public class StreamDataProcessor
    {
        public Channel<DataInput.Stream.StreamDataReceived> StreamDataChannel { get; } = Channel.CreateUnbounded<DataInput.Stream.StreamDataReceived>();
        public ConcurrentQueue<string> ConnectionBeingReadData { get; } = new ConcurrentQueue<string>();
        private IStreamConnection? connectionBeingRead;
        private readonly ILogger logger;
        private readonly DataStreamEventHub eventHub;

        /// <summary>
        /// After each enqueue the oldest item is dropped once the count passes this value: the
        /// sixth sentence makes the count 6, one is dequeued, and 5 remain.
        /// </summary>
        private uint queueMax = 5;

        public StreamDataProcessor(ILogger<StreamDataProcessor> logger, DataStreamEventHub eventHub)
        {
            this.logger = logger;
            this.eventHub = eventHub;
        }

        public async Task ReadConnectionAsync(IStreamConnection connectionToRead, Action<string[]> dataReadCallback, CancellationToken cancellationToken)
        {
            connectionBeingRead = connectionToRead;
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // The snapshot is passed before the first delay, so the callback fires at
                    // once, possibly with an empty array.
                    dataReadCallback.Invoke(ConnectionBeingReadData.ToArray());
                    // Cancellation makes Task.Delay throw, and the finally block still clears the
                    // queue and the watched connection before the exception reaches the caller.
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                }
            }
            finally
            {
                ConnectionBeingReadData.Clear();
                connectionBeingRead = null;
            }
        }

        public void Start()
        {
            logger.LogInformation("[StreamDataProcessor] - Starting...");
            // Fire-and-forget: ReadAllAsync has no token, so the loop ends only when the channel's
            // writer completes.
            _ = Task.Run(async () =>
               {
                   await foreach (var eventArg in StreamDataChannel.Reader.ReadAllAsync())
                   {
                       if (eventArg is null ||
                           !ValidationsHelper.IsChecksumCorrect(eventArg.Data))
                       {
                           continue;
                       }

                       var nmeaObject = NmeaObject.Parse(eventArg.Data, eventArg.Connection, logger);
                       if (nmeaObject is not null)
                           eventHub.Events.Writer.TryWrite(nmeaObject);

                       if (connectionBeingRead is not null &&
                           connectionBeingRead.Connection == eventArg.Connection)
                       {

                           ConnectionBeingReadData.Enqueue(eventArg.Data);
                           if (ConnectionBeingReadData.Count > queueMax)
                               ConnectionBeingReadData.TryDequeue(out _);
                       }
                       else if (connectionBeingRead is null && ConnectionBeingReadData.Count > 0)
                       {
                           ConnectionBeingReadData.Clear();
                       }
                   }
               });
        }
    }
}
