/*
 * Each test drives the running app's map page the way a user would. It finds controls in the
 * page's visual tree, acts on them through the shared RunningApp, and uses RunningApp.Eventually
 * to wait for effects that arrive asynchronously. The trip test follows the trip bar into the
 * local trip and vessel status repositories, then through a logout and login. The tracking test
 * compares the viewport centre with the own vessel's position in spherical Mercator. The chart
 * test hands a file to the picker through an environment variable. The layer test checks that the
 * list's controls write through to the Mapsui layers and that hovering fills the cursor read-outs.
 */
using System.Text.RegularExpressions;
using Mapsui.Projections;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.CustomContentView;
using WatchfulAppMaui.ViewModels;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Utilities;
using WatchfulTests.CoreSync;

namespace WatchfulTests.App.MapJobs;

/// <summary>Trip and vessel status, tracking the own vessel, an offline chart, the layer list and the cursor read-outs.</summary>
[Collection(nameof(AppCollection))]
public class MapPageTests(RunningApp app)
{
    [Fact]
    public async Task ATripAndItsVesselStatusAreSavedResetAndPickedUpAgainAtTheNextSignIn()
    {
        // The project id returned here keys the trip and status lookups below, together with
        // client 1 and the test MMSI.
        var projectId = (await MapPageDriver.ChooseProjectAsync(app)).ProjectId!.Value;
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        var map = app.Get<MapViewModel>();
        var (trips, statuses) = (app.Get<LocalTripRepository>(), app.Get<LocalVesselStatusRepository>());
        // Latest returns null when no trip is found for client 1, this project and the MMSI, or
        // when that trip has no status; the last assertion of the test relies on this null once
        // the trip has ended.
        VesselStatus? Latest() => trips.TryFindLatestTrip(1, projectId, CoreApp.Mmsi, out var trip) && statuses.TryFindLatestVesselStatus(1, projectId, CoreApp.Mmsi, trip!.Guid, out var status) ? status : null;
        // The trip bar's controls: the trip button, the status picker, Save and Reset.
        var controls = app.OnMainThread(() => ((Grid)MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == "Start Trip").Parent).Children.Cast<View>().ToArray());
        // The bar's children are read by position, so the grid must keep the order of trip button,
        // picker, Save and Reset, or these casts fail.
        var (tripButton, status, save, reset) = ((Button)controls[0], (Picker)controls[1], (Button)controls[2], (Button)controls[3]);
        void Click(Button button) => app.Set(() => button.SendClicked());

        Click(tripButton);
        // Starting a trip swaps the button text and enables the status picker, and the first
        // stored status is Loading.
        Assert.True(await RunningApp.Eventually(() => tripButton.Text == "End Trip" && status.IsEnabled));
        Assert.Equal(VesselStatusType.Loading, Latest()!.VesselStatusType);

        // A changed status is offered for saving; Reset takes it back, Save keeps it.
        app.OnMainThread(() => status.SelectedIndex = (int)VesselStatusType.Transit);
        // Setting SelectedIndex from the enum value assumes the picker lists statuses in the
        // enum's order; Save shows only while a change is pending.
        Assert.True(await RunningApp.Eventually(() => save.IsVisible));
        Click(reset);
        // Reset must restore both the view model's status, back to the stored Loading, and the
        // hidden Save button.
        Assert.True(await RunningApp.Eventually(() => (map.VesselStatusType, save.IsVisible) == (VesselStatusType.Loading, false)));
        app.OnMainThread(() => status.SelectedIndex = (int)VesselStatusType.Operation);
        Click(save);
        // Save makes Operation the trip's latest stored status and hides the button again.
        Assert.True(await RunningApp.Eventually(() => Latest()!.VesselStatusType == VesselStatusType.Operation && !save.IsVisible));

        // Signed out and in again, the trip and its status are picked up from the local database,
        // and the own vessel keeps its one stored row.
        var login = app.Get<LoginViewModel>();
        await app.OnMainThread(() => login.LogoutCommand.ExecuteAsync(null));
        // Logout resets the button text, but the trip stays open in the local database, as the
        // later login shows.
        Assert.True(await RunningApp.Eventually(() => tripButton.Text == "Start Trip"));
        app.OnMainThread(() => (login.Username, login.Password, login.Mmsi) = (CoreApp.Username, CoreApp.Password, CoreApp.Mmsi.ToString()));
        await app.OnMainThread(() => login.LoginCommand.ExecuteAsync(null));
        // After login, the open trip and its Operation status are read back from local storage
        // rather than kept from the earlier session.
        Assert.True(await RunningApp.Eventually(() => tripButton.Text == "End Trip" && status.SelectedIndex == (int)VesselStatusType.Operation));
        // One row for the own MMSI shows that signing in again did not store the vessel a second
        // time.
        Assert.Equal(1, MapPageDriver.StoredRows(app, CoreApp.Mmsi));

