using Microsoft.Extensions.Logging;
using WatchfulCore.DataInput.Stream.Simulator;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulModels.Connections;
using NmeaSimulator = WatchfulCore.DataInput.Stream.Simulator.Simulator;

namespace WatchfulCore.DataInput.Stream
{
    /// <summary>
    /// Feeds simulated sentences on a fixed interval. There is no connection, so no status changes
    /// are raised.
    /// </summary>
    public class SimulatorStreamReader : DataStreamReader
    {
        private readonly OwnVesselService ownVesselService;
        internal const uint secondsBetweenUpdates = 10;

        public SimulatorStreamReader(ILogger logger, AppEventHub appEventHub, OwnVesselService ownVesselService)
            : base(logger, appEventHub, new SimulatorStreamConnection(), false)
        {
            this.ownVesselService = ownVesselService;
        }

        /// <summary>
        /// ReadDataAsync never connects, so these members are not used.
        /// </summary>
        protected override Task ConnectAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        protected override Task ReconnectAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs until the token cancels the delay, which surfaces as OperationCanceledException.
        /// </summary>
        public override async Task ReadDataAsync(Action<string[]> dataReceivedCallback, CancellationToken cancellationToken)
        {
            while (true)
            {
                string[] sentences = GetSentences();
                dataReceivedCallback(sentences);

                await Task.Delay(TimeSpan.FromSeconds(secondsBetweenUpdates), cancellationToken);
            }
        }

        public override void Dispose(bool disposing)
        {
        }

        private string[] GetSentences()
        {
            // Seeds vessels on the first call, or when the set has been emptied. The own-vessel
            // service is then stopped before it is restarted with the new vessel's id.
            if (StaticStateSimulator.Vessels.IsEmpty)
            {
                uint vesselId = NmeaSimulator.CreateVessels();
                ownVesselService.Stop();
                ownVesselService.Start(vesselId);
            }

            return NmeaSimulator.DataStreamSource();
        }
    }
}
