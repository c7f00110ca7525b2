/*
 * Exercises the stream connections page. A malformed IP is refused, and an edit that would
 * duplicate another saved address is refused. A TCP connection to a local listener and a serial
 * connection over a socat pseudo-terminal pair are each test-read, saved, seen connected and
 * removed. While that happens, the shared helper keeps a writer feeding NMEA sentences so the
 * reader always has data.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulCore.DataInput;
using WatchfulCore.DataInput.Stream;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels.Connections;
using WatchfulModels.Enums;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class ConnectionsJobTests(RunningApp app)
{
    /// <summary>
    /// One HDT heading sentence for 45 degrees and one RMC fix at 50.5, -1.2, each ended with CRLF.
    /// The read check waits for both sentence types.
    /// </summary>
    private static readonly byte[] Sentences = Encoding.ASCII.GetBytes(CompassSimulator.HDT(45) + "\r\n" + GpsSimulator.RMC(new OwnVessel { Latitude = 50.5, Longitude = -1.2 }) + "\r\n");

    /// <summary>
    /// Test-reads the connection in the form, saves it, sees it connected and removes it.
    /// </summary>
    private async Task ReadSaveAndRemove(StreamConnectionsViewModel page, string connection, Action write)
    {
        // A background task writes every 200 ms until it is cancelled at the end, so both the test
        // read and the later connection of the saved reader receive data.
        using var writing = new CancellationTokenSource();
        _ = Task.Run(async () =>
        {
            while (!writing.IsCancellationRequested)
            {
                write();
                await Task.Delay(200);
            }
        });
        await app.Tap(() => page.ReadConnectionCommand.Execute(null));
        Assert.True(await RunningApp.Eventually(() => page.DataBeingRead.Contains("HDT") && page.DataBeingRead.Contains("RMC")));
        // Reading stops before saving. The save answers with a single confirmation message, after
        // which the connection must appear exactly once and its reader must reach Connected.
        await app.Tap(() => page.StopReadingConnectionCommand.Execute(null));

        Assert.Equal(new[] { ": Are you sure you want to save this Connection?" }, await app.Tap(() => page.SaveConnectionCommand.ExecuteAsync(null)));
        var saved = Assert.Single(page.StreamConnections, c => c.Connection == connection);
        Assert.True(await RunningApp.Eventually(() => page.StreamReaderCollection.Any(r => r.StreamConnection.Connection == connection && r.ConnectionStatus == ConnectionStatus.Connected)));

        await app.Tap(() => page.RemoveConnectionCommand.ExecuteAsync(saved));
        Assert.DoesNotContain(page.StreamConnections, c => c.Connection == connection);
        writing.Cancel();
    }

    [Fact]
    public async Task TcpAndSerialConnectionsAreTestReadAddedSeenConnectedAndRemovedAndABadAddressIsRefused()
    {
        app.OnMainThread(() => app.Get<StreamConnectionsPage>());
        var page = app.Get<StreamConnectionsViewModel>();

        // The last octet, 300, is outside 0 to 255, so the address fails validation and no
        // connection starting with it is stored.
        app.Set(() => (page.ConnectionTypeSelected, page.IpAddress, page.PortNumber) = (ConnectionTypeSelected.TcpSocketConnectionSelected, "127.0.0.300", "10110"));
        Assert.Contains("Error: Invalid Ip Address.", await app.Tap(() => page.SaveConnectionCommand.ExecuteAsync(null)));
        Assert.DoesNotContain(page.StreamConnections, c => c.Connection.StartsWith("127.0.0.300"));

        // Port 0 lets the system choose a free port. The accept loop adds each client under a lock
        // because the writer enumerates the same list from another task.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var clients = new List<TcpClient>();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                lock (clients) clients.Add(client);
            }
        });
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        app.Set(() => (page.PortNumber, page.IpAddress, page.Description) = (port.ToString(), "127.0.0.1", "radar"));
        await ReadSaveAndRemove(page, $"127.0.0.1:{port}", () =>
        {
            // Only connected clients are written to, and an IOException from a dropped client is
            // swallowed so the writer loop carries on.
            lock (clients)
                foreach (var client in clients.Where(c => c.Connected))
                    try { client.GetStream().Write(Sentences); } catch (IOException) { }
        });
        // Removing the connection must also delete its row from the local TCP repository, found
        // here by the listener's port.
        Assert.Empty(app.Get<LocalTcpSocketConnectionRepository>().FetchAll().Where(c => c.PortNumber == port));
        listener.Stop();

        // An edit onto another saved connection's address is refused, and the edited one stays.
        foreach (var (otherPort, description) in new[] { ("10111", "a"), ("10112", "b") })
        {
            app.Set(() => (page.PortNumber, page.IpAddress, page.Description) = (otherPort, "127.0.0.1", description));
            await app.Tap(() => page.SaveConnectionCommand.ExecuteAsync(null));
        }
        // Selecting the 10111 entry and changing its port to 10112 makes it collide with the other
        // saved connection. The edit is refused and the manager still holds 10111.
        app.Set(() => page.SelectedStreamConnection = page.StreamConnections.Single(c => c.Connection == "127.0.0.1:10111"));
        app.Set(() => page.PortNumber = "10112");
        Assert.Contains("Error: Connection has already been added.", await app.Tap(() => page.SaveConnectionCommand.ExecuteAsync(null)));
        Assert.Contains(app.Get<DataStreamReaderManager>().FetchConnections(), c => c.Connection == "127.0.0.1:10111");
        // ToList copies the matches first because each removal changes StreamConnections.
        foreach (var edited in page.StreamConnections.Where(c => c.Connection is "127.0.0.1:10111" or "127.0.0.1:10112").ToList())
            await app.Tap(() => page.RemoveConnectionCommand.ExecuteAsync(edited));

        var folder = Directory.CreateTempSubdirectory("watchful-pty").FullName;
        // socat links two raw pseudo-terminals: the app reads folder/app as its serial port while
        // the test writes to folder/device. The links can take a moment to appear, hence the
        // five-second wait.
        using var socat = Process.Start("socat", $"pty,raw,echo=0,link={folder}/app pty,raw,echo=0,link={folder}/device")!;
        try
        {
            Assert.True(await RunningApp.Eventually(() => File.Exists($"{folder}/app") && File.Exists($"{folder}/device"), 5));
            using var device = new FileStream($"{folder}/device", FileMode.Open, FileAccess.Write);
            app.Set(() => (page.ConnectionTypeSelected, page.PortName, page.BaudRate, page.Description) = (ConnectionTypeSelected.SerialPortConnnectionSelected, $"{folder}/app", "4800", "gps"));
            await ReadSaveAndRemove(page, $"{folder}/app", () =>
            {
                device.Write(Sentences);
                device.Flush();
            });
            Assert.Empty(app.Get<LocalSerialPortConnectionRepository>().FetchAll());
        }
        finally
        {
            socat.Kill();
            Directory.Delete(folder, true);
        }
    }
}
