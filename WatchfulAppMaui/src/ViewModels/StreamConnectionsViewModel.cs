/*
 * Backs the connections page with a bindable list of saved stream connections mirrored from
 * DataStreamReaderManager, plus an edit form that is filled from the selected connection or
 * cleared for a new one. Saving turns the form text into a TCP endpoint or a serial port
 * connection, checks it against the saved connections, replaces or updates the selected
 * connection's reader, and starts the new reader on a background task. A separate manual read runs
 * one connection at a time under a cancellation token source and writes received lines into
 * DataBeingRead. Reset and the selection-changed hook trigger each other, so a flag stops them
 * from looping.
 */
namespace WatchfulAppMaui.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Net;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;
    using WatchfulCore.DataInput;
    using WatchfulCore.DataInput.Stream;
    using WatchfulCore.EventHubs.AppEvents;
    using WatchfulModels;
    using WatchfulModels.Connections;
    using WatchfulModels.Utilities;

    public partial class StreamConnectionsViewModel : BaseViewModel
    {
        #region Class Constants and Variables

        private const string pageTitle = "Connections";

        private readonly StreamDataProcessor streamDataProcessor;

        private readonly DataStreamReaderManager dataStreamReaderManager;

        private readonly ILogger<StreamConnectionsViewModel> logger;

        /// <summary>
        /// Non-null exactly while a manual read started by ReadConnection is running.
        /// ReadConnection uses it as the one-read-at-a-time guard, and StopReadingConnection
        /// cancels it and sets it back to null.
        /// </summary>
        private CancellationTokenSource? readingConnectionCancellationTokenSource;

        /// <summary>
        /// True only while Reset runs. It stops OnSelectedStreamConnectionChanged from calling
        /// Reset again when Reset clears the selection.
        /// </summary>
        private bool isResetting = false;

        #endregion

        /// <summary>
        /// The reader manager is passed to the base class and also kept here. Both lists are filled
        /// during construction, so the page shows saved connections and available ports before any
        /// command runs.
        /// </summary>
        public StreamConnectionsViewModel(UserState userState, AppEventHub appEventHub, StreamDataProcessor streamDataProcessor, DataStreamReaderManager dataStreamReaderManager, ILogger<StreamConnectionsViewModel> logger)
            : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
        {
            this.streamDataProcessor = streamDataProcessor;
            this.dataStreamReaderManager = dataStreamReaderManager;
            this.logger = logger;

            this.FetchStreamConnections();

            this.FetchSerialPortNames();
        }

        #region Bindable Properties
        /// <summary>
        /// Getter-only, so bindings always see the same instance. FetchStreamConnections edits it
        /// in place instead of replacing it.
        /// </summary>
        public ObservableCollection<IStreamConnection> StreamConnections { get; } = new ObservableCollection<IStreamConnection>();

        [ObservableProperty]
        private IStreamConnection? selectedStreamConnection;

        /// <summary>
        /// Picks which form fields are used: TCP uses IpAddress and PortNumber, serial uses
        /// PortName and BaudRate. Selecting a saved connection switches it to match that
        /// connection's type.
        /// </summary>
        [ObservableProperty]
        private ConnectionTypeSelected connectionTypeSelected = ConnectionTypeSelected.SerialPortConnnectionSelected;

        public ObservableCollection<string> SerialPortNames { get; } = new ObservableCollection<string>();

        [ObservableProperty]
        private string connectionDetailsTitle = "Adding New Connection";

        [ObservableProperty]
        private string portName = "";
        [ObservableProperty]
        private string baudRate = "";

        [ObservableProperty]
        private string ipAddress = "";
        [ObservableProperty]
        private string portNumber = "";

        [ObservableProperty]
        private string dataBeingRead = "";

        [ObservableProperty]
        private string description = "";

        /// <summary>
        /// False while a saved connection is selected. Reset sets it back to true.
        /// </summary>
        [ObservableProperty]
        private bool isNewConnection = true;

        [ObservableProperty]
        private bool isDataBeingRead = false;
        #endregion

        #region Commands
        [RelayCommand]
        public void ChangeConnectionTypeSelected(ConnectionTypeSelected typeSelected)
        {
            this.ConnectionTypeSelected = typeSelected;
        }

        [RelayCommand]
        public void RefreshPortNames()
        {
            this.FetchSerialPortNames();
        }

        /// <summary>
        /// Rebuilds the list from the port names the system reports right now, so ports that have
        /// disappeared drop out on refresh.
        /// </summary>
        private void FetchSerialPortNames()
        {
            if (this.SerialPortNames.Count > 0)
            {
                this.SerialPortNames.Clear();
            }

            foreach (var serialPortName in SerialPort.GetPortNames().ToList())
            {
                this.SerialPortNames.Add(serialPortName);
            }
        }

        /// <summary>
        /// Only a "Yes" answer goes on. Exactly one save helper runs, chosen by the current
        /// connection type, and the list is re-read from the manager afterwards so it matches the
        /// readers that now exist.
        /// </summary>
        [RelayCommand]
        public async Task SaveConnection()
        {
            try
            {
                var result = await Application.Current?.MainPage?.DisplayAlert("", "Are you sure you want to save this Connection?", "Yes", "Cancel")!;
                if (result is true)
                {
                    if (this.ConnectionTypeSelected == ConnectionTypeSelected.TcpSocketConnectionSelected)
                    {
                        this.SaveTcpSocketConnection();
                    }

                    if (this.ConnectionTypeSelected == ConnectionTypeSelected.SerialPortConnnectionSelected)
                    {
                        this.SaveSerialPortConnection();
                    }

                    this.FetchStreamConnections();
                }
            }
            catch (Exception e)
            {
                // Any exception thrown during confirmation or saving ends up here, including
                // exceptions other than FormatException that come out of the factory helpers.
                this.logger.LogError(e, e.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the Connection. Please try again.", "OK");
            }
        }

        /// <summary>
        /// Builds a TCP connection from the form, refuses it if it would duplicate another saved
        /// connection, and then decides whether the selected connection is replaced or only gets a
        /// new description. Otherwise it adds a new reader and starts it.
        /// </summary>
        private void SaveTcpSocketConnection()
        {
            var ipAddress = this.IpAddress;
            var portNumber = this.PortNumber;
            var description = this.Description;
            // The bool result is not used here. A null endpoint means failure, and the helper has
            // already logged it and shown an alert.
            this.TryCreateIPEndPoint(ipAddress, portNumber, out var ipEndPoint);
            if (ipEndPoint != null)
            {
                var tcpSocketConnection = new TcpSocketConnection(ipEndPoint)
                {
                    Description = description
                };

                // An edit onto the endpoint of another saved connection is refused before the
                // edited connection's reader is removed.
                if (this.dataStreamReaderManager.FetchConnections().Any(c => c.Connection == tcpSocketConnection.Connection
                        && c.Connection != this.SelectedStreamConnection?.Connection))
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Connection has already been added.", "OK");
                    return;
                }

                if (this.SelectedStreamConnection != null)
                {
                    if (this.SelectedStreamConnection is TcpSocketConnection selectedTcpSocketConnection)
                    {
                        // If the rebuilt connection is not Equal to the selected one, the old
                        // reader is removed so the new one can take its place. If they are equal
                        // and only the description changed, and UpdateDescription succeeds, the
                        // change is made in place and the method returns without adding a reader.
                        // If UpdateDescription returns false, the method falls through to
                        // TryAddReader.
                        if (!selectedTcpSocketConnection.Equals(tcpSocketConnection))
                        {
                            this.dataStreamReaderManager.RemoveReader(selectedTcpSocketConnection);
                        }
                        else if ((selectedTcpSocketConnection.Description != tcpSocketConnection.Description)
                                    && this.dataStreamReaderManager.UpdateDescription(selectedTcpSocketConnection, tcpSocketConnection.Description))
                        {
                                Application.Current?.MainPage?.DisplayAlert("Success", "Description updated.", "OK");
                                return;
                        }
                    }
                }

                if (this.SelectedStreamConnection != null)
                {
                    // The selected connection is serial and the form now holds a TCP connection,
                    // so the serial reader is removed before the TCP one is added.
                    if (this.SelectedStreamConnection is SerialPortConnection selectedSerialPortConnection)
                    {
                        this.dataStreamReaderManager.RemoveReader(selectedSerialPortConnection);
                    }
                }

                // When TryAddReader returns false, nothing is started and the user sees the
                // duplicate alert.
                if (this.dataStreamReaderManager.TryAddReader(new TcpSocketReader(this.logger, this.appEventHub, tcpSocketConnection)))
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    // Started without awaiting, so the save returns and the list refresh in
                    // SaveConnection runs before reading has started.
                    Task.Run(async () => await this.dataStreamReaderManager.StartReadingAsync(tcpSocketConnection));
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
                else
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Connection has already been added.", "OK");
                }
            }
        }

        /// <summary>
        /// The serial counterpart of SaveTcpSocketConnection. The steps are the same in the same
        /// order: build, check for duplicates, replace or update the description, remove a reader
        /// of the other type, then add and start.
        /// </summary>
        private void SaveSerialPortConnection()
        {
            var portName = this.PortName;
            var baudRate = this.BaudRate;
            var description = this.Description;
            // As in the TCP path, only a null out value signals failure.
            this.TryCreateSerialPortConnection(portName, baudRate, out var serialPortConnection);

            if (serialPortConnection != null)
            {
                serialPortConnection.Description = description;

                // An edit onto the endpoint of another saved connection is refused before the
                // edited connection's reader is removed.
                if (this.dataStreamReaderManager.FetchConnections().Any(c => c.Connection == serialPortConnection.Connection
                        && c.Connection != this.SelectedStreamConnection?.Connection))
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Connection has already been added.", "OK");
                    return;
                }

                if (this.SelectedStreamConnection != null)
                {
                    if (this.SelectedStreamConnection is SerialPortConnection selectedSerialPortConnection)
                    {
                        // The same rules as the TCP branch apply. A changed port or baud rate
                        // removes the old reader, while a description-only change is applied in
                        // place and ends the method.
                        if (!selectedSerialPortConnection.Equals(serialPortConnection))
                        {
                            this.dataStreamReaderManager.RemoveReader(selectedSerialPortConnection);
                        }
                        else if ((selectedSerialPortConnection.Description != serialPortConnection.Description)
                                    && this.dataStreamReaderManager.UpdateDescription(selectedSerialPortConnection, serialPortConnection.Description))
                        {
                                Application.Current?.MainPage?.DisplayAlert("Success", "Description updated.", "OK");
                                return;
                        }
                    }
                }

                if (this.SelectedStreamConnection != null)
                {
                    // The selected connection is TCP and the form now holds a serial connection,
                    // so the TCP reader is removed first.
                    if (this.SelectedStreamConnection is TcpSocketConnection selectedTcpSocketConnection)
                    {
                        this.dataStreamReaderManager.RemoveReader(selectedTcpSocketConnection);
                    }
                }

                if (this.dataStreamReaderManager.TryAddReader(new SerialPortReader(this.logger, this.appEventHub, serialPortConnection)))
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Task.Run(async () => await this.dataStreamReaderManager.StartReadingAsync(serialPortConnection));
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
                else
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Connection has already been added.", "OK");
                }
            }
        }

        /// <summary>
        /// After a "Yes", the reader is removed. Reset then clears the form and the selection, and
        /// the list is re-read so the removed connection disappears from the page.
        /// </summary>
        [RelayCommand]
        public async Task RemoveConnection(IStreamConnection streamConnection)
        {
            var result = await Application.Current?.MainPage?.DisplayAlert("", "Are you sure you want to remove this Connection?", "Yes", "Cancel")!;
            if (result is true)
            {
                this.dataStreamReaderManager.RemoveReader(streamConnection);
                this.Reset();
                this.FetchStreamConnections();
            }
        }

        /// <summary>
        /// Starts a manual read of the connection described by the form, which does not have to be
        /// saved. Two background tasks share one token: the manager reads with the extra true flag,
        /// and the processor passes each batch of lines to HandleDataReadCallback.
        /// </summary>
        [RelayCommand]
        public void ReadConnection()
        {
            // While one manual read is running, a second request only shows an error.
            if (this.readingConnectionCancellationTokenSource == null)
            {
                this.IsDataBeingRead = true;
                // Created before the form is parsed, so every exit path must either keep it or
                // dispose it and set it back to null.
                this.readingConnectionCancellationTokenSource = new CancellationTokenSource();
                if (this.ConnectionTypeSelected == ConnectionTypeSelected.TcpSocketConnectionSelected)
                {
                    var ipAddress = this.IpAddress;
                    var portNumber = this.PortNumber;
                    this.TryCreateIPEndPoint(ipAddress, portNumber, out var ipEndPoint);
                    if (ipEndPoint != null)
                    {
                        var connection = new TcpSocketConnection(ipEndPoint);
                        _ = Task.Run(async () => await this.dataStreamReaderManager.StartReadingAsync(connection, true, readingConnectionCancellationTokenSource.Token), readingConnectionCancellationTokenSource.Token);
                        _ = Task.Run(async () => await this.streamDataProcessor.ReadConnectionAsync(connection, this.HandleDataReadCallback, readingConnectionCancellationTokenSource.Token), readingConnectionCancellationTokenSource.Token);
                    }
                    else
                    {
                        // Parsing failed. The guard state is rolled back so that another
                        // ReadConnection call can start.
                        this.readingConnectionCancellationTokenSource.Dispose();
                        this.readingConnectionCancellationTokenSource = null;
                        this.IsDataBeingRead = false;
                    }
                }
                else if (this.ConnectionTypeSelected == ConnectionTypeSelected.SerialPortConnnectionSelected)
                {
                    var portName = this.PortName;
                    var baudRate = this.BaudRate;
                    this.TryCreateSerialPortConnection(portName, baudRate, out var serialPortConnection);
                    if (serialPortConnection != null)
                    {
                        _ = Task.Run(async () => await this.dataStreamReaderManager.StartReadingAsync(serialPortConnection, true, readingConnectionCancellationTokenSource.Token), readingConnectionCancellationTokenSource.Token);
                        _ = Task.Run(async () => await this.streamDataProcessor.ReadConnectionAsync(serialPortConnection, this.HandleDataReadCallback, readingConnectionCancellationTokenSource.Token), readingConnectionCancellationTokenSource.Token);
                    }
                    else
                    {
                        // The same rollback is used for a serial port connection that cannot be
                        // built.
                        this.readingConnectionCancellationTokenSource.Dispose();
                        this.readingConnectionCancellationTokenSource = null;
                        this.IsDataBeingRead = false;
                    }
                }
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "Only a single connection can be read manually.", "OK");
            }
        }

        /// <summary>
        /// Ends the manual read and clears the guard. A new ReadConnection can start right after
        /// this.
        /// </summary>
        [RelayCommand]
        public void StopReadingConnection()
        {
            if (this.readingConnectionCancellationTokenSource != null)
            {
                // Cancel is called before Dispose so that both background tasks observe the
                // cancellation.
                this.readingConnectionCancellationTokenSource.Cancel();
                this.readingConnectionCancellationTokenSource.Dispose();
                this.readingConnectionCancellationTokenSource = null;
                this.IsDataBeingRead = false;
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "No connection is being read.", "OK");
            }
        }

        /// <summary>
        /// Returns the form to the new-connection state. The flag surrounds the whole method, so
        /// clearing the selection does not call Reset again from the change hook.
        /// </summary>
        [RelayCommand]
        public void Reset()
        {
            this.IsNewConnection = true;
            this.isResetting = true;
            if (this.SelectedStreamConnection != null)
            {
                // Setting the selection to null runs OnSelectedStreamConnectionChanged. There the
                // flag skips Reset, and only the title is set back to "Adding New Connection".
                this.SelectedStreamConnection = null;
            }

            this.IpAddress = "";
            this.PortNumber = "";

            this.PortName = "";
            this.BaudRate = "";

            this.Description = "";
            this.isResetting = false;
        }
        #endregion

        /// <summary>
        /// DataBeingRead is cleared at the start of each call, so it shows only the latest batch
        /// and not every batch received so far.
        /// </summary>
        private void HandleDataReadCallback(string[] data)
        {
            this.DataBeingRead = "";

            foreach (var d in data)
            {
                // Keeps the three characters starting at index 3. For example, "ABCDEFGH" gives
                // "DEF". Each entry must be at least six characters long, or Substring throws.
                var rawData = d.Substring(3, 3);
                // Each line starts with the current UTC date and time and ends with CRLF, so a
                // batch of two entries makes two lines.
                var dataToDisplay = $"[{DateTime.UtcNow.ToShortDateString() + " " + DateTime.UtcNow.ToLongTimeString()}]: {rawData} \r\n";
                this.DataBeingRead += dataToDisplay;
            }
        }

        /// <summary>
        /// Generated-property hook that runs after the selection changes. A null value
        /// (deselection) clears the form unless Reset is already running. A non-null value loads
        /// that connection's fields and switches the connection type to match.
        /// </summary>
        partial void OnSelectedStreamConnectionChanged(IStreamConnection? value)
        {
            if (value == null)
            {
                if (!this.isResetting)
                {
                    this.Reset();
                }

                this.ConnectionDetailsTitle = "Adding New Connection";
            }
            else
            {
                this.IsNewConnection = false;
                // The title uses the connection's ToString, so its format is whatever that type
                // produces.
                this.ConnectionDetailsTitle = "Updating " + value.ToString();

                this.Description = value.Description;

                // Only the fields for the matching type are filled. The other pair keeps whatever
                // values it already had.
                if (value is TcpSocketConnection tcpSocketConnection)
                {
                    this.IpAddress = tcpSocketConnection.IpAddress;
                    this.PortNumber = tcpSocketConnection.PortNumber.ToString();
                    this.ConnectionTypeSelected = ConnectionTypeSelected.TcpSocketConnectionSelected;
                }

                if (value is SerialPortConnection serialPortConnection)
                {
                    this.PortName = serialPortConnection.PortName;
                    this.BaudRate = serialPortConnection.BaudRate.ToString();
                    this.ConnectionTypeSelected = ConnectionTypeSelected.SerialPortConnnectionSelected;
                }
            }
        }

        /// <summary>
        /// Syncs StreamConnections with the manager without clearing it, so the list on screen is
        /// changed item by item. For example, the list [A, B, C] with fetched [B', D] becomes [A,
        /// B', C], then [A, B', C, D], and finally [B', D].
        /// </summary>
        private void FetchStreamConnections()
        {
            var fetchedConnections = this.dataStreamReaderManager.FetchConnections();

            fetchedConnections.ForEach(c =>
            {
                // IndexOf matches by Equals. Removing the item and inserting it again at the same
                // index puts the fetched instance there (such as one with an updated description)
                // and raises change notifications.
                var index = this.StreamConnections.IndexOf(c);
                if (index >= 0)
                {
                    this.StreamConnections.Remove(c);
                    this.StreamConnections.Insert(index, c);
                }
                else
                {
                    this.StreamConnections.Add(c);
                }
            });

            // After the first loop every fetched connection is in the list, so any extra count
            // means some stale entries are left.
            if (this.StreamConnections.Count > fetchedConnections.Count)
            {
                // A snapshot is used for the loop because removing items while enumerating the
                // collection itself would throw.
                foreach (var c in this.StreamConnections.ToList())
                {
                    if (!fetchedConnections.Contains(c))
                    {
                        this.StreamConnections.Remove(c);
                    }
                }
            }
        }

        private bool TryCreateIPEndPoint(string ipAddress, string portNumber, out IPEndPoint? ipEndPoint)
        {
            var ipAddressWithPortNumber = ipAddress + ":" + portNumber;
            try
            {
                ipEndPoint = NetworkAddresses.CreateIPEndPoint(ipAddressWithPortNumber);
                return true;
            }
            catch (FormatException fe)
            {
                this.logger.LogError(fe, fe.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", fe.Message ?? "", "OK");
                ipEndPoint = null;
                return false;
            }
        }

        /// <summary>
        /// Joins the inputs as "portName:baudRate" (for example "COM3" and "9600" become
        /// "COM3:9600"). Format errors are handled the same way as in TryCreateIPEndPoint and
        /// produce a null connection.
        /// </summary>
        private bool TryCreateSerialPortConnection(string portName, string baudRate, out SerialPortConnection? serialPortConnection)
        {
            var portNameWithBaudRate = portName + ":" + baudRate;
            try
            {
                serialPortConnection = NetworkAddresses.CreateSerialPortConnection(portNameWithBaudRate);
                return true;
            }
            catch (FormatException fe)
            {
                this.logger.LogError(fe, fe.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", fe.Message ?? "", "OK");
                serialPortConnection = null;
                return false;
            }
        }
    }
}
