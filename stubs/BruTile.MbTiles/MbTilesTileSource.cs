// Stand-in for BruTile.MbTiles: a BruTile tile source that reads the tiles of an .mbtiles file (an
// SQLite database with a `tiles` and a `metadata` table) through sqlite-net.
using BruTile.Predefined;
using SQLite;

namespace BruTile.MbTiles
{
    public enum MbTilesType { None, BaseLayer, Overlay }

    public class MbTilesTileSource : ILocalTileSource
    {
        readonly SQLiteConnectionString connectionString;
        readonly Dictionary<int, TileRange>? tileRanges; // per zoom level, in the file's (TMS) rows

        /// <summary>
        /// Without a schema, a spherical mercator one is made from the file: its zoom levels (from
        /// the tiles themselves, or the metadata's minzoom/maxzoom), its format and its bounds.
        /// With determineTileRangeFromTilesTable, tiles outside those held are not looked up.
        /// </summary>
        public MbTilesTileSource(SQLiteConnectionString connectionString, ITileSchema? schema = null, MbTilesType type = MbTilesType.None,
            bool determineZoomLevelsFromTilesTable = false, bool determineTileRangeFromTilesTable = false)
        {
            this.connectionString = connectionString;
            using var db = new SQLiteConnection(connectionString);
            var metadata = new Dictionary<string, string>();
            foreach (var row in db.Query<MetadataRow>("SELECT name, value FROM metadata")) metadata[row.name] = row.value;

            Name = metadata.GetValueOrDefault("name") ?? Path.GetFileNameWithoutExtension(connectionString.DatabasePath);
            Type = type != MbTilesType.None || !Enum.TryParse(metadata.GetValueOrDefault("type"), true, out MbTilesType fileType) ? type : fileType;
            Attribution = new Attribution(metadata.GetValueOrDefault("attribution"));
            if (determineTileRangeFromTilesTable)
                tileRanges = db.Query<RangeRow>("SELECT zoom_level AS Level, MIN(tile_column) AS MinCol, MAX(tile_column) AS MaxCol, MIN(tile_row) AS MinRow, MAX(tile_row) AS MaxRow FROM tiles GROUP BY zoom_level")
                    .ToDictionary(r => r.Level, r => new TileRange(r.MinCol, r.MinRow, r.MaxCol - r.MinCol + 1, r.MaxRow - r.MinRow + 1));
            Schema = schema ?? new GlobalSphericalMercator(metadata.GetValueOrDefault("format") ?? "png", YAxis.OSM, ZoomLevels(db, metadata, determineZoomLevelsFromTilesTable), Name, Extent(metadata));
        }

        public ITileSchema Schema { get; }
        public string Name { get; }
        public Attribution Attribution { get; }
        public MbTilesType Type { get; }

        /// <summary>The tile's bytes, or null when the file does not hold it.</summary>
        public virtual Task<byte[]?> GetTileAsync(TileInfo tileInfo)
        {
            var index = tileInfo.Index;
            // MBTiles numbers rows from the bottom (TMS); an OSM schema numbers them from the top.
            int row = Schema.YAxis == YAxis.OSM ? (1 << index.Level) - 1 - index.Row : index.Row;
            if (tileRanges != null && (!tileRanges.TryGetValue(index.Level, out var range)
                || index.Col < range.FirstCol || index.Col > range.LastCol || row < range.FirstRow || row > range.LastRow))
                return Task.FromResult<byte[]?>(null);
            return Task.Run(() =>
            {
                using var db = new SQLiteConnection(connectionString);
                return db.ExecuteScalar<byte[]?>("SELECT tile_data FROM tiles WHERE zoom_level = ? AND tile_column = ? AND tile_row = ?", index.Level, index.Col, row);
            });
        }

        static IEnumerable<int> ZoomLevels(SQLiteConnection db, Dictionary<string, string> metadata, bool fromTilesTable)
        {
            if (fromTilesTable) return db.QueryScalars<int>("SELECT DISTINCT zoom_level FROM tiles ORDER BY zoom_level");
            if (int.TryParse(metadata.GetValueOrDefault("minzoom"), out int min) && int.TryParse(metadata.GetValueOrDefault("maxzoom"), out int max))
                return Enumerable.Range(min, max - min + 1);
            return new GlobalSphericalMercator().Resolutions.Keys;
        }

        // The metadata's bounds (west,south,east,north in degrees) in spherical mercator metres.
        static Extent Extent(Dictionary<string, string> metadata)
        {
            var bounds = metadata.GetValueOrDefault("bounds")?.Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            if (bounds is not { Length: 4 }) return new GlobalSphericalMercator().Extent;
            const double r = 6378137;
            double X(double lon) => r * lon * Math.PI / 180;
            double Y(double lat) => r * Math.Log(Math.Tan(Math.PI / 4 + Math.Clamp(lat, -85.06, 85.06) * Math.PI / 360));
            return new Extent(X(bounds[0]), Y(bounds[1]), X(bounds[2]), Y(bounds[3]));
        }

        class MetadataRow
        {
            public string name { get; set; } = "";
            public string value { get; set; } = "";
        }

        class RangeRow
        {
            public int Level { get; set; }
            public int MinCol { get; set; }
            public int MaxCol { get; set; }
            public int MinRow { get; set; }
            public int MaxRow { get; set; }
        }
    }
}
