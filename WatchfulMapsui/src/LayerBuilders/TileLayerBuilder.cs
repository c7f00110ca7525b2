/*
 * Turns the one file reported by TileFileManager.GetImportedFile into map layers. A .shp shapefile
 * becomes a half-transparent rasterized layer of grey shapes, and a .mbtiles database becomes a
 * tile layer. Failures are logged and leave the list empty, so a bad import does not stop the
 * caller.
 */
using BruTile;
using BruTile.MbTiles;
using Mapsui.Layers;
using Mapsui.Nts.Providers.Shapefile;
using Mapsui.Providers;
using Mapsui.Rendering;
using Mapsui.Styles;
using Mapsui.Tiling.Layers;
using Microsoft.Extensions.Logging;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WatchfulMapsui.Managers;

namespace WatchfulMapsui.LayerBuilders
{
    public static class TileLayerBuilder
    {
        /// <summary>
        /// Registers the code page encodings that .NET Core leaves out by default, so attribute
        /// text in legacy code pages can be decoded. It runs once, before any member of the class
        /// is used.
        /// </summary>
        static TileLayerBuilder()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Returns at most one layer. Other extensions yield an empty list, and so do upper-case
        /// ones such as ".SHP", because the comparison is case-sensitive.
        /// </summary>
        public static IEnumerable<ILayer> CreateFromFilesInApplicationDataFolder(ILogger logger)
        {
            var layers = new List<ILayer>();
            var path = TileFileManager.GetImportedFile();
            if (path != null)
            {
                try
                {
                    var extension = Path.GetExtension(path);
                    if (extension == ".shp")
                    {
                        layers.Add(CreateShapefileLayer(path));
                    }
                    if (extension == ".mbtiles")
                    {
                        layers.Add(CreateMbTileLayer(path));
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, ex.Message);
                }
            }

            return layers;
        }

        private static ILayer CreateShapefileLayer(string path)
        {
            // Shapefile coordinates are read as longitude/latitude (EPSG:4326) and reprojected to
            // EPSG:3857 to match the map.
            var layer = new Layer("Shapefile - " + Path.GetFileNameWithoutExtension(path) ){ 
                DataSource = new ProjectingProvider(new ShapeFile(path) { CRS = "EPSG:4326" }) { CRS = "EPSG:3857" },
                Style = new VectorStyle{Fill = new Brush(Color.Gray)},
            };
            // Wraps the vector layer so it is drawn as a rasterized PNG image at half opacity.
            return new RasterizingLayer(layer, 250, null, 1, RenderFormat.Png) { Opacity = 0.5, Enabled = true };
        }

        private static TileLayer CreateMbTileLayer(string path) {
            var name = "Tile - " + Path.GetFileNameWithoutExtension(path);
            // The database is opened read-only, so the tile layer does not write to the imported
            // file.
            return new TileLayer(new MbTilesTileSourceWatchful(new SQLiteConnectionString(path, SQLiteOpenFlags.ReadOnly, true), null, MbTilesType.BaseLayer, true, true)) {Name = name};
        }
    }
}
