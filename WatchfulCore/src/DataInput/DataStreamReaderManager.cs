/*
 * Keeps one reader per connection key in a concurrent map, each paired with a cancellation source,
 * and pushes every item those readers yield into the stream data processor's channel, tagged with
 * the connection key. Start either launches the simulator or loads the saved TCP and serial
 * connections, registers each one with TryAddReader and then runs StartReadingAsync on a
 * background task. Adding, removing and renaming a reader also save or delete the matching
 * repository row, and adding or removing also posts an event to the app event hub. StopReading
 * cancels the current source and stores a new one so the same reader can be read again later.
 */
using System.Collections.Concurrent;
using Mapsui;
using Microsoft.Extensions.Logging;
using WatchfulCore.DataInput.Stream;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Connections;

namespace WatchfulCore.DataInput;

public class DataStreamReaderManager : IDisposable
{
    /// <summary>
    /// The built-in simulator replaces the saved connections when WATCHFUL_SIMULATOR is "true".
    /// </summary>
    private bool useSimulator = Environment.GetEnvironmentVariable("WATCHFUL_SIMULATOR") == "true";
    private const uint secondsBeforeStarting = 5;
    private readonly ILogger<DataStreamReaderManager> logger;
    private readonly AppEventHub appEventHub;
    private readonly OwnVesselService ownVesselService;
    private readonly LocalTcpSocketConnectionRepository tcpSocketConnectionRepository;
    private readonly LocalSerialPortConnectionRepository serialPortConnectionRepository;
    private readonly StreamDataProcessor streamDataProcessor;
    /// <summary>
    /// Keyed by the connection string; the source in each tuple is the one whose token the running
    /// read for that key was given.
    /// </summary>
    private readonly ConcurrentDictionary<string, (DataStreamReader Reader, CancellationTokenSource Token)> readers = new();

    public DataStreamReaderManager(ILogger<DataStreamReaderManager> logger,
                                   AppEventHub appEventHub,
                                   OwnVesselService ownVesselService,
                                   LocalTcpSocketConnectionRepository tcpSocketConnectionRepository,
                                   LocalSerialPortConnectionRepository serialPortConnectionRepository,
                                   StreamDataProcessor streamDataProcessor)
    {
        this.logger = logger;
        this.appEventHub = appEventHub;
        this.ownVesselService = ownVesselService;
        this.tcpSocketConnectionRepository = tcpSocketConnectionRepository;
        this.serialPortConnectionRepository = serialPortConnectionRepository;
        this.streamDataProcessor = streamDataProcessor;
    }

    /// <summary>
    /// Returns false with no side effects when the key is already registered. Otherwise it
    /// publishes the added event, stores the reader with a fresh source and persists the
    /// connection. It does not start reading; Start calls StartReadingAsync afterwards.
    /// </summary>
    public bool TryAddReader(DataStreamReader reader)
    {
        if (readers.ContainsKey(reader.StreamConnection.Connection))
            return false;

        appEventHub.Events.Writer.TryWrite(new DataStreamReaderAddedEvent(reader));

        var cancellationTokenSource = new CancellationTokenSource();
        readers[reader.StreamConnection.Connection] = (reader, cancellationTokenSource);
        // Two separate type checks, so a connection that is neither TCP nor serial stays
        // registered in memory but is not saved.
        if (reader.StreamConnection is TcpSocketConnection tcpSocketConnection)
            tcpSocketConnectionRepository.Save(tcpSocketConnection);
        if (reader.StreamConnection is SerialPortConnection serialPortConnection)
            serialPortConnectionRepository.Save(serialPortConnection);

        return true;
    }

