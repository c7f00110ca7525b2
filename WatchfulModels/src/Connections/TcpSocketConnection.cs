/*
 * A TCP source of NMEA sentences, kept as address text and a port and keyed as address:port.
 */
using System.Net;

namespace WatchfulModels.Connections;

public class TcpSocketConnection : BaseModel, IStreamConnection
{
    public TcpSocketConnection()
    {
    }

    public TcpSocketConnection(IPEndPoint ipEndPoint)
    {
        // The address is stored as text, so equality and the key compare the address string.
        IpAddress = ipEndPoint.Address.ToString();
        PortNumber = ipEndPoint.Port;
    }

    public string IpAddress { get; set; } = string.Empty;
    public int PortNumber { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Connection => $"{IpAddress}:{PortNumber}";

    /// <summary>
    /// The same address and port is the same connection, whatever its description.
    /// </summary>
    public bool Equals(TcpSocketConnection? other) =>
        other is not null && other.IpAddress == IpAddress && other.PortNumber == PortNumber;

    /// <summary>
    /// An empty Description shows just the key; otherwise the description comes first, with the key
    /// in brackets.
    /// </summary>
    public override string ToString() => string.IsNullOrEmpty(Description) ? Connection : $"{Description} ({Connection})";
}
