/*
 * Measures how far a vessel is from an area outline, and tests whether two segments cross, using
 * Mapsui MPoint values with X as longitude and Y as latitude. DistanceToActiveArea walks
 * consecutive coordinates of the area geometry and calls FindDistanceToSegment for each pair,
 * keeping the nearest result. FindDistanceToSegment finds the closest point in plain degree space,
 * then measures to it with Geographic.Distance in the given unit string. DoLinesIntersect works on
 * its own and uses neither of the others.
 */
using Mapsui;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using WatchfulModels;

namespace WatchfulModels.Utilities
{
    public class Interactions
    {
        // http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
        public static double FindDistanceToSegment(MPoint pt, MPoint p1, MPoint p2, out MPoint closest, string units = "N")
        {

            // dx and dy are the segment's direction; when both are zero the segment has collapsed
            // to a single point.
            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;

            if ((dx == 0) && (dy == 0))
            {
                // It's a point not a line segment.
                closest = p1;
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
                // Here closest is p1 itself rather than a copy, unlike the clamped cases below,
                // which build new MPoints.
                return Geographic.Distance(pt.Y, pt.X, p1.Y, p1.X, units);
            }

            // Calculate the t that minimizes the distance.
            double t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0)
            {
                // A t below 0 or above 1 means the perpendicular foot lies beyond an end of the
                // segment, so the closest point is clamped to that end.
                closest = new MPoint(p1.X, p1.Y);
            }
            else if (t > 1)
            {
                closest = new MPoint(p2.X, p2.Y);
            }
            else
            {
                // Example: p1 (0,0), p2 (2,0) and pt (1,1) give dx 2, dy 0 and t = 2/4 = 0.5, so
                // closest is (1,0).
                closest = new MPoint(p1.X + t * dx, p1.Y + t * dy);
            }

            // Y is passed as latitude and X as longitude. units defaults to "N", so the distance
            // comes back in nautical miles.
            return Geographic.Distance(pt.Y, pt.X, closest.Y, closest.X, units);
        }

        // http://www.devextension.com/delphi_and_math/intersect_line_segments
        public static bool DoLinesIntersect(Line L1, Line L2, ref MPoint ptIntersection)
        {
            
            // d is the cross product of the two direction vectors. Zero means the segments are
            // parallel or collinear, and they are then reported as not intersecting.
            double d = (L2.Y2 - L2.Y1) * (L1.X2 - L1.X1) - (L2.X2 - L2.X1) * (L1.Y2 - L1.Y1);
            double n_a = (L2.X2 - L2.X1) * (L1.Y1 - L2.Y1) - (L2.Y2 - L2.Y1) * (L1.X1 - L2.X1);
            double n_b = (L1.X2 - L1.X1) * (L1.Y1 - L2.Y1) - (L1.Y2 - L1.Y1) * (L1.X1 - L2.X1);

            if (d == 0)
                return false;

            double ua = n_a / d;
            double ub = n_b / d;

            // ua and ub are the positions along L1 and L2, and both lying within 0..1, ends
            // included, means the segments cross. Example: (0,0)-(2,2) and (0,2)-(2,0) give d = -8
            // and ua = ub = 0.5, so the point is (1,1).
            if (ua >= 0d && ua <= 1d && ub >= 0d && ub <= 1d)
            {
                // The caller's MPoint is changed in place only when true is returned.
                ptIntersection.X = L1.X1 + ua * (L1.X2 - L1.X1);
                ptIntersection.Y = L1.Y1 + ua * (L1.Y2 - L1.Y1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the shortest distance from the vessel to the active area.
        /// </summary>
        /// <remarks>
        /// Active Area (<see cref="Geometry"/>) can be the Buffer or Polygon of the <see cref="Area"/>
        /// </remarks>
        public static ActiveAreaDistanceBearing DistanceToActiveArea(Geometry activeAreaGeometry, double vesselLongitude, double vesselLatitude, string units = "N")
        {
            var p1 = new MPoint(vesselLongitude, vesselLatitude);
            var activeAreaCoordinates = activeAreaGeometry.Coordinates.ToArray();
            var pts = new List<MPoint>();
            if (activeAreaCoordinates != null)
            {
                foreach (var coordinate in activeAreaCoordinates)
                {
                    pts.Add(new MPoint(coordinate.X, coordinate.Y));
                }
            }

            var sortedDictionary = new Dictionary<double, ActiveAreaDistanceBearing>();

            // Each pair i, i+1 is one edge. A polygon's coordinate list repeats its first point at
            // the end, so the closing edge is included.
            for (int i = 0; i < pts.Count - 1; i++)
            {
                int prevcounter = i;
                int nextcounter = i + 1;

                MPoint closestPoint;

                var activeAreaDistanceBearing = new ActiveAreaDistanceBearing(FindDistanceToSegment(p1, pts[prevcounter], pts[nextcounter], out closestPoint, units), closestPoint, vesselLatitude, vesselLongitude);

                // Entries are keyed by distance, so when two edges are equally far the later one
                // overwrites the earlier.
                sortedDictionary[activeAreaDistanceBearing.Distance] = activeAreaDistanceBearing;

            }

            // With fewer than two coordinates no entry is added, and Min throws
            // InvalidOperationException.
            var theMinValue = sortedDictionary.Keys.Min();
            return sortedDictionary[theMinValue];
        }
    }
}
