/*
 * AIS sentences from the simulator go through the app's intake until StaticState holds the target
 * vessel. Clicking the vessel on the map opens its view popup, whose log button leads to an edit
 * form that is saved into the local logged vessels repository. The second test first has an
 * invalid visual-target form refused, then runs a full log, edit and delete cycle through
 * MapPageDriver.LogEditDeleteAsync.
 */
using WatchfulAppMaui.CustomContentView.MapPopups.Vessels;
using WatchfulAppMaui.Services;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulCore;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using ButtonsMask = Microsoft.Maui.Controls.ButtonsMask;

namespace WatchfulTests.App.MapJobs;

/// <summary>A vessel inspected on the map, and vessels logged as targets.</summary>
[Collection(nameof(AppCollection))]
public class VesselJobsTests(RunningApp app)
{
    [Fact]
    public async Task AVesselClickedOnTheMapShowsItsCpaDistanceAndBearingAndIsLogged()
    {
        var project = await MapPageDriver.ChooseProjectAsync(app);
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        // The target lies north-east of the own vessel at 50.6 N 1.3 W and steers 225, toward the
        // south-west.
        var target = new VesselSimulator { MMSI = 235010008, Name = "INSPECTED", Latitude = 50.64, Longitude = -1.26, CourseOverGround = 225, SpeedOverGround = 9 };
        Assert.True(await RunningApp.Eventually(() =>
        {
            // The position and static reports are sent again on every try; Wait blocks because the
            // predicate passed to Eventually is synchronous.
            MapPageDriver.SendAsync(app, AisSimulator.message_1(target), AisSimulator.message_5(target)).Wait();
            Thread.Sleep(300);
            // Name comes from the static report, while CPA needs both vessels' positions; both
            // must be in place before the test goes on.
            return StaticState.Vessels.TryGetValue(target.MMSI, out var v) && v.Name == "INSPECTED" && v.VesselCPA.Valid;
        }));
        var vessel = StaticState.Vessels[target.MMSI];
        // Its repeated reports keep one stored row.
        Assert.Equal(1, MapPageDriver.StoredRows(app, target.MMSI));

        // Clicked once the map's vessel layer has fetched it.
        var service = app.Get<ObservableMapPopupService>();
        // The click is repeated until the map's vessel layer has fetched the target and the view
        // popup opens.
        Assert.True(await RunningApp.Eventually(() =>
        {
            MapPageDriver.Click(app, ButtonsMask.Primary, vessel.Latitude, vessel.Longitude);
            Thread.Sleep(300);
            return service.MapPopup is VesselViewPopup;
        }));
        var popup = await MapPageDriver.PopupAsync<SelectedVesselViewModel>(app, "VesselViewPopup");
        Assert.Equal(("INSPECTED", target.MMSI), (popup.HeaderTitle, popup.Mmsi));
        // The popup's CPA, distance and bearing must equal the vessel's own formatted values.
        Assert.Equal((vessel.VesselCPA.DCPAToString(), vessel.ActiveAreaDistanceBearing.DistanceToString(), vessel.ActiveAreaDistanceBearing.BearingToString()),
            (popup.Cpa, popup.DistanceToActiveArea, popup.BearingToActiveArea));
        // A non-empty CPA keeps the comparison above from passing on two empty strings.
        Assert.NotEqual("", popup.Cpa);
        // The button is found by exact text, including its leading spaces and line break.
        await MapPageDriver.PressAsync(app, "     Open in\nMarine Traffic");
        // The host writes browser launches to its log, here with the target's MMSI in the address.
        Assert.Contains($"[BROWSER] https://www.marinetraffic.com/en/ais/details/ships/{target.MMSI}", app.LogLines);

        await MapPageDriver.PressAsync(app, "Log Vessel");
        var form = await MapPageDriver.PopupAsync<SelectedLoggedVesselViewModel>(app, "EditPopup");
        // The form opened from the vessel is pre-filled with the vessel's name and the AIS target
        // method.
        Assert.Equal(("INSPECTED", TargetMethod.Ais), (form.VesselName.Value, form.SelectedTargetMethod.Value));
        app.Set(() => { form.Description.Value = "Crossing ahead"; form.SelectedThreatRating.SetBindableValue(ThreatRating.Medium); form.SelectedTypeOfVessel.SetBindableValue(TypeOfVessel.Cargo); });
        await MapPageDriver.PressAsync(app, "Save");
        // Single fails unless exactly one logged row for this project has the target's MMSI.
        var logged = Assert.Single(await app.Get<LocalLoggedVesselsRepository>().GetEntityListAsync(1, project.ProjectId!.Value), l => l.MMSI == target.MMSI);
        // The course of 225 comes from the AIS report, not from the form.
        Assert.Equal((ThreatRating.Medium, TypeOfVessel.Cargo, TargetMethod.Ais, 225.0), (logged.ThreatRating, logged.TypeOfVessel, logged.TargetMethod, logged.TargetCourseOverGround));
    }

