/*
 * Checks the plotter and chart exports of the sample project by reading each produced stream back
 * in its format's own layout: XML for GPX, KML and RTZ, text for the text, CSV, Olex and Trax
 * files, and byte offsets for the Psea, Haiyang and Sodena binaries. Each test builds its export
 * from the project field and compares the decoded positions with the sample's points, lines and
 * areas. The Olex and Lowrance tests also write temporary files, and the Lowrance test needs the
 * gpsbabel program to read its file back.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using WatchfulCore.Reports;
using static WatchfulTests.Reports.ReportSamples;

namespace WatchfulTests.Reports;

/// <summary>
/// Each plotter export of the sample project holds its positions in the plotter's own encoding:
/// the point at 51.25N 1.5E, the guard line from 51N 1E, the boundary square 51-52N 1-2E.
/// </summary>
public class PlotterExportTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so the tests that change the project (its
    /// name, a point's date) do not affect the others.
    /// </summary>
    private readonly WatchfulModels.Project project = Project();

    /// <summary>
    /// ToArray copies the whole buffer whatever the stream's Position is, so a stream that has just
    /// been written can be read without rewinding.
    /// </summary>
    private static string Text(MemoryStream ms) => Encoding.UTF8.GetString(ms.ToArray());

    [Fact]
    public void EveryPlotterReadMeIsAPdfOfItsInstructions()
    {
        // Maps each plotter key passed to CreatePlotterInstructions to a title that its PDF must
        // contain.
        var titles = new Dictionary<string, string>
        {
            ["navnet"] = "Furuno NAVNET Data Files", ["windplots"] = "Psea Windplots Data Files", ["olex"] = "OLEX Data Files",
            ["timezero"] = "Timezero Data Files", ["hondex"] = "Hondex Data Files", ["ecdis"] = "ECDIS ROUTE Data Files",
            ["haiyang"] = "SI-TEX / HAIYANG plotter Files", ["sodena"] = "SODENA plotter Files",
        };
        foreach (var (plotter, title) in titles)
        {
            using var readMe = PDF.CreatePlotterInstructions(plotter);
            AssertHolds(PdfText(readMe), title);
        }
    }

    [Fact]
    public void GpxHoldsPointsAsWaypointsAndAreasAsTracksAndRoutes()
    {
        using var gpx = GPX.CreateGPX(project);

        XNamespace g = "http://www.topografix.com/GPX/1/1";
        var root = XDocument.Load(gpx).Root!;
        string LatLon(XElement e) => $"{e.Attribute("lat")!.Value} {e.Attribute("lon")!.Value}";
        // The project has exactly one point, so the GPX file holds a single waypoint, at 51.25N
        // 1.5E.
        Assert.Equal("51.25 1.5", LatLon(Assert.Single(root.Elements(g + "wpt"))));
        Assert.Contains("51.1 1.2", root.Descendants(g + "trkpt").Select(LatLon));
        Assert.Contains("52 2", root.Descendants(g + "rtept").Select(LatLon));
    }

    [Fact]
    public void KmlHoldsEveryAreasCoordinates()
    {
        using var kml = KML.CreateProjectKML(project);

        XNamespace k = "http://www.opengis.net/kml/2.2";
        var document = XDocument.Load(kml);
        // KML writes each coordinate as longitude,latitude,altitude, and one coordinates element
        // can list several on separate lines. Splitting on newlines and trimming gives entries
        // such as "1.5,51.25,0" for the point.
        var coordinates = document.Descendants(k + "coordinates").SelectMany(c => c.Value.Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)).ToList();
        Assert.Contains("1.5,51.25,0", coordinates);
        Assert.Contains("1.2,51.1,0", coordinates);
        Assert.Contains("2,52,0", coordinates);
        Assert.Contains("1.3,51.15,0", coordinates);
        // Each style id is given once, so a styleUrl finds one style.
        var styleIds = document.Descendants(k + "Style").Select(s => s.Attribute("id")!.Value).ToList();
        Assert.Equal(styleIds.Distinct(), styleIds);
    }

    [Fact]
    public void TextAndCsvHoldPositionsInDegreesAndDecimalMinutes()
    {
        using var text = TEXT.CreateText(project);
        // 51.25 degrees is 51 degrees and 0.25 × 60 = 15 minutes. Longitude is padded to three
        // degree digits, so 1.5 becomes 001°30.000'.
        Assert.Contains("  lat: 51°15.000'N", Text(text));
        Assert.Contains("  lon: 001°30.000'E", Text(text));

        using var waypoints = Assert.Single(EXPORT_CSV.CreateWaypoints(project));
        Assert.Contains(",BuoyA,Wave buoy,51°15.000'N,001°30.000'E,", Text(waypoints));
        using var tracks = Assert.Single(EXPORT_CSV.CreateTracks(project));
        Assert.Contains(",Site,Wind farm site,52°00.000'N,002°00.000'E,", Text(tracks));
    }

    [Fact]
    public void OlexFileAndItsGzipHoldPositionsInMinutesWithEachGuardZone()
    {
        using var olex = OLEX.CreateFileFromProject(project);
        // The export is saved to a fresh temporary folder. The gzip is read back in full before
        // the folder is deleted.
        var folder = Directory.CreateTempSubdirectory("watchful-olex").FullName;
        OLEX.SaveCompressedFile(olex, Path.Combine(folder, "olex"), Path.Combine(folder, "olex.gz"));
        using var gzip = new GZipStream(File.OpenRead(Path.Combine(folder, "olex.gz")), CompressionMode.Decompress);
        var text = new StreamReader(gzip).ReadToEnd();
        Directory.Delete(folder, true);

        // The decompressed file must equal the uncompressed stream exactly.
        Assert.Equal(Text(olex), text);
        // Olex gives positions in minutes, latitude first: 52 × 60 = 3120 and 2 × 60 = 120 for the
        // boundary corner, and 51.25 × 60 = 3075 and 1.5 × 60 = 90 for the point.
        Assert.Contains("3120.0000000 120.0000000 ", text);
        Assert.Contains("3075.0000000 90.0000000 ", text);
        Assert.Contains("Navn BuoyA1", text);
        // The outer guard block lists the outer buffer zone, not the inner one.
        var outer = text.Split(Environment.NewLine + Environment.NewLine).Single(b => b.Contains("Object: Outer Guard Area"));
        var first = project.GuardAreas.First().OuterBufferZone.Coordinates[0];
        Assert.Contains((first.Y * 60).ToString("0.0000000", CultureInfo.InvariantCulture) + " " + (first.X * 60).ToString("0.0000000", CultureInfo.InvariantCulture), outer);
    }

    [Fact]
    public void PseaFilesHoldPositionsAsScaledDegrees()
    {
        using var points = PSEA.CreatePoints(project);
        var record = points.ToArray();
        // A point record is 105 bytes. Its latitude digits start at byte 1 and its longitude
        // digits at byte 11.
        Assert.Equal(105, record.Length);
        // 51.25 / 1.66667e-5 is 3074993.8, and the expected digits drop the fraction. Likewise 1.5
        // gives 89999.8, written as 0089999.
        Assert.Equal("3074993", Encoding.ASCII.GetString(record, 1, 7));
        Assert.Equal("0089999", Encoding.ASCII.GetString(record, 11, 7));

        // The header holds the first 59 bytes of a longer project name.
        project.Name = new string('B', 70);
        using var boundary = Assert.Single(PSEA.CreatePSEABoundaryAreas(project));
        var bytes = boundary.ToArray();
        // 132 header bytes, then a 12-byte record (longitude, latitude) per corner.
        var corners = Enumerable.Range(0, 5).Select(i => (lat: BitConverter.ToInt32(bytes, 132 + 12 * i + 4) * 1.66667e-5, lon: BitConverter.ToInt32(bytes, 132 + 12 * i) * 1.66667e-5)).ToList();
        // The square's corners run 51N 1E, 51N 2E, then 52N 2E, so the third corner read back must
        // be 52N 2E to about 0.001 degrees.
        Assert.Equal(52, corners[2].lat, 0.001);
        Assert.Equal(2, corners[2].lon, 0.001);
    }

    [Fact]
    public void FurunoAndHondexCsvHoldPositionsInTheirFormats()
    {
        // The date is fixed so that the Hondex line below carries a known time, 14:05:00.
        project.ProjectPoints.Single().CreatedDate = new DateTime(2024, 5, 1, 14, 5, 0, DateTimeKind.Utc);
        using var waypoints = Assert.Single(FURNO_CSV.CreateWaypoints(project));
        // Furuno writes degrees-minutes-hemisphere with four decimal places: 51-15.0000-N.
        Assert.Contains(",1,1,51-15.0000-N,001-30.0000-E,10,Wave buoy,", Text(waypoints));
        using var tracks = Assert.Single(FURNO_CSV.CreateTracks(project));
        Assert.Contains("3,0,52-00.0000-N,002-00.0000-E,", Text(tracks));

        using var hondex = Assert.Single(HONDEX_CSV.CreateWaypoints(project));
        // Hondex separates degrees and minutes with a colon and puts the hemisphere in its own
        // field.
        Assert.Contains(" 14:05:00,51:15.0000,N,001:30.0000,E,,,0,ft,Wave buoy,WGS84,", Text(hondex));
    }

    [Fact]
    public void HaiyangMarksHoldPositionsInTenThousandthsOfMinutes()
    {
        using var marks = Haiyang.CreateMrk(project);
        var bytes = marks.ToArray();

        // A 12-byte header, then one 72-byte mark for the single point.
        Assert.Equal(12 + 72, bytes.Length);
        Assert.Equal("B.u.o.y.A", Encoding.UTF8.GetString(bytes, 12, 9));
        // Positions are in ten-thousandths of a minute: 1.5 × 60 × 10000 = 900000 at offset 32 of
        // the mark, and 51.25 × 60 × 10000 = 30750000 at offset 36.
        Assert.Equal(900000, BitConverter.ToInt32(bytes, 12 + 32));
        Assert.Equal(30750000, BitConverter.ToInt32(bytes, 12 + 36));
    }

    [Fact]
    public void SodenaFilesHoldAMarkRecordAndTheZonesWithTheirOutlines()
    {
        using var marq = SODENA.CreateMarq(project);
        // The single mark record is 71 bytes long.
        Assert.Equal(71, marq.ToArray().Length);

        var (zones, outlines) = SODENA.CreateZone(project);
        var zone = zones.ToArray()[..95];
        // The first zone record's name is read from byte 1, with its length taken from byte 0.
        Assert.Equal("Site", Encoding.UTF8.GetString(zone, 1, zone[0]));
        // The outline file holds 4 bytes a point of each zone: the boundary, then the guard area's
        // outer and inner zones. The first corner, 51N 1E, lies on the south (0) and west (65535)
        // edges of its box.
        var guard = project.GuardAreas.First();
        var outline = outlines.ToArray();
        // Five boundary points, because the square's first corner is repeated to close it, plus
        // every point of both guard buffer zones, at 4 bytes each.
        Assert.Equal(4 * (5 + guard.OuterBufferZone.NumPoints + guard.InnerBufferZone.NumPoints), outline.Length);
        Assert.Equal(new byte[] { 0, 0, 0xFF, 0xFF }, outline[..4]);
    }

    [Fact]
    public void RtzRouteHoldsThePointsAsWaypoints()
    {
        using var rtz = RTZ.CreateRtz(project);

        XNamespace r = "http://www.cirm.org/RTZ/1/2";
        // The project's only point becomes the route's only waypoint.
        var position = Assert.Single(XDocument.Load(rtz).Descendants(r + "waypoint")).Element(r + "position")!;
        Assert.Equal(("51.25", "1.5"), (position.Attribute("lat")!.Value, position.Attribute("lon")!.Value));
    }

    [Fact]
    public void LowranceUsrHoldsPositionsInLowranceMercator()
    {
        // GPSBabel reads the file back: every waypoint, route leg and trail point within a metre.
        var file = Path.GetTempFileName();
        using (var usr = USR.CreateUSR(project)!)
            File.WriteAllBytes(file, usr.ToArray());
        // Passing -F - makes gpsbabel write its GPX to standard output. That output is read to the
        // end before the temporary file is deleted.
        using var gpsbabel = Process.Start(new ProcessStartInfo("gpsbabel", $"-i lowranceusr -f {file} -o gpx -F -") { RedirectStandardOutput = true })!;
        var gpx = XDocument.Parse(gpsbabel.StandardOutput.ReadToEnd());
        File.Delete(file);

        var read = gpx.Descendants().Where(e => e.Name.LocalName is "wpt" or "rtept" or "trkpt").Select(e => (lat: (double)e.Attribute("lat")!, lon: (double)e.Attribute("lon")!)).ToList();
        var put = project.ProjectPoints.SelectMany(p => p.Geometry.Coordinates).Concat(project.SurveyLines.SelectMany(l => l.Geometry.Coordinates))
            .Concat(project.GuardAreas.SelectMany(a => a.Geometry.Coordinates)).Concat(project.BoundaryAreas.SelectMany(a => a.Geometry.Coordinates)).ToList();
        // The read-back positions are paired with the written ones in order: points, survey lines,
        // guard areas, then boundary areas. The counts must match for the pairing to hold.
        Assert.Equal(put.Count, read.Count);
        foreach (var (coordinate, (lat, lon)) in put.Zip(read))
        {
            Assert.Equal(coordinate.Y, lat, 1e-5); // 1e-5 degrees: about a metre
            Assert.Equal(coordinate.X, lon, 1e-5);
        }
    }

    [Fact]
    public void TraxDatabaseHasAFileForEachKindOfObject()
    {
        // Each database file is keyed by name plus extension. The key order below follows the
        // order in which the files are added.
        var files = TRAX.CreateUDB(project).ToDictionary(f => f.FileName + f.Extension, f => Text(f.MemoryStream));

        Assert.Equal(new[] { "Points.udb", "Lines.udb", "Areas.udb" }, files.Keys);
        // Positions are written as latitude, then longitude, each with six decimal places.
        Assert.Equal("BuoyA;Wave buoy;51.250000 1.500000", files["Points.udb"].Trim());
        Assert.Contains("Guard;Cable route;51.000000 1.000000,51.100000 1.200000", files["Lines.udb"]);
        // An area lists its corners in order, starting from 51N 1E.
        Assert.StartsWith("Site;Wind farm site;51.000000 1.000000,51.000000 2.000000,52.000000 2.000000", files["Areas.udb"]);
    }
}
