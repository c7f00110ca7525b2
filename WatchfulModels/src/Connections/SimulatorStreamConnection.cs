namespace WatchfulModels.Connections;

/// <summary>
/// The built-in simulator; it is never stored.
/// </summary>
public class SimulatorStreamConnection : BaseModel, IStreamConnection
{
    public string Description { get; set; } = "Simulator";
    public string Connection => "Simulator";

    public override string ToString() => Description;
}
