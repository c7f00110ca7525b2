/*
 * Builds the daily report from fixed sample lists and checks the output three ways: text and
 * images read back from the PDF, worksheet rows in the SpreadsheetML workbook, and a mailed copy
 * caught by the local SmtpStandIn server. The email test points EmailMaker at that server through
 * the WATCHFUL_SMTP_HOST and WATCHFUL_SMTP_PORT environment variables, and restores their earlier
 * values afterwards. Day, Png, Project, PdfText and AssertHolds come from ReportSamples.
 */
using System.Xml.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using MimeKit;
using SmtpServer;
using WatchfulCore.Email;
using WatchfulCore.Reports;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Wildlife;
using static WatchfulLocalSqliteDatabase.Repositories.LocalVesselHistoryRepository;
using static WatchfulTests.Reports.ReportSamples;

namespace WatchfulTests.Reports;

public class DailyReportTests
{
    private static readonly List<Communication> Calls = [new() { DateTime = Day, CallType = CallType.Securitee, Description = "Securite call to Sea Hawk" }];
    /// <summary>
    /// The span from Day to 45 minutes later is expected to appear in the PDF as 00:45:00.
    /// </summary>
    private static readonly List<ReportVessel> AisVessels = [new(235000001, "Northern Star", 30, Day, Day.AddMinutes(45))];
    private static readonly List<FishingGear> Gear = [new() { DateTime = Day, Description = "Lobster pots", VesselName = "Crab One", Latitude = 51.5, Longitude = 1.25 }];
    private static readonly List<WeatherEvent> Weather = [new() { DateTime = Day, WindDirection = CardinalDirection.SW, SeaState = SeaState.Rough }];
    private static readonly List<Wildlife> Wildlife = [new() { DateTime = Day, LoggedByMmsi = 235000009, Species = "Harbour porpoise", Description = "Pod of three" }];
    private static readonly List<HealthSafetyEnvironmentEvent> Hse = [new() { DateTime = Day, HealthSafetyEnvironmentType = HealthSafetyEnvironmentType.VesselDrill, Description = "Man overboard drill" }];
    /// <summary>
    /// One default ARPA vessel is enough for the PDF to carry its "ARPA Vessels" section.
    /// </summary>
    private static readonly List<ARPAVessel> ArpaVessels = [new()];
    private static readonly List<LoggedVessel> Logged = [new() { DateTime = Day, Name = "Sea Hawk", ThreatRating = ThreatRating.High, Latitude = 51.5, Longitude = 1.5, OwnLatitude = 51.4, OwnLongitude = 1.4, Description = "Crossing the cable route" }];

    private static MemoryStream DailyReportPdf()
    {
        // The PNG bytes are written into a fresh stream and passed as a 1 by 1 map image.
        var map = new MemoryStream();
        map.Write(Png);
        // Calls fills two argument positions of the builder.
        return PDF.CreateDailyReport(Day, Calls, AisVessels, Gear, Weather, Wildlife, Hse, Calls, ArpaVessels, Logged,
            new PDF.MapImage(1, 1, map), Png, "235000009", "Guardian", "Bay Cable", Project().BoundaryAreas.First(), NullLogger.Instance);
    }

    [Fact]
    public void DailyReportPdfHoldsEveryEntryOfTheDay()
    {
        using var pdf = DailyReportPdf();

        var text = PdfText(pdf);
        AssertHolds(text, "Daily Report for Vessel: Guardian", "Bay Cable", "Site", "Man overboard drill", "Vessel Drill",
            "Weather Overview Table", "Rough", "Sea Hawk", "High Threat", "Crossing the cable route", "Securite call to Sea Hawk",
            "Lobster pots", "Crab One", "Harbour porpoise", "Pod of three", "Northern Star", "Fishing", "00:45:00", "ARPA Vessels",
            "End of Daily Progress Report", "Page 1 of");
        // The cover carries the logo and the map image.
        using var document = UglyToad.PdfPig.PdfDocument.Open(pdf.ToArray());
        // Page 1 holds exactly these two images.
        Assert.Equal(2, document.GetPage(1).GetImages().Count());
    }

    [Fact]
    public void DailyReportSpreadsheetHoldsTheLoggedVesselRows()
    {
        // Null is passed for the map image and the boundary area; the spreadsheet builder is
        // expected to run without either.
        using var xml = EXCEL.CreateEXCEL(Day, Calls, AisVessels, Gear, Weather, Wildlife, Hse, Calls, ArpaVessels, Logged,
            null!, Png, "235000009", "Guardian", "Bay Cable", null!, NullLogger.Instance);

        // SpreadsheetML names its worksheets and cells in this namespace.
        XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        var sheets = XDocument.Load(xml).Root!.Elements(ss + "Worksheet").ToList();
        Assert.Equal(new[] { "Weather Reports", "Logging Reports" }, sheets.Select(s => (string)s.Attribute(ss + "Name")!));
        // Each row becomes its cell values joined by '|', so a whole row can be matched by
        // substring.
        var rows = sheets[1].Descendants(ss + "Row").Select(r => string.Join("|", r.Descendants(ss + "Data").Select(d => d.Value))).ToList();
        var row = Assert.Single(rows, r => r.Contains("Sea Hawk"));
        Assert.Contains("Crossing the cable route", row);
    }

    [Fact]
    public void ReportEmailReachesTheMailServerWithItsAttachments()
    {
        var folder = Directory.CreateTempSubdirectory("watchful-mail").FullName;
        using var server = new SmtpStandIn(folder);
        server.Start();
        // The current values are saved so the finally block can put them back even if sending
        // throws.
        var (host, port) = (Environment.GetEnvironmentVariable("WATCHFUL_SMTP_HOST"), Environment.GetEnvironmentVariable("WATCHFUL_SMTP_PORT"));
        Environment.SetEnvironmentVariable("WATCHFUL_SMTP_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("WATCHFUL_SMTP_PORT", server.Port.ToString());
        using var pdf = DailyReportPdf();
        try
        {
            EmailMaker.SendReportEmail(NullLogger.Instance, "Daily Progress Report for Vessel: Guardian", "Please see attached report.", "report.pdf", pdf,
                [new EmailAddress("office@example.org", "Office", true, false)]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("WATCHFUL_SMTP_HOST", host);
            Environment.SetEnvironmentVariable("WATCHFUL_SMTP_PORT", port);
        }

        // The server stores each received message as an .eml file in the folder, and exactly one
        // must arrive.
        var message = MimeMessage.Load(Assert.Single(Directory.GetFiles(folder, "*.eml")));
        Assert.StartsWith("Daily Progress Report for Vessel: Guardian", message.Subject);
        Assert.Equal("office@example.org", Assert.Single(message.To.Mailboxes).Address);
        var attachment = Assert.IsType<MimePart>(Assert.Single(message.Attachments));
        Assert.Equal("report.pdf", attachment.FileName);
        using var received = new MemoryStream();
        // The attachment is decoded from its transfer encoding before its text is read.
        attachment.Content.DecodeTo(received);
        Assert.Contains("Guardian", PdfText(received));
        Directory.Delete(folder, true);
    }
}