        // Ending the trip closes it.
        Click(tripButton);
        Assert.True(await RunningApp.Eventually(() => tripButton.Text == "Start Trip" && Latest() is null));
    }

    [Fact]
    public async Task TheMapCentreFollowsTheOwnVesselWhileTrackingIsOn()
    {
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        // The viewport is read through a lambda so that each check sees its current state.
        var viewport = () => MapPageDriver.Map(app).Map.Navigator.Viewport;
        bool CentredOn(double latitude, double longitude)
        {
            var (x, y) = SphericalMercator.FromLonLat(longitude, latitude);
            // Positions are compared in projected metres, allowing 1 m of difference on each axis.
            return Math.Abs(viewport().CenterX - x) < 1 && Math.Abs(viewport().CenterY - y) < 1;
        }
        var track = app.OnMainThread(() => MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == "Track Vessel"));

        app.Set(() => track.SendClicked());
        // Turning tracking on centres the map on the last fix, 50.6 N 1.3 W, before any new fix
        // arrives.
        Assert.True(await RunningApp.Eventually(() => track.Text == "Stop Tracking" && CentredOn(50.6, -1.3)));
        await MapPageDriver.OwnVesselAtAsync(app, 50.65, -1.25);
        Assert.True(await RunningApp.Eventually(() => CentredOn(50.65, -1.25)));

        app.Set(() => track.SendClicked());
        Assert.True(await RunningApp.Eventually(() => track.Text == "Track Vessel"));
        // The button reads "Track Vessel" again only once the tracking loop has ended.
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        // This check is immediate, without Eventually: the centre must stay at the last tracked
        // position after the new fix.
        Assert.True(CentredOn(50.65, -1.25));
    }

    [Fact]
    public async Task AChartPickedWithLoadTilefileIsShownUntilTheMapSwitchesBackOnline()
    {
        // The layer name checked below, "Tile - chart", carries the chart file's name given here.
        var chart = Maps.OfflineChartTests.MakeMbtiles(Directory.CreateTempSubdirectory(), "chart");
        var charted = () => MapPageDriver.Map(app).Map.Layers.Any(l => l.Name == "Tile - chart");
        var buttons = app.OnMainThread(() => MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<Button>().ToList());
        var online = buttons.Single(b => b.Text == "Switch to Online Map");
        // On the app's fresh app-data folder nothing is imported yet, so the map starts online.
        Assert.False(online.IsVisible);
        // The picker takes its file from this variable; the finally block clears it, so later
        // tests never receive the chart even if the click throws.
        Environment.SetEnvironmentVariable("WATCHFUL_FILEPICKER_FILE", chart);
        try { app.Set(() => buttons.Single(b => b.Text == "Load Tilefile").SendClicked()); }
        finally { Environment.SetEnvironmentVariable("WATCHFUL_FILEPICKER_FILE", null); }
        // A loaded chart shows its tile layer and makes the online switch visible and enabled.
        Assert.True(await RunningApp.Eventually(() => charted() && online.IsVisible && online.IsEnabled));

        // Switching back online, accepted in the host's dialog, deletes the chart.
        app.Set(() => online.SendClicked());
        Assert.True(await RunningApp.Eventually(() => !charted() && !online.IsVisible));
    }

    [Fact]
    public async Task TheLayerListSwitchesALayerAndItsOpacityAndTheCursorReadOutsFollowTheMouse()
    {
        // Each layer is listed once, under its own name.
        var names = app.OnMainThread(() => MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<LayerListItem>().Select(i => i.Layer.Name).ToList());
        // Comparing the names with their distinct sequence fails on any duplicate while keeping
        // the list's order.
        Assert.Equal(names.Distinct(), names);
        Assert.Contains("Communications", names);
        // Single throws unless exactly one map layer has this name.
        var layer = MapPageDriver.Map(app).Map.Layers.Single(l => l.Name == "Survey Lines");
        var item = app.OnMainThread(() => MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<LayerListItem>().Single(i => i.Layer == layer));
        var (box, slider) = app.OnMainThread(() => (item.GetVisualTreeDescendants().OfType<CheckBox>().Single(), item.GetVisualTreeDescendants().OfType<Slider>().Single()));
        app.OnMainThread(() => (box.IsChecked, slider.Value) = (false, 0.4));
        // The check box and slider write straight to the layer, so this is asserted without
        // waiting.
        Assert.Equal((false, 0.4), (layer.Enabled, layer.Opacity));
        app.OnMainThread(() => (box.IsChecked, slider.Value) = (true, 1));
        // The slider is set to the integer 1, and the layer reports it as the double 1.0.
        Assert.Equal((true, 1.0), (layer.Enabled, layer.Opacity));

        var labels = app.OnMainThread(() => MapPageDriver.Page(app).GetVisualTreeDescendants().OfType<Border>()
            .Select(b => b.Content).OfType<VerticalStackLayout>().Single(v => v.Children.Count == 2 && v.Children.All(c => c is Label)).Children.Cast<Label>().ToArray());
        MapPageDriver.Hover(app, 50.61, -1.29);
        // The first label shows the hovered position in degrees and decimal minutes to 3 places,
        // and it is set before Hover returns.
        Assert.Equal(Geographic.LatitudeDDM(50.61, 3) + ", " + Geographic.LongitudeDDM(-1.29, 3), labels[0].Text);
        // The second label updates later; it must match two "word - number" parts and differ from
        // "W 0, H 0", and on failure the message shows its text.
        Assert.True(await RunningApp.Eventually(() => Regex.IsMatch(labels[1].Text, @"^\w+ - [\d,.-]+, \w+ - [\d,.-]+$") && labels[1].Text != "W 0, H 0"), labels[1].Text);
    }
}
