/*
 * Each test first calls ReadyAsync to choose a project and put the own vessel at 50.6, -1.3. It
 * then gives MapPageDriver.LogEditDeleteAsync a context-menu item, a map position, an action that
 * fills the new form, an action that edits it, and a read of the stored list for client 1 and that
 * project. The driver hands back the entry as saved and as edited, and the test checks their
 * fields. The weather test fills its form through a local Pick helper rather than through
 * view-model properties.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.Services;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Wildlife;

namespace WatchfulTests.App.MapJobs;

/// <summary>Each entry logged from the map's context menu, edited from the entry list and deleted.</summary>
[Collection(nameof(AppCollection))]
public class LoggingJobsTests(RunningApp app)
{
    /// <summary>
    /// Chooses the project before placing the vessel and returns the project's id. If that id is
    /// null, .Value throws, so the test stops here.
    /// </summary>
    private async Task<int> ReadyAsync()
    {
        var project = await MapPageDriver.ChooseProjectAsync(app);
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        return project.ProjectId!.Value;
    }

    [Fact]
    public async Task FishingGearIsLoggedEditedAndDeleted()
    {
        var projectId = await ReadyAsync();
        var repository = app.Get<LocalFishingGearRepository>();
        // The first lambda fills the new form, the second makes the edit, and the third reads back
        // what the repository holds.
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedFishingGearViewModel, FishingGear>(app, "Log Fishing Gear", 50.611, -1.311,
            form => { form.SelectedFishingGearType.SetBindableValue(FishingGearType.Lobster); (form.VesselName.Value, form.Description.Value) = ("Gear Ten", "Pots"); },
            form => form.Description.Value = "Pots and a dan buoy",
            () => repository.GetEntityListAsync(1, projectId));
        // The saved vessel position is the own vessel's (50.6, -1.3), not the map point (50.611,
        // -1.311) where the entry was logged.
        Assert.Equal((FishingGearType.Lobster, "Gear Ten", 50.6, -1.3), (saved.GearType, saved.VesselName, saved.VesselLatitude, saved.VesselLongitude));
        Assert.Equal("Pots and a dan buoy", edited.Description);
    }

    [Fact]
    public async Task WildlifeIsLoggedWithASpeciesOfItsTypeEditedAndDeleted()
    {
        var projectId = await ReadyAsync();
        var repository = app.Get<LocalWildlifeRepository>();
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedWildlifeViewModel, Wildlife>(app, "Log Wildlife", 50.612, -1.312,
            form =>
            {
                form.SelectedWildlifeType.SetBindableValue(WildlifeType.Seal);
                // The species offered must be the seal species repository's names, in the same
                // order, once Seal is chosen.
                Assert.Equal(app.Get<LocalSealSpeciesRepository>().GetEntityList().Select(s => s.Name), form.SpeciesList);
                // Takes the last species so the check below can compare it with the repository's
                // last entry.
                form.SelectedSpecies.Value = form.SpeciesList[^1];
                form.SelectedWildlifeAction.SetBindableValue(WildlifeAction.NoAction);
                form.SelectedDirectionOfTravel.SetBindableValue(CardinalDirection.N);
                form.Description.Value = "Hauled out";
            },
            form => form.SelectedWildlifeAction.SetBindableValue(WildlifeAction.AvoidanceChangeCourse),
            () => repository.GetEntityListAsync(1, projectId));
        Assert.Equal((WildlifeType.Seal, app.Get<LocalSealSpeciesRepository>().GetEntityList()[^1].Name), (saved.WildlifeType, saved.Species));
        // The edit changes only the action, so the species chosen when logging must still be
        // there.
        Assert.Equal((WildlifeAction.AvoidanceChangeCourse, saved.Species), (edited.WildlifeAction, edited.Species));
    }

    [Fact]
    public async Task WeatherObservationIsLoggedEditedAndDeleted()
    {
        var projectId = await ReadyAsync();
        var repository = app.Get<LocalWeatherEventsRepository>();
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedWeatherEventViewModel, WeatherEvent>(app, "Log Weather", 50.613, -1.313,
            form => Pick(WindStrength.Force5.GetDescription(), CardinalDirection.N.GetDescription(), SeaState.Moderate.GetDescription(), SeaSwell.Low.GetDescription(), SeaVisibility.High.GetDescription()),
            form => Pick(WindStrength.Force7.GetDescription()),
            () => repository.GetEntityListAsync(1, projectId));
        Assert.Equal((WindStrength.Force5, SeaState.Moderate, SeaVisibility.High), (saved.WindStrength, saved.SeaState, saved.SeaVisibility));
        Assert.Equal(WindStrength.Force7, edited.WindStrength);

        // Chosen in the popup's pickers, wind strength first, as a user does.
        void Pick(params string[] items)
        {
            // Pickers are taken in visual-tree order, and the items go to them by position. The
            // edit passes one item, so wind strength must be the first picker.
            var pickers = app.Get<ObservableMapPopupService>().MapPopup.GetVisualTreeDescendants().OfType<Picker>().ToList();
            for (var i = 0; i < items.Length; i++)
                pickers[i].SelectedItem = items[i];
        }
    }

    [Fact]
    public async Task HseEventIsLoggedAtTheOwnVesselEditedAndDeleted()
    {
        var projectId = await ReadyAsync();
        var repository = app.Get<LocalHealthSafetyEnvironmentEventRepository>();
        // The position passed equals the own vessel's, matching atOwnVessel: true.
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedHealthSafetyEnvironmentEventViewModel, HealthSafetyEnvironmentEvent>(app, "Log H.S.E. Event", 50.6, -1.3,
            form => { form.SelectedHealthSafetyEnvironmentType.SetBindableValue(HealthSafetyEnvironmentType.VesselDrill); form.Description.Value = "Man overboard drill"; },
            form => form.Description.Value = "Fire drill",
            () => repository.GetEntityListAsync(1, projectId), atOwnVessel: true);
        Assert.Equal((HealthSafetyEnvironmentType.VesselDrill, "Man overboard drill"), (saved.HealthSafetyEnvironmentType, saved.Description));
        Assert.Equal("Fire drill", edited.Description);
    }

    [Fact]
    public async Task RadioCallsAndASecuriteCallAreLoggedEditedAndDeleted()
    {
        var projectId = await ReadyAsync();
        var repository = app.Get<LocalCommunicationsRepository>();
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedCommunicationViewModel, Communication>(app, "Log Communication", 50.615, -1.315,
            form => { form.SelectedCommunicationType.SetBindableValue(CommunicationType.Radio); form.SelectedCallType.SetBindableValue(CallType.Routine); form.Description.Value = "Called guard vessel"; },
            form => form.SelectedCallType.SetBindableValue(CallType.TargetVessel),
            () => repository.GetEntityListAsync(1, projectId));
        // After saving, the routine call type was chosen; after the edit, it is replaced by
        // TargetVessel.
        Assert.Equal((CommunicationType.Radio, CallType.Routine), (saved.CommunicationType, saved.CallType));
        Assert.Equal(CallType.TargetVessel, edited.CallType);

        // A Securite call opens with its call type chosen.
        var (securite, _) = await MapPageDriver.LogEditDeleteAsync<SelectedCommunicationViewModel, Communication>(app, "Log Securite Call", 50.616, -1.316,
            form => { Assert.Equal(CallType.Securitee, form.SelectedCallType.Value); form.Description.Value = "Securite: cable laying at KP 3"; },
            form => { }, () => repository.GetEntityListAsync(1, projectId));
        // The Securite entry is stored as an Auto communication even though the form never set a
        // communication type.
        Assert.Equal((CallType.Securitee, CommunicationType.Auto), (securite.CallType, securite.CommunicationType));
    }
}
