/*
 * Renders a map into an in-memory bitmap of a given pixel size covering a given extent. ToViewport
 * fits the extent into the image; Create then refreshes the map's data for that viewport, waits
 * for the layers to finish loading and renders with the Skia renderer onto a gray background.
 */
using System.IO;
using static WatchfulCore.Reports.PDF;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Extensions;
using Mapsui.Rendering.Skia;
using System.Threading.Tasks;
using System;

namespace WatchfulMapsui;

public class MapImageGenerator
{
    public static async Task<MapImage> Create(Mapsui.Map map, MRect extent, int imageWidth, int imageHeight, float pixelDensity)
    {
        var renderer = new MapRenderer();
        var viewport = ToViewport(imageWidth, imageHeight, extent);
        
        var fetchInfo = new FetchInfo(viewport.ToSection());
        // Refreshing and then waiting must both finish before rendering, or layers that are still
        // loading would be missing from the bitmap.
        await map.RefreshDataAsync(viewport);
        await map.Layers.WaitForLoadingAsync();
        
        MemoryStream? bitmapStream = renderer.RenderToBitmapStream(viewport, map.Layers, map.RenderService, Mapsui.Styles.Color.Gray, pixelDensity);
        if (bitmapStream == null) throw new InvalidOperationException("The renderer bitmap may not be null");    
        return new MapImage(imageWidth, imageHeight, bitmapStream);
    }

    public static Viewport ToViewport(int imageWidth, int imageHeight, MRect extent)
    {
        // The larger units-per-pixel ratio keeps the whole extent visible. For example, a 10000 by
        // 5000 extent in a 1000 by 1000 image gives max(10, 5) = 10, so the width fills exactly
        // and extra area shows above and below.
        return new Viewport
        {
            Resolution = Math.Max(extent.Width / imageWidth, extent.Height / imageHeight),
            Width = imageWidth,
            Height = imageHeight,
            CenterX = extent.Centroid.X,
            CenterY = extent.Centroid.Y
        };
    }
  
}
