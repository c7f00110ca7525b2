namespace WatchfulCore.Reports.Sodena.models;

/// <summary>
/// A position in decimal degrees.
/// </summary>
public class Position
{
    public double latitude { get; set; }
    public double longitude { get; set; }
}

/// <summary>
/// The layer imported marks are put on.
/// </summary>
public class UserLayer
{
}

/// <summary>
/// A mark read from a TurboWin mark file.
/// </summary>
public class Mark
{
    public Mark(Position position, UserLayer layer)
    {
        Position = position;
        Layer = layer;
    }

    public Position Position { get; }
    public UserLayer Layer { get; }
    public string Name { get; set; } = string.Empty;
    public string Comment { get; set; } = string.Empty;
    public int Altitude { get; set; }
    public byte Color { get; set; }
    public byte MarkType { get; set; }
    public DateTime CreationDate { get; set; }
    public DateTime LastModificationDate { get; set; }
}
