/*
 * Builds the live map through MapBuilder after seeding the shared vessel table, the local
 * repositories and the signed-in user, then reads the features each named layer returns. The first
 * test checks where vessels are placed, the CPA line drawn for a closing target, and that a layer
 * shown on a map control fetches again after MapRefresher.Refresh. The second test checks that
 * saved gear and logged vessels appear, and that a filter or signing out hides them.
 * StaticState.Vessels is shared between tests, so the class runs inside StaticStateCollection,
 * whose tests xUnit does not run in parallel with each other.
 */
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Nts;
using WatchfulCore;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulMapsui.Features;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Utilities.CPAFunctions;
using WatchfulTests.CoreIntake;

namespace WatchfulTests.Maps;

[Collection(nameof(StaticStateCollection))]
public class MapLayersTests
{
    [Fact]
    public async Task LiveMapShowsTheVesselsAndTheCpaLineOfAClosingTargetAndTheRefresherFetchesThem()
    {
        using var app = new MapApp();
        var own = app.SignIn();
        (own.Latitude, own.Longitude, own.CourseOverGround, own.SpeedOverGround) = (50.55, -1.2, 0, 8);
        // Called once the position and motion are set, and before GetVesselCPA reads the own
        // vessel.
        own.UpdateFlatCoord();
        // Two miles north, steaming south towards the own vessel; a vessel no longer valid stays off.
        // Each is heard now: the services' sweep drops vessels not heard for five minutes.
        var target = new Vessel { MMSI = 235000777, Latitude = 50.55 + 2.0 / 60, Longitude = -1.2, CourseOverGround = 180, SpeedOverGround = 12, DateTime = DateTime.UtcNow };
        // The CPA is computed before the vessel is stored, so the CPA layer finds it on the
        // target. Own vessel at 8 knots north and target at 12 south close at 20 knots, so the two
        // miles are covered in six minutes.
        target.VesselCPA = TargetVesselCPAFunctions.GetVesselCPA(own, target);
        StaticState.Vessels[target.MMSI] = target;
        StaticState.Vessels[235000888] = new Vessel { MMSI = 235000888, Latitude = 50.5, Longitude = -1.1, isValid = false, DateTime = DateTime.UtcNow };

        var map = app.Get<WatchfulMapsui.MapBuilder>().Create();
        var vessels = MapApp.Features(map.Layers.FindLayer("Vessels").Single());
        // Two features: the target and the own vessel; 235000888 is marked not valid and is left
        // out.
        Assert.Equal(2, vessels.Count);
        var targetFeature = Assert.Single(vessels.OfType<VesselFeature>(), f => f.Entity == target);
        // Positions are compared in projected metres, to three decimal places.
        Assert.Equal(MapApp.Projected(-1.2, 50.55 + 2.0 / 60).X, targetFeature.Point.X, 3);
        Assert.Equal(MapApp.Projected(-1.2, 50.55 + 2.0 / 60).Y, targetFeature.Point.Y, 3);
        Assert.Contains(vessels.OfType<VesselFeature>(), f => f.Entity == own);

        // The CPA line runs from the target through the closest points to the own vessel.
        var cpa = MapApp.Features(map.Layers.FindLayer("Own Vessel CPA's").Single());
        var line = (GeometryFeature)Assert.Single(cpa, f => (string?)f["type"] == "CPALine");
        var coordinates = line.Geometry!.Coordinates;
        Assert.Equal(MapApp.Projected(target.Longitude, target.Latitude).Y, coordinates[0].Y, 3);
        Assert.Equal(MapApp.Projected(own.Longitude, own.Latitude).Y, coordinates[^1].Y, 3);
        // The middle vertex lies between the two ends in northing, on the stretch between the
        // vessels.
        Assert.InRange(coordinates[1].Y, coordinates[^1].Y, coordinates[0].Y);

        // Shown on a map control, the layer holds what it fetched; MapRefresher has it fetch again
        // when a vessel arrives.
        app.Control.Map = map;
        // The viewport needs a size before ZoomToBox can fit the box into it.
        map.Navigator.SetSize(800, 600);
        var (southWest, northEast) = (MapApp.Projected(-1.3, 50.5), MapApp.Projected(-1.1, 50.6));
        map.Navigator.ZoomToBox(new MRect(southWest.X, southWest.Y, northEast.X, northEast.Y));
        var layer = map.Layers.FindLayer("Vessels").Single();
        // Counts what the layer currently holds for the viewport, so the count changes only after
        // a fetch.
        int Shown() => layer.GetFeatures(map.Navigator.Viewport.ToExtent(), map.Navigator.Viewport.Resolution).Count();
        // Polled rather than read once, because the layer fills asynchronously after it is shown.
        Assert.True(await CoreIntakeHost.Eventually(() => Shown() == 2));
        // 50.56N 1.19W lies inside the zoomed box, so this vessel counts once it has been fetched.
        StaticState.Vessels[235000999] = new Vessel { MMSI = 235000999, Latitude = 50.56, Longitude = -1.19, DateTime = DateTime.UtcNow };
        var refresher = app.Get<MapRefresher>();
        // Initialize hands the refresher the control whose map Refresh is expected to fetch again.
        refresher.Initialize(app.Control);
        refresher.Refresh();
        Assert.True(await CoreIntakeHost.Eventually(() => Shown() == 3));
    }

    [Fact]
    public void LoggedEntitiesShowForTheSignedInProjectAndHideWithTheirFilter()
    {
        using var app = new MapApp();
        var own = app.SignIn();
        // Both rows are saved under client 1 and project 42, and the test expects them to show for
        // the signed-in user.
        app.Get<LocalFishingGearRepository>().Save(new FishingGear { ClientId = 1, ProjectId = 42, DateTime = DateTime.UtcNow, Latitude = 50.6, Longitude = -1.25 });
        app.Get<LocalLoggedVesselsRepository>().Save(new LoggedVessel(own, 50.61, -1.26) { ClientId = 1, ProjectId = 42 });
        var map = app.Get<WatchfulMapsui.MapBuilder>().Create();
        var gearLayer = map.Layers.FindLayer("Fishing Gear").Single();
        var loggedLayer = map.Layers.FindLayer("Logged Vessels").Single();

        var gear = Assert.IsType<FishingGearFeature>(Assert.Single(MapApp.Features(gearLayer)));
        Assert.Equal(MapApp.Projected(-1.25, 50.6).Y, gear.Point.Y, 3);
        // A logged vessel is drawn as its outline and as its symbol.
        Assert.Equal(2, MapApp.Features(loggedLayer).Count);
        Assert.Single(MapApp.Features(loggedLayer).OfType<LoggedVesselFeature>());

        // Turning the gear filter off empties only the gear layer; the logged-vessel layer keeps
        // both of its features.
        app.Get<MapEntityFiltersService>().ChangeFilterActiveState(GetType(), MapEntityFilter.FishingGearSelected, false);
        Assert.Empty(MapApp.Features(gearLayer));
        Assert.Equal(2, MapApp.Features(loggedLayer).Count);

        // Signed out, nothing logged is shown.
        app.Get<UserState>().User = null;
        Assert.Empty(MapApp.Features(loggedLayer));
    }
}
