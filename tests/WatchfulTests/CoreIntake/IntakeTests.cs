/*
 * Drives the core intake end to end. Simulated NMEA and AIS sentences are served over a local TCP
 * socket, read by a DataStreamReaderManager reader, and checked in the shared StaticState vessel
 * table and the OwnVesselService. Other tests check that connections saved through the manager are
 * reopened from the local database by a second host and removed from it, and that the built-in
 * simulator feeds data when its environment variable is set. The tests clear the process-wide
 * vessel tables first.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using NetTopologySuite.Geometries;
using WatchfulCore;
using WatchfulCore.DataInput;
using WatchfulCore.DataInput.Stream;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Connections;
using WatchfulModels.ProjectAreas;
using WatchfulTests.LocalDatabase;
using SimulatedOwnVessel = WatchfulCore.DataInput.Stream.Simulator.Classes.OwnVessel;

namespace WatchfulTests.CoreIntake;

/// <summary>
/// StaticState is shared by the whole process, so these run one at a time.
/// </summary>
[CollectionDefinition(nameof(StaticStateCollection), DisableParallelization = true)]
public class StaticStateCollection;

[Collection(nameof(StaticStateCollection))]
public class IntakeTests
{
    /// <summary>
    /// The own vessel lies at 50.55 N, 1.2 W, heading 12 at 8 knots; the sentences built from it
    /// set the position and heading asserted later.
    /// </summary>
    private static readonly SimulatedOwnVessel Own = new() { MMSI = 235999999, Latitude = 50.55, Longitude = -1.2, CourseOverGround = 0, SpeedOverGround = 8, TrueHeading = 12 };

    /// <summary>
    /// An AIS target two miles north steaming south towards a guard line a mile north of the own
    /// vessel, an ARPA target, and a report whose checksum was spoilt on the way.
    /// </summary>
    private static List<string> Sentences(VesselSimulator aisTarget, VesselSimulator arpaTarget)
    {
        var sentences = new List<string> { GpsSimulator.RMC(Own), CompassSimulator.HDT(Own.TrueHeading), AisSimulator.message_1(aisTarget) };
        // The static and voyage report comes as several sentences joined by CRLF, so it is split
        // into separate lines.
        sentences.AddRange(AisSimulator.message_5(aisTarget).Split("\r\n"));
        sentences.Add(RadarSimulator.TLL(arpaTarget, Own));
        var spoilt = AisSimulator.message_1(new VesselSimulator { MMSI = 235000666, Latitude = 50.6, Longitude = -1.2, SpeedOverGround = 5 });
        // The last two characters are the checksum; replacing them with "11" when they are "00"
        // and with "00" otherwise always makes them wrong, so this report is expected to be
        // dropped.
        sentences.Add(spoilt[..^2] + (spoilt[^2..] == "00" ? "11" : "00"));
        return sentences;
    }

    /// <summary>
    /// Two arc-minutes of latitude are two nautical miles, so the AIS target starts two miles
    /// north, heading 180 at 12 knots.
    /// </summary>
    private static (VesselSimulator ais, VesselSimulator arpa) Targets() =>
        (new VesselSimulator { MMSI = 235000777, Name = "CLOSING", Latitude = 50.55 + 2.0 / 60, Longitude = -1.2, CourseOverGround = 180, TrueHeading = 180, SpeedOverGround = 12, DimensionToBow = 30, DimensionToStern = 10, DimensionToPort = 4, DimensionToStarboard = 4 },
         // Radars send minutes with decimals; a whole minute would give the simulator a shorter field.
         new VesselSimulator { Name = "RADAR1", Latitude = 50.5512345, Longitude = -1.1812345, CourseOverGround = 270, SpeedOverGround = 6 });

    private static void GuardLineAhead(CoreIntakeHost host)
    {
        // Coordinates are longitude then latitude, so the line runs east-west from 1.3 W to 1.1 W,
        // one mile north of the own vessel and across the target's track.
        var line = new GuardArea(new LineString(new[] { new Coordinate(-1.3, 50.55 + 1.0 / 60), new Coordinate(-1.1, 50.55 + 1.0 / 60) }), 1, 1) { IsActiveArea = true };
        host.ClientProject.ClientProjectUser = new ClientProjectUser(1) { ClientId = 1, ProjectId = 1, Project = new Project(), ActiveArea = line };
    }

    [Fact]
    public async Task ConnectionsAreSavedReopenedAtTheNextStartAndRemoved()
    {
        using var database = new TempLocalDatabase();
        // Nothing needs to listen on port 1; this test only checks what is stored, listed and
        // removed.
        var tcp = new TcpSocketConnection(new IPEndPoint(IPAddress.Loopback, 1)) { Description = "radar" };
        var serial = new SerialPortConnection("/dev/ttyWATCHFUL0", 4800);
        using (var first = new CoreIntakeHost(database))
        {
            var manager = first.Get<DataStreamReaderManager>();
            Assert.True(manager.TryAddReader(new TcpSocketReader(NullLogger.Instance, first.Get<AppEventHub>(), tcp)));
            Assert.True(manager.TryAddReader(new SerialPortReader(NullLogger.Instance, first.Get<AppEventHub>(), serial)));
            // A second reader for the same endpoint is refused.
            Assert.False(manager.TryAddReader(new TcpSocketReader(NullLogger.Instance, first.Get<AppEventHub>(), new TcpSocketConnection(new IPEndPoint(IPAddress.Loopback, 1)))));
        }

        // The first host is disposed before this one starts on the same database, so the list
        // below can only come from what was saved.
        using var next = new CoreIntakeHost(database);
        var reopened = next.Get<DataStreamReaderManager>();
        reopened.Start();
        Assert.Equal(new[] { "/dev/ttyWATCHFUL0", "127.0.0.1:1" }, reopened.FetchConnections().Select(c => c.Connection).Order());

        reopened.RemoveReader(tcp);
        Assert.Single(reopened.FetchConnections());
        // Removing the TCP reader deletes its stored row, while the serial row stays.
        Assert.Empty(next.Get<LocalTcpSocketConnectionRepository>().FetchAll());
        Assert.Single(next.Get<LocalSerialPortConnectionRepository>().FetchAll());
    }

    [Fact]
    public async Task SentencesFromATcpSourceBecomeOwnVesselTargetsAndAlarms()
    {
        StaticState.Vessels.Clear();
        using var host = new CoreIntakeHost().Start(Own.MMSI);
        GuardLineAhead(host);
        var (aisTarget, arpaTarget) = Targets();

        // Port 0 lets the system pick a free port, which the connection then uses.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var connection = new TcpSocketConnection(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
        var reader = new TcpSocketReader(NullLogger.Instance, host.Get<AppEventHub>(), connection);
        using var stop = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync(stop.Token);
            var stream = client.GetStream();
            // Nothing is sent until the reader reads, so no backlog joins the cut sentence below.
            while (reader.ConnectionStatus != ConnectionStatus.Connected)
                await Task.Delay(100, stop.Token);
            while (!stop.IsCancellationRequested)
            {
                foreach (var sentence in Sentences(aisTarget, arpaTarget))
                {
                    // The heading comes in two reads a poll apart, as a sentence cut on the way does.
                    var bytes = Encoding.ASCII.GetBytes(sentence + "\r\n");
                    // Only the heading is cut; for other sentences cut equals the length, so the
                    // second write is empty and there is no wait.
                    var cut = sentence.Contains("HDT") ? bytes.Length / 2 : bytes.Length;
                    await stream.WriteAsync(bytes[..cut], stop.Token);
                    await Task.Delay(cut < bytes.Length ? 1500 : 0, stop.Token);
                    await stream.WriteAsync(bytes[cut..], stop.Token);
                }
                // Each round of sentences is sent again after 700 ms until the token is cancelled.
                await Task.Delay(700, stop.Token);
            }
        });

        var manager = host.Get<DataStreamReaderManager>();
        manager.TryAddReader(reader);
        _ = Task.Run(() => manager.StartReadingAsync(connection));

        // The connections page's test read shows the newest sentences of the watched connection.
        var sample = new List<string>();
        // The callback runs off the test's thread, so the sample list is locked both when it is
        // written and when it is read.
        _ = host.Get<StreamDataProcessor>().ReadConnectionAsync(connection, lines => { lock (sample) sample.AddRange(lines); }, stop.Token);

        var own = host.Get<OwnVesselService>();
        // The name and bow dimension come from the static report, the alarm from the guard line
        // and the heading from the cut HDT sentence, so all of them must arrive.
        Assert.True(await CoreIntakeHost.Eventually(() =>
            StaticState.Vessels.TryGetValue(aisTarget.MMSI, out var v) && v.Name == "CLOSING" && v.DimensionToBow == 30 && v.AlarmState == (int)AlarmState.ALARM
            && StaticState.Vessels.Values.Any(a => a.IsARPA) && own.OwnVessel!.TrueHeading == 12 && own.OwnVessel.Latitude != 0));
        stop.Cancel();

        Assert.Equal(50.55, own.OwnVessel!.Latitude, 3);
        Assert.Equal(-1.2, own.OwnVessel.Longitude, 3);
        var target = StaticState.Vessels[aisTarget.MMSI];
        Assert.Equal(10u, target.DimensionToStern);
        Assert.Equal(180, target.CourseOverGround, 1);
        Assert.Equal("RADAR1", StaticState.Vessels.Values.Single(v => v.IsARPA).Name);
        // The report with the spoilt checksum never adds its vessel.
        Assert.False(StaticState.Vessels.ContainsKey(235000666));
        lock (sample)
            Assert.Contains(sample, s => s.Contains("RMC"));

        // Stopped while it waits between reads, the reader says it no longer reads.
        manager.StopReading(connection);
        Assert.True(await CoreIntakeHost.Eventually(() => !reader.IsReadingData));
    }

    [Fact]
    public async Task TheSimulatorFeedsItsOwnVesselAndTargets()
    {
        StaticState.Vessels.Clear();
        StaticStateSimulator.Vessels.Clear();
        // The variable turns the simulator on for this host; the finally block clears it so it
        // does not stay set for later tests.
        Environment.SetEnvironmentVariable("WATCHFUL_SIMULATOR", "true");
        try
        {
            using var host = new CoreIntakeHost().Start(Own.MMSI);
            host.Get<DataStreamReaderManager>().Start();

            var own = host.Get<OwnVesselService>();
            // The simulator's own vessel has its own MMSI, 999999999, not the one passed to Start.
            Assert.True(await CoreIntakeHost.Eventually(() => own.OwnVessel?.MMSI == 999999999 && own.OwnVessel.Latitude != 0 && StaticState.Vessels.Values.Any(v => v.IsARPA)));
            // The first batch has moved the own vessel north by 10 s of its 10 knots.
            Assert.Equal(50.55 + 10.0 * 10 / 3600 / 60, own.OwnVessel!.Latitude, 0.00001);
        }
        finally
        {
            Environment.SetEnvironmentVariable("WATCHFUL_SIMULATOR", null);
        }
    }
}