    [Fact]
    public async Task AVisualTargetIsLoggedFromItsFieldsEditedAndDeletedAndWrongFieldsAreRefused()
    {
        var projectId = (await MapPageDriver.ChooseProjectAsync(app)).ProjectId!.Value;
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);

        // An empty name and a speed out of range are refused by their rules.
        MapPageDriver.ContextMenu(app, 50.62, -1.32, "Log Vessel");
        var form = await MapPageDriver.PopupAsync<SelectedLoggedVesselViewModel>(app, "EditPopup");
        // Dialogs shown before Save are counted so that only new ones are searched below.
        var shown = app.Host.Dialogs.Shown.Count;
        // "120" exceeds the 99.99 maximum for speed, and the empty name fails its rules.
        app.Set(() => (form.VesselName.Value, form.Description.Value, form.TargetSpeedOverGround.Value) = ("", "Small boat", "120"));
        await MapPageDriver.PressAsync(app, "Save");
        Assert.True(await RunningApp.Eventually(() => app.Host.Dialogs.Shown.Skip(shown).Contains("Error: Unable to save. Please review the form.")));
        // The empty name gets the Required and minimum length messages, but not the maximum length
        // one.
        Assert.Equal(new[] { "Field is required.", "Field has a minimum length of 3." }, form.VesselName.Errors);
        Assert.Equal(new[] { "Field has a maximum value of 99.99." }, form.TargetSpeedOverGround.Errors);

        var repository = app.Get<LocalLoggedVesselsRepository>();
        // The position differs from the refused form's, and the saved entry is found by its
        // position within 1e-6 degrees.
        var (saved, edited) = await MapPageDriver.LogEditDeleteAsync<SelectedLoggedVesselViewModel, LoggedVessel>(app, "Log Vessel", 50.625, -1.325,
            form =>
            {
                // An entry logged from the menu away from the own vessel defaults to the visual
                // target method.
                Assert.Equal(TargetMethod.Visual, form.SelectedTargetMethod.Value);
                (form.VesselName.Value, form.MMSI.Value, form.Description.Value) = ("RIB ALPHA", "235010009", "Survey tender");
                (form.TargetCourseOverGround.Value, form.TargetSpeedOverGround.Value, form.SelectedTime.Value) = ("45", "3.5", new TimeOnly(10, 15));
                form.SelectedThreatRating.SetBindableValue(ThreatRating.High);
                form.SelectedTypeOfVessel.SetBindableValue(TypeOfVessel.Pleasure);
                (form.OwnLatitude.Value, form.OwnLongitude.Value) = ("50.5", "-1.5");
                // This command replaces the typed 50.5 N 1.5 W with the own vessel's 50.6 N 1.3 W,
                // as the assertion on the saved entry shows.
                form.SetOwnPositionCommand.Execute(null);
            },
            form => form.SelectedThreatRating.SetBindableValue(ThreatRating.Low),
            () => repository.GetEntityListAsync(1, projectId));
        // The MMSI text "235010009" is stored as an unsigned number.
        Assert.Equal(("RIB ALPHA", 235010009u, TargetMethod.Visual, ThreatRating.High, TypeOfVessel.Pleasure), (saved.Name, saved.MMSI, saved.TargetMethod, saved.ThreatRating, saved.TypeOfVessel));
        // The saved time is compared as the local time of day, against the 10:15 that was entered.
        Assert.Equal((45.0, 3.5, 50.6, -1.3, new TimeOnly(10, 15)), (saved.TargetCourseOverGround, saved.TargetSpeedOverGround, saved.OwnLatitude, saved.OwnLongitude, TimeOnly.FromDateTime(saved.DateTime.ToLocalTime())));
        // The edit changed only the threat rating; the name is kept.
        Assert.Equal((ThreatRating.Low, "RIB ALPHA"), (edited.ThreatRating, edited.Name));

        // After a delete the popup shows again.
        MapPageDriver.ContextMenu(app, 50.63, -1.33, "Log Vessel");
        // The edit form must open again for a new entry after the earlier one was deleted.
        await MapPageDriver.PopupAsync<SelectedLoggedVesselViewModel>(app, "EditPopup");
    }
}
