/*
 * Builds a NetTopologySuite polygon from [latitude, longitude] pairs, swapping each pair so that X
 * is longitude and Y is latitude.
 */
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WatchfulModels.Utilities
{
    public static class Geometric
    {
        public static Polygon CreatePolygon(ICollection<double[]> coordinatesCollection)
        {
            LinearRing polyCoordinates = new LinearRing(Array.Empty<Coordinate>());
            Polygon polyGeometry = new Polygon(polyCoordinates);

            // With fewer than three points, or a first point not equal in 2D to the last, the ring
            // stays empty and an empty polygon is returned.
            if (coordinatesCollection.Count > 2)
            {
                Coordinate[] ringCoordinates = coordinatesCollection.Select(x => new Coordinate(x[1], x[0])).ToArray();
                if (ringCoordinates[0].Equals2D(ringCoordinates[ringCoordinates.Length - 1]))
                {
                    polyCoordinates = new LinearRing(ringCoordinates);
                }
            }

            if (polyCoordinates.IsClosed)
            {
                polyGeometry = new Polygon(polyCoordinates);
            }

            return polyGeometry;
        }
    }
}
