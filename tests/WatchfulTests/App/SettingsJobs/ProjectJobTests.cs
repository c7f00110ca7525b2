using Mapsui.UI.Maui;
using Microsoft.Maui;
using WatchfulAppMaui.Views;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulTests.CloudDatabase;
using WatchfulTests.Maps;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class ProjectJobTests(RunningApp app)
{
    [Fact]
    public async Task ClientProjectAndActiveAreaAreChosenTheAreasComeDownOntoTheMapAndRefreshAndRetryWork()
    {
        var project = await CloudProject.CreateAsync();
        var page = await app.ChooseAsync(project);
        var clientProject = app.Get<IClientProjectService>().ClientProjectUser!;

        app.Set(() => page.ActiveArea = page.ActivatableAreas.Single(a => a.AreaName == "Site"));
        Assert.Equal("Site", clientProject.ActiveArea.AreaName);
        Assert.Equal((1, 1, 2), (page.GuardAreasCount, page.BoundaryAreasCount, page.TotalCount));
        Assert.Single(await app.Get<LocalGuardAreasRepository>().GetProjectLinkedAreas(project.Id));
        var map = ((IVisualTreeElement)app.Host.FirstPage).GetVisualTreeDescendants().OfType<MapControl>().First().Map;
        Assert.Single(MapApp.Features(map.Layers.Single(l => l.Name == "Boundary Areas")));

        // A survey line added in the cloud comes down on Refresh.
        await CloudDb.AddAsync(new SurveyLine(CloudProject.Wgs84.CreateLineString(new[] { new Coordinate(1.0, 53.0), new Coordinate(1.2, 53.2) }), 1, project.Id));
        Assert.Contains("Success: Project content refreshed. Please reselect the active area.", await app.Tap(() => page.RefreshCommand.ExecuteAsync(null)));
        Assert.Equal((1, 3), (page.SurveyLinesCount, page.TotalCount));

        // Retry is offered when the client list cannot be fetched, and fetches it again.
        var user = app.Get<UserState>().User!;
        var token = user.Token;
        user.Token = "expired";
        Assert.Contains("Error: 401 Unauthorized\nMessage: The token is unknown or expired.", await app.Tap(() => page.RetryCommand.ExecuteAsync(null)));
        Assert.True(page.RetryButtonEnabled);
        user.Token = token;
        await app.Tap(() => page.RetryCommand.ExecuteAsync(null));
        Assert.Equal((2, true, false), (page.ClientCollection.Count, page.ClientSelectionEnabled, page.RetryButtonEnabled));
        // The client picker lets go of the earlier choice when its list is refilled (the view
        // model then saves no client), so the user chooses again.
        await app.ChooseAsync(project);
    }
}
