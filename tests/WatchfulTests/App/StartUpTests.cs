/*
 * Checks the app as it starts. Every page and view model in the app assembly must resolve from the
 * container, and the shell must show four tabs with the map first. The saved connection and the
 * last user must be restored. The log page must show and copy log lines and write them to a file,
 * and an exception left on the UI thread must reach a crash file.
 */
using Microsoft.Maui.Controls;
using System.Reflection;
using WatchfulAppMaui;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulCore;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulCore.Services;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulTests.App;

[Collection(nameof(AppCollection))]
public class StartUpTests(RunningApp app)
{
    [Fact]
    public void EveryPageAndViewModelTheAppRegistersIsCreated()
    {
        // && binds tighter than ||, so a type qualifies either as a Page that is not a Shell, or
        // as a class in the view models namespace whose name ends in ViewModel, other than
        // BaseViewModel.
        var types = typeof(MauiProgram).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.IsPublic && !t.ContainsGenericParameters
                        && (typeof(Page).IsAssignableFrom(t) && !typeof(Shell).IsAssignableFrom(t) || t.Namespace?.StartsWith("WatchfulAppMaui.ViewModels") == true && t.Name.EndsWith("ViewModel") && t != typeof(BaseViewModel)))
            .ToList();

        Assert.Contains(typeof(DashboardPage), types);
        // GetService gives null for an unregistered type, so any page or view model left out of
        // the container fails here.
        Assert.All(types, t => Assert.NotNull(app.OnMainThread(() => app.Host.MauiApp.Services.GetService(t))));

        var shell = Assert.IsType<AppShell>(app.Host.Window.Page);
        Assert.Equal(new[] { "Map", "Dashboard", "Logging", "Settings" }, shell.Items[0].Items.Select(i => i.Title));
        Assert.IsType<MapPage>(app.Host.FirstPage);
    }

    [Fact]
    public async Task StartUpReopensTheSavedConnectionAndSignsTheLastUserInAgain()
    {
        // The saved connection is opened again: its sentences reach the own vessel.
        var own = app.Get<OwnVesselService>();
        var target = new VesselSimulator { MMSI = 235000321, Name = "STARTUP", Latitude = 50.6, Longitude = -1.3, SpeedOverGround = 5 };
        app.NmeaSentences.Enqueue(CompassSimulator.HDT(90));
        app.NmeaSentences.Enqueue(AisSimulator.message_1(target));
        // Heading 90 and the target's MMSI in the shared table show that both the compass sentence
        // and the AIS sentence were decoded.
        Assert.True(await RunningApp.Eventually(() => own.OwnVessel?.TrueHeading == 90 && StaticState.Vessels.ContainsKey(target.MMSI)));

        var userState = app.Get<UserState>();
        Assert.Equal(257123450u, userState.User!.OwnVesselMmsi);
        Assert.True(app.Get<LoginViewModel>().IsLoggedIn);
    }

    [Fact]
    public async Task TheLogPageShowsTheNewestLinesAndCrashesAreLogged()
    {
        var logPage = app.Get<LogPage>();
        // The first button in the row under the label writes a CRITICAL line, which the label in
        // the grid's first child then shows.
        app.Set(() =>
        {
            ((Button)((HorizontalStackLayout)((Grid)logPage.Content).Children[1]).Children[0]).SendClicked();
        });
        var label = (Label)((Grid)logPage.Content).Children[0];
        Assert.True(await RunningApp.Eventually(() => label.Text?.Contains("This is a log line on CRITICAL level") == true));
        Assert.Contains(app.LogLines, l => l.Contains("CRITICAL level"));
        // The second button puts the label's text on the clipboard, which the check below reads
        // back.
        app.Set(() =>
        {
            ((Button)((HorizontalStackLayout)((Grid)logPage.Content).Children[1]).Children[1]).SendClicked();
        });
        Assert.True(await RunningApp.Eventually(() => app.Host.Essentials.GetTextAsync().Result == label.Text));

        var logs = PathUtilities.GetApplicationDataLogsFolder();
        Assert.Contains("CRITICAL level", File.ReadAllText(Directory.GetFiles(logs, "*_logs.txt").Single()));

        // An exception left on the UI thread ends in the crash log.
        app.Host.Dispatcher.Dispatch(() => throw new InvalidOperationException("boom on the UI thread"));
        Assert.True(await RunningApp.Eventually(() => Directory.GetFiles(logs, "*_logs_crash.txt").Any(f => File.ReadAllText(f).Contains("boom on the UI thread"))));
    }
}
