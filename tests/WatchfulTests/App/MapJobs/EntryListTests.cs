using Mapsui.Extensions;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.ViewModels.MapPopups;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Features;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulTests.App.MapJobs;

/// <summary>Logged entries browsed, filtered by type and date, sorted and opened; the map follows the filters.</summary>
[Collection(nameof(AppCollection))]
public class EntryListTests(RunningApp app)
{
    [Fact]
    public async Task EntriesAreListedFilteredSortedAndOpenedAndTheMapFollowsTheFilters()
    {
        var projectId = (await MapPageDriver.ChooseProjectAsync(app)).ProjectId!.Value;
        await MapPageDriver.OwnVesselAtAsync(app, 50.6, -1.3);
        var mmsi = app.Get<OwnVesselService>().OwnVessel!.MMSI;
        // The map and the list show the local day so far, so both entries fall within it.
        var now = DateTime.Now;
        var (today, sinceMidnight) = (now.Date, now.TimeOfDay);
        var gear = new FishingGear { ClientId = 1, ProjectId = projectId, LoggedByMmsi = mmsi, DateTime = today.Add(sinceMidnight / 2).ToUniversalTime(), Latitude = 50.631, Longitude = -1.331, VesselName = "Gear list", Description = "Pots" };
        var weather = new WeatherEvent { ClientId = 1, ProjectId = projectId, LoggedByMmsi = mmsi, DateTime = today.Add(sinceMidnight * 0.75).ToUniversalTime(), Latitude = 50.632, Longitude = -1.332 };
        var older = new HealthSafetyEnvironmentEvent { ClientId = 1, ProjectId = projectId, LoggedByMmsi = mmsi, DateTime = DateTime.UtcNow.AddDays(-5), Latitude = 50.633, Longitude = -1.333, Description = "Drill" };
        await app.Get<LocalFishingGearRepository>().SaveAsync(gear);
        await app.Get<LocalWeatherEventsRepository>().SaveAsync(weather);
        await app.Get<LocalHealthSafetyEnvironmentEventRepository>().SaveAsync(older);

        var list = app.Get<MapEntityListViewModel>();
        var chips = app.Get<MapEntityFiltersViewModel>();
        var boxes = MapPageDriver.TypeFilters(app);
        int At(BaseModel entry) => app.OnMainThread(() => list.MapEntitiesList.Cast<BaseModel>().ToList().FindIndex(e => e.Guid == entry.Guid));
        bool GearOnMap() => app.OnMainThread(() =>
        {
            var map = MapPageDriver.Map(app).Map;
            return map.Layers.FindLayer("Fishing Gear").Single().GetFeatures(map.Navigator.Viewport.ToExtent(), map.Navigator.Viewport.Resolution)
                .OfType<FishingGearFeature>().Any(f => ((FishingGear)f.Entity).Guid == gear.Guid);
        });
        app.Set(() => list.RefreshCommand.Execute(null));
        Assert.True(await RunningApp.Eventually(() => At(gear) >= 0 && At(weather) >= 0 && GearOnMap()));
        Assert.Equal(-1, At(older));

        // Newest first; the headers sort by date and by description.
        Assert.True(At(weather) < At(gear));
        app.Set(() => list.ToggleDatetimeOrderCommand.Execute(null));
        Assert.True(At(weather) > At(gear));
        app.Set(() => list.ToggleDescriptionOrderCommand.Execute(null));
        var descriptions = app.OnMainThread(() => list.MapEntitiesList.Select(e => e.MapListDescription).ToList());
        Assert.Equal(descriptions.Order(StringComparer.CurrentCulture), descriptions);

        // Unticking a type hides it from the list and the map, and the other types show as chips.
        app.OnMainThread(() => boxes[MapEntityFilter.FishingGearSelected].IsChecked = false);
        Assert.True(await RunningApp.Eventually(() => At(gear) == -1 && At(weather) >= 0 && !GearOnMap()));
        Assert.True(await RunningApp.Eventually(() => chips.ActiveFilters.Count == 5 && chips.ActiveFilters.All(c => c.Filter != MapEntityFilter.FishingGearSelected)));

        // A wider date range brings the older entry in and shows as a chip, which switches it off again.
        app.OnMainThread(() => list.FromDate = list.ToDate.AddDays(-6));
        Assert.True(await RunningApp.Eventually(() => At(older) >= 0 && chips.ActiveFilters.Any(c => c.Filter == MapEntityFilter.DateRangeNotDefault)));
        chips.DeactivateFilterCommand.Execute(chips.ActiveFilters.Single(c => c.Filter == MapEntityFilter.DateRangeNotDefault));
        Assert.True(await RunningApp.Eventually(() => At(older) == -1 && list.FromDate == list.ToDate && chips.ActiveFilters.Count == 5));

        // The weather chip switches weather events off; switching off the last type shows every type again.
        chips.DeactivateFilterCommand.Execute(chips.ActiveFilters.Single(c => c.Filter == MapEntityFilter.WeatherEventSelected));
        Assert.True(await RunningApp.Eventually(() => At(weather) == -1 && chips.ActiveFilters.Count == 4));
        while (chips.ActiveFilters.Count > 0)
        {
            var count = chips.ActiveFilters.Count;
            chips.DeactivateFilterCommand.Execute(chips.ActiveFilters[0]);
            Assert.True(await RunningApp.Eventually(() => chips.ActiveFilters.Count < count));
        }
        Assert.True(await RunningApp.Eventually(() => At(gear) >= 0 && At(weather) >= 0 && GearOnMap()));
        Assert.All(boxes.Values, b => Assert.True(b.IsChecked));

        // A chosen row opens its entry's popup.
        MapPageDriver.ChooseInList(app, e => e == list.MapEntitiesList[At(gear)]);
        Assert.Equal("Gear list", (await MapPageDriver.PopupAsync<SelectedFishingGearViewModel>(app, "ViewPopup")).VesselName.Value);
    }
}
