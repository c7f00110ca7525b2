/*
 * Converts a MAUI graphics point into a Mapsui MPoint by copying its X and Y coordinates.
 */
using Mapsui;

namespace WatchfulAppMaui.Extensions
{
    public static class PointExtensions
    {
        public static MPoint ToMPoint(this Microsoft.Maui.Graphics.Point point) => new MPoint(point.X, point.Y);
    }
}
