using Microsoft.Extensions.Logging;
using System.IO.Ports;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Connections;
using WatchfulModels.Enums;
using WatchfulModels.Extensions;

namespace WatchfulCore.DataInput.Stream
{
    /// <summary>
    /// Reads sentences from a serial port by polling once a second. After enough silent polls or a
    /// closed port, it drops the port and reconnects until cancelled.
    /// </summary>
    public class SerialPortReader : DataStreamReader
    {
        private SerialPort serialPort;
        private readonly SerialPortConnection serialPortConnection;
        /// <summary>
        /// Extra wait after finding the port still open, on top of secondsToReconnect.
        /// </summary>
        private const uint serialPortStillOpenSeconds = 5;

        public SerialPortReader(ILogger logger, AppEventHub appEventHub,
            SerialPortConnection serialPortConnection,
            bool isReadingOnly = false)
            : base(logger, appEventHub, serialPortConnection, isReadingOnly)
        {
            serialPort = CreateSerialPort(serialPortConnection);
            this.serialPortConnection = serialPortConnection;
            // Each poll waits about 1s, so this is roughly 20 consecutive polls with one character
            // or less before a reconnect.
            maxTimeoutSeconds = 20;
        }

        protected override async Task ConnectAsync(CancellationToken cancellationToken)
        {
            // Resets the silence count so silence before the reconnect cannot trigger an immediate
            // timeout.
            timeoutSeconds = 0;
            pendingSentence = "";

            if (serialPort.IsOpen)
            {
                // Callers catch this exception type to add the still-open wait. SerialPort.Open
                // throws the same type when access to the port is denied, so that case takes the
                // same path.
                throw new UnauthorizedAccessException(streamConnection.Connection + " is still open.");
            }

            // Open is blocking, so it runs on the thread pool. The token is only checked before it
            // starts.
            await Task.Run(serialPort.Open, cancellationToken);
            // Attached only after a successful open. Each port instance is new, so it gets exactly
            // one handler.
            serialPort.ErrorReceived += SerialPort_ErrorReceived;
            logger.LogInformation("[" + streamConnection.Connection + "] - Connected");
            ChangeConnectionStatus(ConnectionStatus.Connected, "");
        }

        protected override async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            Dispose();

            ChangeConnectionStatus(ConnectionStatus.Reconnecting, $"- Reconnecting in {secondsToReconnect}s...");
            logger.LogInformation($"[{streamConnection.Connection}] - " +
                $"Attempt to Reconnect in {secondsToReconnect}s");

            await Task.Delay(TimeSpan.FromSeconds(secondsToReconnect), cancellationToken);

            // Retries until a connect succeeds. Cancellation leaves through the awaited delays,
            // because a cancelled connect attempt is caught and then the next delay throws.
            while (true)
            {
                try
                {
                    // A new port is created each time because Dispose has closed and disposed the
                    // previous one.
                    serialPort = CreateSerialPort(serialPortConnection);
                    logger.LogInformation($"[{streamConnection.Connection}] - " +
                        $"Attempting to Reconnect...");
                    await ConnectAsync(cancellationToken);
                    break;
                }
                catch (UnauthorizedAccessException e)
                {
                    Dispose();

                    logger.LogError(e, $"[{streamConnection.Connection}] - " +
                        $"The attempt to Connect failed: {e.Message}");

                    ChangeConnectionStatus(ConnectionStatus.SerialPortStillOpen, $"- Serial Port is still open...");
                    await Task.Delay(TimeSpan.FromSeconds(serialPortStillOpenSeconds), cancellationToken);
                    ChangeConnectionStatus(ConnectionStatus.Reconnecting, $"- Reconnecting in {secondsToReconnect}s...");

                    await Task.Delay(TimeSpan.FromSeconds(secondsToReconnect), cancellationToken);
                }
                catch (Exception e)
                {
                    Dispose();

                    logger.LogError(e, $"[{streamConnection.Connection}] - " +
                        $"The attempt to Connect failed: {e.Message}");

                    ChangeConnectionStatus(ConnectionStatus.Reconnecting, $"- Reconnecting in {secondsToReconnect}s...");
                    await Task.Delay(TimeSpan.FromSeconds(secondsToReconnect), cancellationToken);
                }
            }
        }

        public override async Task ReadDataAsync(Action<string[]> dataReceivedCallback, CancellationToken cancellationToken)
        {
            ChangeConnectionStatus(ConnectionStatus.Connecting, "");
            // The loop below stops when either the caller's token or this linked source is
            // cancelled.
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            try
            {
                ChangeConnectionStatus(ConnectionStatus.Connecting, "- Connecting...");
                await ConnectAsync(cancellationToken);
            }
            catch (UnauthorizedAccessException e)
            {
                logger.LogError(e, $"[{streamConnection.Connection}] - " +
                    $"The attempt to Connect failed: {e.Message}");

                ChangeConnectionStatus(ConnectionStatus.SerialPortStillOpen, $"- Serial Port is still open...");
                await Task.Delay(TimeSpan.FromSeconds(serialPortStillOpenSeconds), cancellationToken);

                // ReconnectAsync waits secondsToReconnect again before its first attempt.
                await ReconnectAsync(cancellationToken);
            }
            catch (Exception e)
            {
                logger.LogError(e, $"[{streamConnection.Connection}] - " +
                    $"The attempt to Connect failed: {e.Message}");

                await ReconnectAsync(cancellationToken);
            }

            // Reached only after a connect has succeeded, because ReconnectAsync does not return
            // until then.
            IsReadingData = true;

            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // ReadExisting returns whatever is buffered without waiting for more.
                    var buffer = await Task.Run(serialPort.ReadExisting, cancellationToken);
                    // Zero or one character counts as one silent second.
                    if (buffer.Length <= 1)
                    {
                        timeoutSeconds++;
                    }
                    else
                    {
                        timeoutSeconds = 0;
                        PassCompleteSentences(buffer, dataReceivedCallback);
                    }

                    // A port that closed underneath the reader is handled as a timeout too.
                    if (timeoutSeconds >= maxTimeoutSeconds || !serialPort.IsOpen)
                    {
                        throw new TimeoutException("Connection timed out while trying to read.");
                    }

                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                }
                catch (TimeoutException e)
                {
                    logger.LogError(e, $"[{streamConnection.Connection}] - {e.Message}");
                    Dispose();
                    await ReconnectAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled wait ends the loop through its condition, so the flag below is
                    // reset.
                }
            }

            // The flag is reset only when the caller's token, not just the linked source, was
            // cancelled.
            if (cancellationToken.IsCancellationRequested)
            {
                IsReadingData = false;
            }
        }

        /// <summary>
        /// Acts on the current port whatever the value of disposing.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            serialPort.Close();
            serialPort.Dispose();
        }

        private SerialPort CreateSerialPort(SerialPortConnection serialPortConnection)
        {
            return new SerialPort(serialPortConnection.PortName, serialPortConnection.BaudRate)
            {
                DtrEnable = true,
                RtsEnable = true
            };
        }

        /// <summary>
        /// Only logs. Recovery comes from the read loop's timeout check.
        /// </summary>
        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            logger.LogError("[" + streamConnection.Connection + "] - "
                + e.EventType.GetDescription());
        }
    }
}
