using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.CPA;

namespace WatchfulMapsui.Extensions
{
    /// <summary>
    /// CPA results as map geometry. X is longitude and Y is latitude, as the CPA functions write
    /// them; an unset coordinate counts as 0.
    /// </summary>
    public static class CPAExtensions
    {
        /// <summary>
        /// The target's closest point and the own vessel's point at that time.
        /// </summary>
        public static MultiPoint ToMultiPoint(this VesselCPA cpa) =>
            new(new[]
            {
                new Point(cpa.X ?? 0, cpa.Y ?? 0),
                new Point(cpa.OwnVesselX ?? 0, cpa.OwnVesselY ?? 0)
            });

        /// <summary>
        /// The target's closest point and the nearest point of the guard area.
        /// </summary>
        public static MultiPoint ToMultiPoint(this GuardAreaCPA cpa) =>
            new(new[]
            {
                new Point(cpa.X ?? 0, cpa.Y ?? 0),
                new Point(cpa.GuardAreaCPAX ?? 0, cpa.GuardAreaCPAY ?? 0)
            });

        /// <summary>
        /// From the target to its closest point, across to the own vessel's point at that time and
        /// back to the own vessel.
        /// </summary>
        public static LineString ToCPALineString(this Vessel vessel, OwnVessel ownVessel) =>
            new(new[]
            {
                new Coordinate(vessel.Longitude, vessel.Latitude),
                new Coordinate(vessel.VesselCPA.X ?? 0, vessel.VesselCPA.Y ?? 0),
                new Coordinate(vessel.VesselCPA.OwnVesselX ?? 0, vessel.VesselCPA.OwnVesselY ?? 0),
                new Coordinate(ownVessel.Longitude, ownVessel.Latitude)
            });

        /// <summary>
        /// From the target to its closest point and on to the nearest point of the guard area.
        /// </summary>
        public static LineString ToGuardAreaCPALineString(this Vessel vessel) =>
            new(new[]
            {
                new Coordinate(vessel.Longitude, vessel.Latitude),
                new Coordinate(vessel.GuardAreaCPA.X ?? 0, vessel.GuardAreaCPA.Y ?? 0),
                new Coordinate(vessel.GuardAreaCPA.GuardAreaCPAX ?? 0, vessel.GuardAreaCPA.GuardAreaCPAY ?? 0)
            });
    }
}
