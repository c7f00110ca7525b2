using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;

namespace WatchfulMapsui;

/// <summary>
/// A layer that reads its features from an assignable provider on each request. It has no features
/// and no extent while DataSource is null.
/// </summary>
public class WatchfulMemoryLayer : BaseLayer
{
    public WatchfulMemoryLayer() : this("MemoryLayer")
    {
    }

    public WatchfulMemoryLayer(string layerName) : base(layerName)
    {
    }
    
    public IProvider DataSource { get; set; }

    /// <summary>
    /// Passed to the provider with every request as the coordinate system of the query box.
    /// </summary>
    public string CRS { get; set; }

    public override IEnumerable<IFeature> GetFeatures(MRect box, double resolution)
    {
        // If the box is infinitely small no feature should be returned.
        if (box.Width == 0 || box.Height == 0) return new List<IFeature>();

        // Expand the extent a little because of resolution issues - see https://github.com/Mapsui/Mapsui/issues/222
        var extent = box.Grow(
            SymbolStyle.DefaultWidth * 2 * resolution,
            SymbolStyle.DefaultHeight * 2 * resolution);

        var fetchInfo = new FetchInfo(
            new MSection(extent, resolution), 
            CRS, 
            ChangeType.Discrete);
        // Blocks the calling thread until the provider finishes. A null DataSource gives an empty
        // result rather than an error.
        return DataSource?.GetFeaturesAsync(fetchInfo).Result ?? Array.Empty<IFeature>();
    }

    /// <summary>
    /// Null while no DataSource is set.
    /// </summary>
    public override MRect Extent => DataSource?.GetExtent();
}
