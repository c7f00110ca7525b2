/*
 * Saves a logged vessel locally, checks that the synchronisation page counts it, synchronises it
 * to the cloud database, and then switches vessel sync off and on through the page's switch. The
 * page and its view model are built by hand from the app's services on the main thread. Each
 * switch change is awaited until its command and busy flag settle before the next step.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.Cloud;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulTests.CoreSync;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class SynchronizationJobTests(RunningApp app)
{
    [Fact]
    public async Task ANewRecordIsCountedAndSynchronisedNowAndVesselSyncIsSwitchedOffAndOn()
    {
        // The chosen project supplies the ProjectId that the new record needs.
        var project = await app.ChosenAsync();
        // The page and its view model as the first visit makes them: the switch's first toggle
        // comes from its binding, which the view model skips.
        var (page, view) = app.OnMainThread(() =>
        {
            // ActivatorUtilities fills the constructor parameters from the app's service provider,
            // and the view model is passed to the page so that both share it.
            var viewModel = ActivatorUtilities.CreateInstance<SynchronizationViewModel>(app.Host.MauiApp.Services);
            return (viewModel, ActivatorUtilities.CreateInstance<SynchronizationPage>(app.Host.MauiApp.Services, viewModel));
        });
        await page.RefreshLocalEntitiesCommand.ExecuteAsync(null);
        // The count is read as a baseline, since the shared database may already hold local-only
        // records.
        var before = page.LocalOnlyLoggedVesselsCount;
        var logged = new LoggedVessel { ClientId = 1, ProjectId = project.Id, LoggedByMmsi = CoreApp.Mmsi, MMSI = 244660002, DateTime = DateTime.UtcNow, Description = "guard duty" };
        app.Get<LocalLoggedVesselsRepository>().Save(logged);

        await page.RefreshLocalEntitiesCommand.ExecuteAsync(null);
        Assert.Equal(before + 1, page.LocalOnlyLoggedVesselsCount);
        var shown = await app.Tap(() => page.SynchronizeCommand.ExecuteAsync(null));
        Assert.StartsWith("Synchronization: Synchronization complete.", Assert.Single(shown));
        // After synchronising, the local row is marked FromServer and the cloud repository holds
        // the same description under its Guid.
        Assert.Equal(SyncState.FromServer, (await app.Get<LocalLoggedVesselsRepository>().GetEntityAsync(logged.Id)).SyncState);
        Assert.Equal("guard duty", (await app.Get<LoggedVesselsRepository>().GetEntityAsync(logged.Guid)).Description);

        var sync = app.Get<SyncService>();
        var toggle = ((IVisualTreeElement)view).GetVisualTreeDescendants().OfType<Switch>().Single();
        // A toggle runs a command that may still be busy; waiting for both flags keeps the next
        // step from racing it.
        bool Settled() => !page.VesselSyncServiceToggledCommand.IsRunning && !page.IsBusy;
        Assert.True(await RunningApp.Eventually(() => page.IsVesselSyncServiceEnabled && Settled()));
        app.Set(() => toggle.IsToggled = false);
        Assert.True(await RunningApp.Eventually(() => !sync.IsSyncServiceActive("VesselSyncService") && Settled()));
        var userId = app.Get<UserState>().User!.Id;
        // Switching off is stored as the text "False" in the user's settings.
        Assert.Equal("False", (await app.Get<LocalUserSettingsRepository>().GetUserSetting(userId, "VesselSyncService"))!.Value);
        // Switched off, vessels stay local at the next synchronisation.
        await app.Get<LocalVesselsRepository>().SaveAsync(new Vessel { MMSI = 244660003, Name = "Kept", Command = "!AIVDM" });
        await app.Tap(() => page.SynchronizeCommand.ExecuteAsync(null));
        Assert.Contains(await app.Get<LocalVesselsRepository>().GetLocalOnlyEntities(), v => v.MMSI == 244660003);
        app.Set(() => toggle.IsToggled = true);
        Assert.True(await RunningApp.Eventually(() => sync.IsSyncServiceActive("VesselSyncService") && Settled()));
        // Once switched on again, configuration holds "True".
        Assert.Equal("True", app.Get<IConfiguration>()["VesselSyncService"]);

        // A pause and a resume at once restart the cycle one after the other.
        Assert.Equal(new[] { true, true }, await Task.WhenAll(sync.PauseSyncService("TripSyncService"), sync.ResumeSyncService("TripSyncService")).WaitAsync(TimeSpan.FromSeconds(30)));
        // Once both calls complete, the trip sync service is active.
        Assert.True(sync.IsSyncServiceActive("TripSyncService"));
    }
}
