using BruTile.Predefined;
using Mapsui;
using Mapsui.Layers;

namespace WatchfulMapsui.Extensions
{
    public static class LayerExtensions
    {
        /// <summary>
        /// Switches the layer on or off and hands it back, for use inside a list of layers.
        /// </summary>
        public static T Enable<T>(this T layer, bool enabled) where T : ILayer
        {
            layer.Enabled = enabled;
            return layer;
        }

        /// <summary>
        /// The zoom range the tile schema has resolutions for.
        /// </summary>
        public static MMinMax GetMinMaxResolutions(this GlobalSphericalMercator schema)
        {
            var resolutions = schema.Resolutions.Values.Select(r => r.UnitsPerPixel).ToList();
            return new MMinMax(resolutions.Min(), resolutions.Max());
        }
    }
}
