using Microsoft.Extensions.Logging;
using System.Net.Sockets;
using System.Text;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Connections;
using WatchfulModels.Enums;

namespace WatchfulCore.DataInput.Stream
{
    /// <summary>
    /// Reads sentences from a TCP socket, checking once a second. Silence or a dropped socket
    /// triggers a reconnect that repeats until cancelled.
    /// </summary>
    public class TcpSocketReader : DataStreamReader
    {
        private TcpClient socket;
        private NetworkStream stream;
        private readonly TcpSocketConnection tcpSocketConnection;
        /// <summary>
        /// Seconds waited after connecting before Connected is reported.
        /// </summary>
        private const uint waitingForStreamDelay = 5;

        public TcpSocketReader(ILogger logger, AppEventHub appEventHub,
            TcpSocketConnection tcpSocketConnection,
            bool isReadingOnly = false)
            : base(logger, appEventHub, tcpSocketConnection, isReadingOnly)
        {
            // Replaced on each reconnect, because Close disposes the client and it cannot connect
            // again.
            socket = new TcpClient();
            this.tcpSocketConnection = tcpSocketConnection;
        }

        protected override async Task ConnectAsync(CancellationToken cancellationToken)
        {
            timeoutSeconds = 0;
            pendingSentence = "";

            logger.LogInformation("[" + streamConnection.Connection + "] - Attempting to connect...");

            if (socket.Connected)
            {
                // A plain Exception, unlike the serial reader. The catch-all in ReconnectAsync
                // retries it like any other failure.
                throw new Exception(streamConnection.Connection + " is still open.");
            }

            await socket.ConnectAsync(tcpSocketConnection.IpAddress, tcpSocketConnection.PortNumber, cancellationToken);

            stream = socket.GetStream();

            logger.LogInformation($"[{streamConnection.Connection}] - Waiting {waitingForStreamDelay}s for" +
                $"stream assignment.");

            // Not tied to the token, so a cancel during this wait takes effect afterwards.
            await Task.Delay(TimeSpan.FromSeconds(waitingForStreamDelay));

            logger.LogInformation("[" + streamConnection.Connection + "] Connected");
            ChangeConnectionStatus(ConnectionStatus.Connected, "");
        }

        protected override async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            Dispose();

            ChangeConnectionStatus(ConnectionStatus.Reconnecting, $"- Reconnecting in {secondsToReconnect}s...");
            logger.LogInformation($"[{streamConnection.Connection}] - " +
                $"Attempting to reconnect in {secondsToReconnect}s");

            await Task.Delay(TimeSpan.FromSeconds(secondsToReconnect), cancellationToken);

            while (true)
            {
                try
                {
                    socket = new TcpClient();
                    logger.LogInformation("[" + streamConnection.Connection + "] - Attempting to reconnect...");
                    await ConnectAsync(cancellationToken);
                    break;
                }
                catch (Exception e)
                {
                    Dispose();

                    logger.LogError(e, $"[{streamConnection.Connection}] - " +
                        $"The attempt to connect failed: {e.Message}");

                    ChangeConnectionStatus(ConnectionStatus.Reconnecting, $"- Reconnecting in {secondsToReconnect}s...");

                    await Task.Delay(TimeSpan.FromSeconds(secondsToReconnect), cancellationToken);
                }
            }
        }

        public override async Task ReadDataAsync(Action<string[]> dataReceivedCallback,
            CancellationToken cancellationToken)
        {
            ChangeConnectionStatus(ConnectionStatus.Connecting, "");
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            try
            {
                ChangeConnectionStatus(ConnectionStatus.Connecting, "- Connecting");
                await ConnectAsync(cancellationToken);
            }
            catch (Exception e)
            {
                logger.LogError(e, "[" + streamConnection.Connection + "] - The attempt to connect failed: "
                    + e.Message);
                await ReconnectAsync(cancellationToken);
            }

            IsReadingData = true;

            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    if (stream is null)
                    {
                        await ReconnectAsync(cancellationToken);
                        continue;
                    }

                    // The delay comes first, so each pass costs about 1s and timeoutSeconds counts
                    // seconds without data.
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);

                    if (timeoutSeconds >= maxTimeoutSeconds || !socket.Connected)
                    {
                        throw new TimeoutException("Connection timed out while trying to read.");
                    }

                    // Skipping the read when nothing is buffered keeps ReadAsync from blocking and
                    // stopping the silence count.
                    if (!stream.DataAvailable)
                    {
                        timeoutSeconds++;
                        continue;
                    }

                    // At most 512 bytes are read per pass. A longer burst spans several passes and
                    // may split a sentence, whose start is held until the rest arrives.
                    var buffer = new byte[512];
                    var receivedBytesLength = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length));
                    // Bytes above 0x7F decode as '?'.
                    var sentencesReceived = Encoding.ASCII.GetString(buffer, 0, receivedBytesLength);

                    // ReadAsync returns 0 when the peer closes, and that counts as silence. For
                    // example, at 3s with a limit of 20 the log says reconnecting in 17s.
                    if (sentencesReceived.Length <= 1)
                    {
                        timeoutSeconds++;
                        logger.LogInformation($"[{streamConnection.Connection}] - Data not available for {timeoutSeconds}s. " +
                            $"Starting reconnecting process in {maxTimeoutSeconds - timeoutSeconds}s.");
                        continue;
                    }

                    timeoutSeconds = 0;

                    PassCompleteSentences(sentencesReceived, dataReceivedCallback);
                }
                catch (TimeoutException e)
                {
                    logger.LogError(e, "[" + streamConnection.Connection + "] - " + e.Message);
                    // ReconnectAsync disposes the socket and stream itself before retrying.
                    await ReconnectAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled wait ends the loop through its condition, so the flag below is
                    // reset.
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                IsReadingData = false;
            }
        }

        public override void Dispose(bool disposing)
        {
            socket.Close();

            if (stream is not null)
            {
                stream.Dispose();
            }
        }
    }
}
