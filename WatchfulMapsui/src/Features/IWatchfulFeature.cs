using WatchfulModels.Interfaces;

namespace WatchfulMapsui.Features;

/// <summary>
/// A map feature made from one of the app's entities; map taps read the entity back from it.
/// </summary>
public interface IWatchfulFeature
{
    IMapEntity Entity { get; }
}
