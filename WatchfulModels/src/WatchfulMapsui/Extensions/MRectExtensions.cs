/*
 * Formats an MRect as "MinX,MinY,MaxX,MaxY" using the invariant culture. Decimals always use a
 * dot, so they never clash with the comma separators.
 */
using Mapsui;
using System.Globalization;

namespace WatchfulMapsui.Extensions
{
    public static class MRectExtensions
    {
        public static string ToCommaSeparatedValues(this MRect rect)
        {
            return string.Create(CultureInfo.InvariantCulture, $"{rect.MinX},{rect.MinY},{rect.MaxX},{rect.MaxY}");
        }
    }
}
