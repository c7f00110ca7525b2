/*
 * Tests a vessel position against guard-area buffer zones and restricted-area polygons, and
 * compares the vessel's guard-area CPA distance with a limit. The two buffer tests build the point
 * with X as latitude and Y as longitude, while the restricted-area test uses X as longitude. Each
 * geometry must therefore be stored in the axis order its test uses.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using WatchfulModels.ProjectAreas;

namespace WatchfulModels.Utilities
{
    public abstract class GuardAreaInteractions
    {
        public static bool VesselInsideOuterArea(GuardArea guardArea, Vessel vessel)
        {
            var reader = new WKTReader();
            Geometry geographyPolyBuffer = guardArea.OuterBufferZone;
            Point myShipPosition = new Point(vessel.Latitude, vessel.Longitude);

            // Within is false for a point lying exactly on the zone boundary.
            bool inside = myShipPosition.Within(geographyPolyBuffer);

            return inside;
        }

        public static bool VesselInsideInnerArea(GuardArea guardArea, Vessel vessel)
        {
            var reader = new WKTReader();
            Geometry geographyPolyBuffer = guardArea.InnerBufferZone;
            Point myShipPosition = new Point(vessel.Latitude, vessel.Longitude);

            bool inside = myShipPosition.Within(geographyPolyBuffer);

            return inside;
        }

        public static bool VesselInsidePolygon(RestrictedArea restrictedArea, Vessel vessel)
        {
            var reader = new WKTReader();
            Polygon geographyPolyBuffer = restrictedArea.Geometry;
            Point myShipPosition = new Point(vessel.Longitude, vessel.Latitude);

            // A restricted area with no geometry counts as not containing the vessel.
            if (geographyPolyBuffer == null)
                return false;

            // Contains is also false for a point exactly on the polygon's edge.
            bool inside = geographyPolyBuffer.Contains(myShipPosition);

            return inside;
        }

        public static bool GCPAWithinMinimum(in Vessel vessel, double distance)
        {
            // The comparison is strict, so a CPA equal to the limit counts as outside, which
            // GCPAOutsideMinimum reports with >=. For any non-NaN distance exactly one of the two
            // is true; with NaN both return false.
            if (vessel.GuardAreaCPA.Distance < distance)
            {
                
                return true;
            }

            return false;
        }

        public static bool GCPAOutsideMinimum(in Vessel vessel, double distance)
        {
            if (vessel.GuardAreaCPA.Distance >= distance)
            {
                
                return true;
            }

            return false;
        }
    }
}
