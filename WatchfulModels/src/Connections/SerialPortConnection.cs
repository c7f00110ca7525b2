namespace WatchfulModels.Connections;

public class SerialPortConnection : BaseModel, IStreamConnection
{
    public SerialPortConnection()
    {
    }

    public SerialPortConnection(string portName, int baudRate)
    {
        PortName = portName;
        BaudRate = baudRate;
    }

    public string PortName { get; set; } = string.Empty;
    public int BaudRate { get; set; }
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// A port can be opened once, so the port name alone is the key.
    /// </summary>
    public string Connection => PortName;

    public bool Equals(SerialPortConnection? other) =>
        other is not null && other.PortName == PortName && other.BaudRate == BaudRate;

    public override string ToString() => string.IsNullOrEmpty(Description) ? $"{PortName}:{BaudRate}" : $"{Description} ({PortName}:{BaudRate})";
}
