namespace WatchfulCore.Reports;

/// <summary>
/// The point types OLEX gives symbols for, numbered as the project's point type codes (1 up).
/// </summary>
public enum OlexMarkerType
{
    Blue = 1,
    Green,
    Red,
    Orange,
    Yellow,
    White,
    Black,
    Pelagic,
    Benthic,
    Piles
}
