using Mapsui;
using SkiaSharp;
using WatchfulMapsui;
using WatchfulModels;
using WatchfulTests.CoreIntake;

namespace WatchfulTests.Maps;

[Collection(nameof(StaticStateCollection))]
public class MapImageTests
{
    /// <summary>
    /// The daily report's chart: no tile server answers here, so the online layers stay empty and
    /// the project areas and the day's gear are drawn over the background.
    /// </summary>
    [Fact]
    public async Task DailyReportMapIsRenderedIntoAPngOfTheAskedSize()
    {
        using var app = new MapApp();
        app.SignIn();
        var gear = new FishingGear { Latitude = 51.5, Longitude = 1.5, DateTime = DateTime.UtcNow };
        var map = app.Get<DailyProgressReportMapBuilder>().Create(new[] { gear }, [], []);
        var (southWest, northEast) = (MapApp.Projected(1, 51), MapApp.Projected(2, 52));
        var extent = new MRect(southWest.X, southWest.Y, northEast.X, northEast.Y);

        var image = await MapImageGenerator.Create(map, extent, 400, 300, 1);

        using var bitmap = SKBitmap.Decode(image.Stream.ToArray());
        Assert.Equal((400, 300), (bitmap.Width, bitmap.Height));
        Assert.Equal((400, 300), (image.Width, image.Height));
        // The gear's symbol (an orange placeholder) sits just above the centre of the extent.
        Assert.Contains(Enumerable.Range(130, 20).Select(y => bitmap.GetPixel(200, y)), p => p.Red > 200 && p.Green is > 100 and < 200 && p.Blue < 80);
    }
}
