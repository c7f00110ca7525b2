/*
 * Exports the same two gear entries, one of them deleted, and a two-point own-vessel track for the
 * week after Day as PDF, GPX and KML. Each test checks how its format names, places and marks the
 * removed gear.
 */
using System.Xml.Linq;
using WatchfulCore.Reports;
using WatchfulModels;
using WatchfulModels.Enums;
using static WatchfulTests.Reports.ReportSamples;

namespace WatchfulTests.Reports;

public class FishingGearReportTests
{
    private static readonly DateTime End = Day.AddDays(7);
    private static readonly List<FishingGear> Gear =
    [
        new() { Id = 7, DateTime = Day, GearType = FishingGearType.Lobster, Description = "Lobster pots", VesselName = "Crab One", Latitude = 51.5, Longitude = 1.25 },
        new() { Id = 8, DateTime = Day, GearType = FishingGearType.Lobster, Description = "Lifted string", VesselName = "Crab One", Latitude = 51.6, Longitude = 1.35, Deleted = true },
    ];
    /// <summary>
    /// Two own-vessel positions an hour apart, both inside the period; they form the track in GPX
    /// and KML.
    /// </summary>
    private static readonly List<VesselHistory> Track = [new(235000009, 51.4, 1.2, 5, 90) { CreatedDate = Day }, new(235000009, 51.45, 1.3, 5, 90) { CreatedDate = Day.AddHours(1) }];

    [Fact]
    public void FishingGearReportPdfListsThePeriodsGearMarkingRemovedGear()
    {
        using var pdf = PDF.CreateFishingGearReport(Day, End, 235000009, "Guardian", "Bay Cable", Gear, Track);

        // Deleted gear is still listed, with its description prefixed by [REMOVED].
        AssertHolds(PdfText(pdf), "Fishing Gear Report Introduction", "Guardian", "Bay Cable", "Lobster pots", "[REMOVED] Lifted string", "Crab One");
    }

    [Fact]
    public void FishingGearGpxHoldsTheGearAsWaypointsAndTheOwnTrack()
    {
        using var gpx = GPX.CreateFishingReportGPX(Day, End, Gear, Track);

        XNamespace g = "http://www.topografix.com/GPX/1/1";
        var root = XDocument.Load(gpx).Root!;
        // Active gear is named fg_ plus its Id and deleted gear removed_ plus its Id; latitude and
        // longitude are attributes.
        Assert.Equal(new[] { "fg_7:51.5,1.25", "removed_8:51.6,1.35" }, root.Elements(g + "wpt").Select(w => $"{w.Element(g + "name")!.Value}:{w.Attribute("lat")!.Value},{w.Attribute("lon")!.Value}"));
        Assert.Equal(new[] { "51.4,1.2", "51.45,1.3" }, root.Descendants(g + "trkpt").Select(p => $"{p.Attribute("lat")!.Value},{p.Attribute("lon")!.Value}"));
    }

    [Fact]
    public void FishingGearKmlHoldsActiveAndRemovedGearAndTheOwnTrack()
    {
        using var kml = KML.CreateFishingGearKML(Day, End, Gear, Track);

        XNamespace k = "http://www.opengis.net/kml/2.2";
        var placemarks = XDocument.Load(kml).Descendants(k + "Placemark").ToDictionary(p => p.Element(k + "name")!.Value, p => p.Descendants(k + "coordinates").Single().Value.Trim());
        // KML writes longitude, latitude, altitude, and names deleted gear X_ plus its Id.
        Assert.Equal("1.25,51.5,0", placemarks["fg_7"]);
        Assert.Equal("1.35,51.6,0", placemarks["X_8"]);
        // The track's coordinates come one vertex per line.
        Assert.Equal(new[] { "1.2,51.4,0", "1.3,51.45,0" }, placemarks["Own Vessel"].Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries));
    }
}
