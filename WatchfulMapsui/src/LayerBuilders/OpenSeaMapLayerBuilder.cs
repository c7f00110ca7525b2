/*
 * Builds a tile layer of OpenSeaMap seamark tiles fetched over HTTP in spherical Mercator.
 * CreateTileLayer settles the User-Agent and passes it to CreateTileSource, which attaches it to
 * every tile request and uses whatever DefaultCache holds at that moment.
 */
using BruTile.Cache;
using BruTile.Predefined;
using BruTile.Web;
using Mapsui.Tiling.Layers;
using System;
using System.IO;

namespace WatchfulMapsui.LayerBuilders
{
    public static class OpenSeaMapLayerBuilder
    {
        /// <summary>
        /// Read only when a tile source is built, so it must be set before CreateTileLayer is
        /// called to take effect.
        /// </summary>
        public static IPersistentCache<byte[]>? DefaultCache = null;

        public static TileLayer CreateTileLayer(string? userAgent = null)
        {
            // For example, a process whose friendly name is "Chart.exe" sends
            // "user-agent-of-Chart".
            userAgent ??= "user-agent-of-" + Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);

            return new TileLayer(CreateTileSource(userAgent)) { Name = "OpenSeaMap" };
        }

        private static HttpTileSource CreateTileSource(string userAgent)
        {
            var tileSchema = new GlobalSphericalMercator();
            string urlFormat = "https://tiles.openseamap.org/seamark/{z}/{x}/{y}.png";
            var serverNodes = new string[] { "a", "b", "c" };
            string name = "OpenSeaMap";
            string userAgent1 = userAgent;
            // TryAddWithoutValidation adds the header without checking its format, so an unusual
            // agent string does not throw.
            return new HttpTileSource(tileSchema, urlFormat, serverNodes, name: name, persistentCache: DefaultCache, configureHttpRequestMessage: r => r.Headers.TryAddWithoutValidation("User-Agent", userAgent1));
        }
    }
}
