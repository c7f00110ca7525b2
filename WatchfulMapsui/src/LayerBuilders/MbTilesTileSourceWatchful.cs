using BruTile;
using BruTile.MbTiles;
using SQLite;

namespace WatchfulMapsui.LayerBuilders;

/// <summary>
/// The tile source of an imported .mbtiles file: BruTile.MbTiles' source, read through sqlite-net.
/// </summary>
public class MbTilesTileSourceWatchful(SQLiteConnectionString connectionString, ITileSchema? schema = null, MbTilesType type = MbTilesType.None,
    bool determineZoomLevelsFromTilesTable = false, bool determineTileRangeFromTilesTable = false)
    : MbTilesTileSource(connectionString, schema, type, determineZoomLevelsFromTilesTable, determineTileRangeFromTilesTable);
