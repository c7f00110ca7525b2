namespace WatchfulModels.Connections;

/// <summary>
/// A source of NMEA sentences. Connection is the key a reader is kept under; ToString is the text
/// shown for it.
/// </summary>
public interface IStreamConnection
{
    string Connection { get; }
    string Description { get; set; }
    Guid Guid { get; set; }
    DateTime CreatedDate { get; set; }
    DateTime ModifiedDate { get; set; }
}
