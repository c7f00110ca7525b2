/*
 * Wraps each kind of map entity in a Mapsui point feature, placed at its longitude and latitude
 * and holding the entity itself. Every subclass overrides Clone the same way: it builds a fresh
 * feature of its own type around the same entity. CopyTo then moves this feature's current point
 * and all its fields onto that feature, so the clone matches the original in type, entity,
 * position and fields.
 */
using Mapsui.Layers;
using WatchfulModels;
using WatchfulModels.Interfaces;

namespace WatchfulMapsui.Features;

/// <summary>
/// A point at the entity's position, longitude as X and latitude as Y (EPSG:4326, the providers'
/// system), holding the entity.
/// </summary>
public abstract class WatchfulFeature(IMapEntity entity) : PointFeature(entity.Longitude, entity.Latitude), IWatchfulFeature
{
    /// <summary>
    /// Kept as given; a clone's constructor gets this same reference back through Entity.
    /// </summary>
    public IMapEntity Entity { get; } = entity;

    /// <summary>
    /// ProjectingProvider projects clones, so a clone keeps its class and entity, with this
    /// feature's position and fields.
    /// </summary>
    protected WatchfulFeature CopyTo(WatchfulFeature clone)
    {
        // The clone starts at the entity's degrees, so overwriting it with Point.X and Point.Y
        // stops a feature already projected to metres from reverting when cloned.
        clone.CoordinateVisitor((_, _, setter) => setter(Point.X, Point.Y));
        foreach (var field in Fields) clone[field] = this[field];
        return clone;
    }
}

public class CommunicationFeature(Communication communication) : WatchfulFeature(communication)
{
    /// <summary>
    /// The cast back cannot fail, since the constructor accepted only a Communication.
    /// </summary>
    public override object Clone() => CopyTo(new CommunicationFeature((Communication)Entity));
}

public class FishingGearFeature(FishingGear fishingGear) : WatchfulFeature(fishingGear)
{
    public override object Clone() => CopyTo(new FishingGearFeature((FishingGear)Entity));
}

public class HealthSafetyEnvironmentEventFeature(HealthSafetyEnvironmentEvent hseEvent) : WatchfulFeature(hseEvent)
{
    public override object Clone() => CopyTo(new HealthSafetyEnvironmentEventFeature((HealthSafetyEnvironmentEvent)Entity));
}

public class LoggedVesselFeature(LoggedVessel loggedVessel) : WatchfulFeature(loggedVessel)
{
    public override object Clone() => CopyTo(new LoggedVesselFeature((LoggedVessel)Entity));
}

public class OwnVesselFeature(OwnVessel ownVessel) : WatchfulFeature(ownVessel)
{
    public override object Clone() => CopyTo(new OwnVesselFeature((OwnVessel)Entity));
}

public class VesselFeature(Vessel vessel) : WatchfulFeature(vessel)
{
    public override object Clone() => CopyTo(new VesselFeature((Vessel)Entity));
}

public class WeatherEventFeature(WeatherEvent weatherEvent) : WatchfulFeature(weatherEvent)
{
    public override object Clone() => CopyTo(new WeatherEventFeature((WeatherEvent)Entity));
}

public class WildlifeFeature(WatchfulModels.Wildlife.Wildlife wildlife) : WatchfulFeature(wildlife)
{
    public override object Clone() => CopyTo(new WildlifeFeature((WatchfulModels.Wildlife.Wildlife)Entity));
}
