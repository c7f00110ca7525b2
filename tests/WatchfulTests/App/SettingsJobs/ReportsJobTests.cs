/*
 * Saves and mails the daily progress and fishing gear reports of the shared chosen project,
 * reading saved files from the save folder and mails from the SMTP folder. It also sets the map's
 * current extent as the project's default extent.
 */
using System.IO.Compression;
using Mapsui;
using MimeKit;
using UglyToad.PdfPig;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class ReportsJobTests(RunningApp app)
{
    /// <summary>
    /// Makes sure the shared project is chosen first, then builds the page on the main thread and
    /// takes its view model from the binding context.
    /// </summary>
    private async Task<ReportsViewModel> OpenReportsPage()
    {
        await app.ChosenAsync();
        return (ReportsViewModel)app.OnMainThread(() => app.Get<ReportsPage>()).BindingContext;
    }

    /// <summary>
    /// Single demands exactly one .eml in the whole folder addressed to that recipient, so it fails
    /// if none or several were sent.
    /// </summary>
    private MimeMessage MailTo(string address) => Directory.GetFiles(app.Smtp.Folder, "*.eml").Select(f => MimeMessage.Load(f))
        .Single(m => m.To.Mailboxes.Any(a => a.Address == address));

    private static string VesselName(RunningApp app) => app.Get<UserState>().User!.OwnVesselName;

    [Fact]
    public async Task DailyProgressReportIsSavedAsPdfWithTheMapWhenAskedAndAsXmlAndMailedToTheMainList()
    {
        var page = await OpenReportsPage();
        var pdf = Path.Combine(app.SavedFilesFolder, $"{page.DailyReportDate:yyyy_MM_dd}_{VesselName(app)}_daily_progress_report.pdf");
        // Counts the images over all pages of the saved PDF; turning the map on must add exactly
        // one.
        int Images() { using var document = PdfDocument.Open(pdf); return document.GetPages().Sum(p => p.GetImages().Count()); }

        Assert.Contains("Success: File is saved to '" + pdf + ".'", await app.Tap(() => page.SaveDailyProgressReportCommand.ExecuteAsync(null)));
        var withoutMap = Images();
        app.Set(() => page.IsMapVisible = true);
        await app.Tap(() => page.SaveDailyProgressReportCommand.ExecuteAsync(null));
        Assert.Equal(withoutMap + 1, Images());
        // Drawing the map waits for the online charts, which no server answers here.
        app.Set(() => page.IsMapVisible = false);
        await app.Tap(() => page.SaveDailyXMLProgressReportCommand.ExecuteAsync(null));
        Assert.StartsWith("<?xml", File.ReadAllText(Path.ChangeExtension(pdf, ".xml")));

        // The flags (true, false) put this address on the main list. The mail must carry the saved
        // PDF, by file name, as its only attachment.
        app.Get<LocalEmailAddressRepository>().TryAdd(new EmailAddress("master@guardian.example", "Master", true, false));
        Assert.Contains("Success: Email has been sent successfully.", await app.Tap(() => page.EmailDailyProgressReportCommand.ExecuteAsync(null)));
        Assert.Equal(Path.GetFileName(pdf), Assert.Single(MailTo("master@guardian.example").Attachments).ContentDisposition.FileName);
    }

    [Fact]
    public async Task FishingGearReportIsSavedAsOneZipOrMailedToTheSecondaryList()
    {
        var page = await OpenReportsPage();
        await app.Tap(() => page.SaveFishingGearReportCommand.ExecuteAsync(null));
        // The fishing gear export is one zip holding one GPX, one KML and one PDF, compared by
        // sorted extension.
        using (var zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(app.SavedFilesFolder, "*_fishing_gear_report.zip"))))
            Assert.Equal(new[] { ".gpx", ".kml", ".pdf" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).Order());

        // The flags (false, true) put this address on the secondary list, and the mail carries the
        // same three files as attachments.
        app.Get<LocalEmailAddressRepository>().TryAdd(new EmailAddress("fisheries@guardian.example", "Fisheries", false, true));
        Assert.Contains("Success: Email has been sent successfully.", await app.Tap(() => page.EmailFishingGearReportCommand.ExecuteAsync(null)));
        var mail = MailTo("fisheries@guardian.example");
        Assert.StartsWith($"Fishing Gear Report for Vessel: {VesselName(app)}", mail.Subject);
        Assert.Equal(3, mail.Attachments.Count());
    }

    [Fact]
    public async Task TheCurrentExtentBecomesTheProjectsDefaultExtent()
    {
        var page = await OpenReportsPage();
        // A 60,000 by 60,000 square centred at (130,000, 6,930,000). The navigator is given a 600
        // by 600 size before ZoomToBox fits the box, after which the extent button must be shown.
        var extent = new MRect(100_000, 6_900_000, 160_000, 6_960_000);
        app.Set(() =>
        {
            page.MapControl.Map.Navigator.SetSize(600, 600);
            page.MapControl.Map.Navigator.ZoomToBox(extent);
        });
        Assert.True(page.IsExtentButtonVisible);

        await app.Tap(() => page.SetCurrentExtentAsDefaultExtentCommand.ExecuteAsync(null));
        Assert.False(page.IsExtentButtonVisible);
        var saved = app.Get<LocalUserSettingsRepository>().GetDefaultExtent();
        // The saved extent is checked by its rounded centroid, 130,000 and 6,930,000, and by
        // containing the box, rather than by equality.
        Assert.Equal((extent.Centroid.X, extent.Centroid.Y), (Math.Round(saved.Centroid.X), Math.Round(saved.Centroid.Y)));
        Assert.True(saved.Contains(extent));
    }
}