    /// <summary>
    /// Handles three cases. A registered key reads with that entry's token until StopReading,
    /// RemoveReader or Dispose cancels it. An unregistered key with readingOnly and a token gets a
    /// throwaway reader that stops on the caller's token. Any other call returns without reading.
    /// </summary>
    public async Task StartReadingAsync(IStreamConnection streamConnection, bool readingOnly = false, CancellationToken? readingOnlyCancellationToken = null)
    {
        if (readers.TryGetValue(streamConnection.Connection, out var value))
        {
            // A reading-only request for a key that already has a reader returns at once, so no
            // second reader is opened on the same connection.
            if (readingOnly && readingOnlyCancellationToken.HasValue)
                return;

            var reader = value.Reader;
            var cancellationTokenSource = value.Token;
            // The token is captured once. After StopReading swaps in a new source, this loop keeps
            // the old, cancelled token and ends, and a later call picks up the new one.
            var cancellationToken = cancellationTokenSource.Token;

            await reader.ReadDataAsync(async dataArray =>
            {
                foreach (var item in dataArray)
                {
                    // Cancellation is checked between items, so the rest of a batch is dropped as
                    // soon as it is seen.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    await streamDataProcessor.StreamDataChannel.Writer.WriteAsync(new StreamDataReceived(streamConnection.Connection, item), cancellationToken);
                }
            }, cancellationToken);
        }
        // If we enter here, we want to only read and not doing anything else
        else if (readingOnly && readingOnlyCancellationToken.HasValue)
        {
            DataStreamReader reader;
            // Only TCP and serial connections get a throwaway reader; any other type returns
            // without reading.
            if (streamConnection is TcpSocketConnection tcpSocketConnection)
                reader = new TcpSocketReader(logger, appEventHub, tcpSocketConnection, true);
            else if (streamConnection is SerialPortConnection serialPortConnection)
                reader = new SerialPortReader(logger, appEventHub, serialPortConnection, true);
            else
                return;

            // The finally block disposes the throwaway reader on every exit, including an
            // exception thrown by the read.
            try
            {
                await reader.ReadDataAsync(async dataArray =>
                {
                    foreach (var item in dataArray)
                    {
                        if (readingOnlyCancellationToken.Value.IsCancellationRequested)
                        {
                            // The throwaway reader is disposed here when cancellation is seen
                            // between items, and again once the read ends.
                            reader.Dispose();
                            return;
                        }

                        await streamDataProcessor.StreamDataChannel.Writer.WriteAsync(new StreamDataReceived(streamConnection.Connection, item), readingOnlyCancellationToken.Value);
                    }
                }, readingOnlyCancellationToken.Value);
            }
            finally
            {
                reader.Dispose();
            }
        }
    }

    /// <summary>
    /// Runs outside the readers map, so the simulator never appears in FetchConnections or
    /// FetchReaders, and nothing here cancels its local source. Its items are tagged with the key
    /// "Simulator".
    /// </summary>
    public async Task StartReadingSimulatorAsync(SimulatorStreamReader simulatorStreamReader)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = cancellationTokenSource.Token;

