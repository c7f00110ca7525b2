/*
 * Abstract base for readers of a connection's text stream. It holds the connection, a status with
 * its message, timeout values and a cancellation source for subclasses. Subclasses implement
 * connect, reconnect and read, and ReadDataAsync delivers arrays of CRLF-terminated sentences to
 * its callback through PassCompleteSentences, which carries any unfinished tail across calls in
 * pendingSentence. ChangeConnectionStatus stores the new status and message and, unless the reader
 * is reading-only, posts a DataReaderConnectionStatusChanged event to the app event hub. Dispose
 * follows the standard pattern and delegates cleanup to the abstract Dispose(bool).
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Connections;
using WatchfulModels.Enums;

namespace WatchfulCore.DataInput.Stream
{
    public abstract class DataStreamReader : IDisposable
    {
        public bool IsReadingData { get; set; }
        /// <summary>
        /// When true, status changes are stored but no event is published to the app event hub.
        /// </summary>
        protected readonly bool isReadingOnly;
        protected uint timeoutSeconds;
        protected uint maxTimeoutSeconds = 5;
        protected const uint secondsToReconnect = 30;
        protected CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Text after the last CRLF received, held until the rest of its sentence arrives.
        /// </summary>
        protected string pendingSentence = "";
        /// <summary>
        /// Stays Connecting until ChangeConnectionStatus is first called.
        /// </summary>
        private ConnectionStatus connectionStatus = ConnectionStatus.Connecting;
        protected IStreamConnection streamConnection;
        public string ConnectionStatusMessage { get; set; } = "";
        protected readonly ILogger logger;
        private readonly AppEventHub appEventHub;

        public IStreamConnection StreamConnection
        {
            get
            {
                return streamConnection;
            }
        }

        public ConnectionStatus ConnectionStatus
        {
            get
            {
                return connectionStatus;
            }
        }

        public string ConnectionSource
        {
            get
            {
                // Text comes from the connection's own ToString, so its format depends on the
                // IStreamConnection implementation.
                return streamConnection.ToString();
            }
        }

        public DataStreamReader(ILogger logger, AppEventHub appEventHub, IStreamConnection streamConnection, bool isReadingOnly = false)
        {
            this.logger = logger;
            this.appEventHub = appEventHub;
            this.streamConnection = streamConnection;
            this.isReadingOnly = isReadingOnly;
        }

        public void ChangeConnectionStatus(ConnectionStatus connectionStatus, string connectionStatusMessage)
        {
            // The status is set before the event is written, so a handler reading ConnectionStatus
            // through the event's reader sees the new value.
            this.connectionStatus = connectionStatus;
            ConnectionStatusMessage = connectionStatusMessage;
            if (!isReadingOnly)
                appEventHub.Events.Writer.TryWrite(new DataReaderConnectionStatusChanged(this));
        }

        protected abstract Task ConnectAsync(CancellationToken cancellationToken);
        protected abstract Task ReconnectAsync(CancellationToken cancellationToken);
        public abstract Task ReadDataAsync(Action<string[]> dataReceivedCallback, CancellationToken cancellationToken);

        /// <summary>
        /// Passes on the complete sentences of what was received and holds the rest, for example
        /// "A\r\nB\r\nC" passes ["A","B"] and keeps "C".
        /// </summary>
        protected void PassCompleteSentences(string received, Action<string[]> dataReceivedCallback)
        {
            // Joining the held tail first rebuilds a sentence split across reads: pending "$GP"
            // plus "GGA\r\n" gives ["$GPGGA", ""], so the callback gets ["$GPGGA"] and pending
            // becomes "".
            var sentences = (pendingSentence + received).Split("\r\n");
            pendingSentence = sentences[^1];
            // Text with no CRLF splits into one element, which is all kept as pending, and the
            // callback is not called; back-to-back CRLFs yield empty strings in the passed array.
            if (sentences.Length > 1)
            {
                dataReceivedCallback(sentences[..^1]);
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is skipped because Dispose(true) has already run the cleanup.
            GC.SuppressFinalize(this);
        }
        public abstract void Dispose(bool disposing);
    }

}
