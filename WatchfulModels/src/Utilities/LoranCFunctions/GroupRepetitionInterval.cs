namespace WatchfulModels.Utilities.LoranCFunctions;

/// <summary>
/// A LORAN-C chain: its designator and its master and secondary stations.
/// </summary>
public class GroupRepetitionInterval
{
    public int Designator { get; set; }
    public List<LoranStation> Stations { get; set; } = new();

    public GroupRepetitionInterval()
    {
    }

    /// <summary>
    /// Copies the stations too, so times written on the copy leave the original alone.
    /// </summary>
    public GroupRepetitionInterval(GroupRepetitionInterval other)
    {
        Designator = other.Designator;
        Stations = other.Stations.Select(s => new LoranStation
        {
            _designation = s._designation,
            _name = s._name,
            _latitude = s._latitude,
            _longitude = s._longitude,
            _emissionDelay = s._emissionDelay,
            IsMaster = s.IsMaster,
            TimeInSeconds = s.TimeInSeconds
        }).ToList();
    }
}
