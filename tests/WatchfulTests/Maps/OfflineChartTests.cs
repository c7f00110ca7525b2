/*
 * Imports chart files through the static TileFileManager and checks what MapBuilder and
 * DailyProgressReportMapBuilder make of them. An .mbtiles file becomes a tile layer that
 * MapImageGenerator renders. A shapefile set becomes a rasterized vector layer, and it also
 * switches off the online charts on the live map. CreateLayers reflects the import state at the
 * moment it is called, so calling it before and after an import gives different layers.
 * MakeMbtiles writes the minimal SQLite tables that a one-tile chart needs.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Tiling.Layers;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using SkiaSharp;
using WatchfulMapsui;
using WatchfulMapsui.LayerBuilders;
using WatchfulMapsui.Managers;
using WatchfulTests.CoreIntake;

namespace WatchfulTests.Maps;

[Collection(nameof(StaticStateCollection))]
public class OfflineChartTests
{
    /// <summary>
    /// A one-tile chart (zoom 0, all red) imported from an .mbtiles file is drawn on the map.
    /// </summary>
    [Fact]
    public async Task ImportedMbtilesChartIsDrawnFromItsTiles()
    {
        using var app = new MapApp();
        TileFileManager.ImportMbtilesFile(MakeMbtiles(Directory.CreateTempSubdirectory(), "chart"));

        var map = app.Get<WatchfulMapsui.MapBuilder>().Create();
        // The layer is named after the imported file's base name.
        Assert.IsType<TileLayer>(Assert.Single(map.Layers.FindLayer("Tile - chart")));
        // The full Web Mercator square, which the single zoom-0 tile covers. At 256 by 256, one
        // image pixel matches one tile pixel.
        var world = new MRect(-20037508.34, -20037508.34, 20037508.34, 20037508.34);
        var image = await MapImageGenerator.Create(map, world, 256, 256, 1);

        using var bitmap = SKBitmap.Decode(image.Stream.ToArray());
        // Every pixel of the tile is red, so any pixel inside the rendered square must be red.
        Assert.Equal(SKColors.Red, bitmap.GetPixel(128, 64));
    }

    [Fact]
    public void OnlineChartsGiveWayToAnImportedChartAndAShapeSetMustBeWhole()
    {
        using var app = new MapApp();
        var builder = app.Get<WatchfulMapsui.MapBuilder>();
        // With nothing imported, both online layers start out enabled.
        Assert.All(builder.CreateLayers().Where(l => l.Name is "OpenStreetMap" or "OpenSeaMap"), l => Assert.True(l.Enabled));

        var source = Directory.CreateTempSubdirectory();
        var shp = Path.Combine(source.FullName, "zones.shp");
        // NetTopologySuite rings must be closed, so the first corner is repeated at the end.
        var square = new Polygon(new LinearRing([new(1, 51), new(2, 51), new(2, 52), new(1, 52), new(1, 51)]));
        Shapefile.WriteAllFeatures([new Feature(square, new AttributesTable { { "id", 1 } })], shp);
        // Empty companion files are enough; only their presence matters, as the later deletion
        // shows.
        foreach (var extension in new[] { ".cpg", ".prj", ".qmd" })
            File.WriteAllText(Path.ChangeExtension(shp, extension), "");
        TileFileManager.ImportShapeFile(shp);

        // With a chart imported, both online charts are switched off on the live map; the daily
        // report map keeps the seamarks on.
        var layers = builder.CreateLayers().ToList();
        Assert.All(layers.Where(l => l.Name is "OpenStreetMap" or "OpenSeaMap"), l => Assert.False(l.Enabled));
        Assert.True(app.Get<DailyProgressReportMapBuilder>().CreateLayers([], [], []).Single(l => l.Name == "OpenSeaMap").Enabled);
        // The shapefile layer comes wrapped in a RasterizingLayer, whose source layer holds the
        // vector features.
        var shapes = (Layer)Assert.IsType<RasterizingLayer>(layers.Single(l => l.Name == "Shapefile - zones")).SourceLayer;
        var zone = Assert.Single(MapApp.Features(shapes));
        // The square's east edge at 2E, once projected, is the feature's maximum X.
        Assert.Equal(MapApp.Projected(2, 52).X, zone.Extent!.MaxX, 3);

        // A shape set missing a companion file is refused, and the earlier import stays.
        File.Delete(Path.ChangeExtension(shp, ".qmd"));
        Assert.Throws<FileNotFoundException>(() => TileFileManager.ImportShapeFile(shp));
        Assert.EndsWith("zones.shp", TileFileManager.GetImportedFile());
        source.Delete(true);
    }

    /// <summary>An .mbtiles file holding one red 256 by 256 PNG tile at zoom 0.</summary>
    internal static string MakeMbtiles(DirectoryInfo folder, string name)
    {
        using var bitmap = new SKBitmap(256, 256);
        bitmap.Erase(SKColors.Red);
        using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        var path = Path.Combine(folder.FullName, name + ".mbtiles");
        // Pooling is off, so disposing the connection closes the file before the import reads it.
        using (var connection = new SqliteConnection($"Data Source={path};Pooling=False"))
        {
            connection.Open();
            var command = connection.CreateCommand();
            // At zoom 0 there is a single tile, so column 0 and row 0 address it whichever row
            // order the reader uses.
            command.CommandText = "CREATE TABLE metadata (name TEXT, value TEXT); CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB);" +
                "INSERT INTO metadata VALUES ('name', $name), ('format', 'png'); INSERT INTO tiles VALUES (0, 0, 0, $tile);";
            command.Parameters.AddWithValue("$name", name);
            command.Parameters.AddWithValue("$tile", png.ToArray());
            command.ExecuteNonQuery();
        }
        return path;
    }
}
