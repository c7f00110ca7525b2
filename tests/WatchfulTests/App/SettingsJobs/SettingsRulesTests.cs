/*
 * Tests MMSI and e-mail parsing, the default report dates and their reset when the day changes,
 * the fishing gear range check, and how a measurement unit setting is read from configuration.
 */
using Microsoft.Extensions.Configuration;
using WatchfulAppMaui.ViewModels;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels.Extensions;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulTests.App.SettingsJobs;

/// <summary>
/// The rules the sign-in, e-mail list, reports and settings pages rest on.
/// </summary>
[Collection(nameof(AppCollection))]
public class SettingsRulesTests(RunningApp app)
{
    [Fact]
    public void AnMmsiIsUpToNineDigitsAndAnEmailAddressIsABareAddress()
    {
        Assert.True(ValidationsHelper.TryParseMmsi("257123450", out var mmsi));
        Assert.Equal(257123450u, mmsi);
        // Each of these is rejected: zero, ten digits, a minus sign, a leading space, a letter
        // among the digits and an empty string.
        Assert.All(new[] { "0", "1000000000", "-257123450", " 257123450", "2571234S0", "" }, text => Assert.False(ValidationsHelper.TryParseMmsi(text, out _)));

        Assert.True(ValidationsHelper.IsEmailValid("master@guardian.example"));
        // An address with no @, a display-name form, two @ signs or only a space is refused.
        Assert.All(new[] { "master.guardian.example", "Master <master@guardian.example>", "master@@guardian.example", " " }, text => Assert.False(ValidationsHelper.IsEmailValid(text)));
    }

    [Fact]
    public async Task ReportDatesDefaultToTheDaysBeforeFollowTheDayAndAGearRangeMustEndAfterItStarts()
    {
        await app.ChosenAsync();
        var page = app.OnMainThread(() => app.Get<ReportsViewModel>());
        var today = DateTime.Today;
        // The daily report defaults to yesterday, and the gear range runs from two days before
        // today through yesterday.
        Assert.Equal((today.AddDays(-1), today.AddDays(-2), today.AddDays(-1)), (page.DailyReportDate.Date, page.FishingGearReportStartDate.Date, page.FishingGearReportEndDate.Date));

        // A new day (the midnight service's event) puts a chosen date back to the day before.
        app.Set(() => page.DailyReportDate = today.AddDays(-10));
        // The event is written straight into the app event hub's channel, and the page moves the
        // daily date from ten days back to yesterday.
        await app.Get<AppEventHub>().Events.Writer.WriteAsync(new CurrentDayChangedEvent(today));
        Assert.True(await RunningApp.Eventually(() => page.DailyReportDate == today.AddDays(-1)));

        // Equal start and end dates are refused, so the start must be strictly earlier than the
        // end.
        app.Set(() => page.FishingGearReportEndDate = page.FishingGearReportStartDate);
        Assert.Equal(new[] { "Error: Invalid Date Range: Start date must be before End date." }, await app.Tap(() => page.SaveFishingGearReportCommand.ExecuteAsync(null)));
    }

    [Fact]
    public void TheUnitIsKeptByName()
    {
        IConfiguration Setting(string? unit) => new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["DefaultMeasurementUnit"] = unit }).Build();
        Assert.Equal(MeasurementUnits.Cables, Setting("Cables").GetMeasurementUnits("DefaultMeasurementUnit", MeasurementUnits.Meters));
        Assert.Equal(MeasurementUnits.Meters, Setting(null).GetMeasurementUnits("DefaultMeasurementUnit", MeasurementUnits.Meters));
        // The unit name must match exactly, including case: lowercase throws, while a missing
        // value falls back to Meters.
        Assert.Throws<Exception>(() => Setting("cables").GetMeasurementUnits("DefaultMeasurementUnit", MeasurementUnits.Meters));
    }
}