        await simulatorStreamReader.ReadDataAsync(async dataArray =>
        {
            foreach (var item in dataArray)
                await streamDataProcessor.StreamDataChannel.Writer.WriteAsync(new StreamDataReceived("Simulator", item), cancellationToken);
        }, cancellationToken);
    }

    /// <summary>
    /// Stops reading but keeps the reader registered. The source is renewed, so a later read of
    /// this connection starts with a fresh token.
    /// </summary>
    public void StopReading(IStreamConnection streamConnection)
    {
        if (readers.TryGetValue(streamConnection.Connection, out var value))
        {
            value.Token.Cancel();
            // TryUpdate compares against the tuple just read, so if another thread replaced or
            // removed the entry in between, the swap is skipped. An unregistered connection is
            // ignored.
            readers.TryUpdate(streamConnection.Connection, (value.Reader, new CancellationTokenSource()), value);
        }
    }

    /// <summary>
    /// The entry is removed from the map first, so a concurrent second call finds nothing. It then
    /// announces the removal, stops the read, disposes the reader and deletes the saved connection.
    /// An unknown key does nothing.
    /// </summary>
    public void RemoveReader(IStreamConnection streamConnection)
    {
        if (readers.TryRemove(streamConnection.Connection, out var value))
        {
            appEventHub.Events.Writer.TryWrite(new DataStreamReaderRemovedEvent(value.Reader));
            value.Token.Cancel();
            value.Reader.Dispose();
            if (streamConnection is TcpSocketConnection tcpSocketConnection)
                tcpSocketConnectionRepository.Remove(tcpSocketConnection);
            if (streamConnection is SerialPortConnection serialConnection)
                serialPortConnectionRepository.Remove(serialConnection);
        }
    }

    /// <summary>
    /// Edits the description on the registered reader's own connection object rather than on the
    /// argument, then saves that object. Returns false when the key is not registered.
    /// </summary>
    public bool UpdateDescription(IStreamConnection streamConnection, string description)
    {
        if (!readers.ContainsKey(streamConnection.Connection))
            return false;

        readers[streamConnection.Connection].Reader.StreamConnection.Description = description;
        if (readers[streamConnection.Connection].Reader.StreamConnection is TcpSocketConnection tcpSocketConnection)
            tcpSocketConnectionRepository.Save(tcpSocketConnection);
        if (readers[streamConnection.Connection].Reader.StreamConnection is SerialPortConnection serialConnection)
            serialPortConnectionRepository.Save(serialConnection);
        return true;
    }

    /// <summary>
    /// ToList takes a snapshot, so callers can enumerate it while readers are being added or
    /// removed.
    /// </summary>
    public List<IStreamConnection> FetchConnections() => readers.Values.Select(c => c.Reader.StreamConnection).ToList();
    public List<DataStreamReader> FetchReaders() => readers.Values.Select(c => c.Reader).ToList();

    /// <summary>
    /// Reads are started as fire-and-forget tasks, so the catch here only covers the repository
    /// fetches and reader setup, not failures inside a running read.
    /// </summary>
    public void Start()
    {
        try
        {
            logger.LogInformation($"[{nameof(DataStreamReaderManager)}] - Starting...");

            if (useSimulator)
            {
                var simulatorReader = new SimulatorStreamReader(logger, appEventHub, ownVesselService);
                Task.Run(async () => await StartReadingSimulatorAsync(simulatorReader));
            }
            else
            {
                List<TcpSocketConnection> tcpSocketConnections = tcpSocketConnectionRepository.FetchAll();
                logger.LogInformation($"[{nameof(DataStreamReaderManager)}] - " + $"Fetched {tcpSocketConnections.Count} Tcp Socket Connections.");

                foreach (var tcpSocketConnection in tcpSocketConnections)
                {
                    var reader = new TcpSocketReader(logger, appEventHub, tcpSocketConnection, false);

                    // A duplicate saved key is rejected here, so only the first connection with a
                    // given key gets a reader.
                    if (!TryAddReader(reader))
                        continue;

                    // Each loop iteration has its own variable, so every task reads its own
                    // connection.
                    Task.Run(async () => await StartReadingAsync(tcpSocketConnection));
                }

                List<SerialPortConnection> serialPortConnections = serialPortConnectionRepository.FetchAll();
                logger.LogInformation($"[{nameof(DataStreamReaderManager)}] - " + $"Fetched {serialPortConnections.Count} Serial Port Connections.");

                foreach (var serialPortConnection in serialPortConnections)
                {
                    var reader = new SerialPortReader(logger, appEventHub, serialPortConnection, false);

                    if (!TryAddReader(reader))
                        continue;

                    Task.Run(async () => await StartReadingAsync(serialPortConnection));
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, $"[{nameof(DataStreamReaderManager)}] - " + ex.Message);
        }
    }

    /// <summary>
    /// Cancels and disposes every registered reader but leaves the map and repositories untouched;
    /// the simulator is not included.
    /// </summary>
    public void Dispose()
    {
        foreach (var reader in readers.Values)
        {
            reader.Token.Cancel();
            reader.Reader.Dispose();
        }
    }
}
