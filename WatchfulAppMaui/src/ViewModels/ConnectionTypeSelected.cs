namespace WatchfulAppMaui.ViewModels;

/// <summary>
/// The kind of connection being added on the connections page.
/// </summary>
public enum ConnectionTypeSelected
{
    SerialPortConnnectionSelected,
    TcpSocketConnectionSelected
}
