using NetTopologySuite.Geometries;
using UglyToad.PdfPig;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulTests.Reports;

/// <summary>
/// A project with one of each kind of area, and what the report tests read back.
/// </summary>
public static class ReportSamples
{
    private static readonly GeometryFactory Factory = new(new PrecisionModel(), 4326);

    public static readonly DateTime Day = new(2024, 5, 1, 10, 30, 0, DateTimeKind.Utc);

    // A 1x1 PNG, for the map image and the logo.
    public static byte[] Png => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    public static Project Project()
    {
        var guardLine = Factory.CreateLineString([new(1.0, 51.0), new(1.2, 51.1)]);
        return new Project
        {
            Id = 42,
            Name = "Bay Cable",
            Description = "Export cable",
            ModifiedDate = Day,
            ProjectPoints = { new ProjectPoint(Factory.CreatePoint(new Coordinate(1.5, 51.25))) { Name = "BuoyA", Description = "Wave buoy", Type = 3, Color = 4 } },
            GuardAreas = { new GuardArea(guardLine) { Name = "Guard", Description = "Cable route", InnerBufferZone = guardLine.Buffer(0.01), OuterBufferZone = guardLine.Buffer(0.02), Type = 1, Color = 1 } },
            BoundaryAreas = { new BoundaryArea(Factory.CreatePolygon([new(1, 51), new(2, 51), new(2, 52), new(1, 52), new(1, 51)])) { Name = "Site", Description = "Wind farm site" } },
            SurveyLines = { new SurveyLine(Factory.CreateLineString([new(1.1, 51.05), new(1.3, 51.15)])) { Name = "Line1", Description = "Survey" } },
        };
    }

    /// <summary>
    /// The text of every page, without white space (the layout breaks lines where it likes).
    /// </summary>
    public static string PdfText(MemoryStream pdf)
    {
        using var document = PdfDocument.Open(pdf.ToArray());
        return string.Concat(document.GetPages().Select(p => p.Text)).Replace(" ", "");
    }

    public static void AssertHolds(string pdfText, params string[] entries)
    {
        foreach (var entry in entries)
            Assert.Contains(entry.Replace(" ", ""), pdfText);
    }
}
