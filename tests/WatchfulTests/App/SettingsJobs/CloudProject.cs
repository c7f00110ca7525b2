using NetTopologySuite.Geometries;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Relational;
using WatchfulTests.CloudDatabase;

namespace WatchfulTests.App.SettingsJobs;

/// <summary>
/// A project of client 1 in the cloud database, with a guard line and a boundary area, chosen on
/// the Project page as a user does.
/// </summary>
public static class CloudProject
{
    public static readonly GeometryFactory Wgs84 = new(new PrecisionModel(), 4326);

    public static async Task<Project> CreateAsync()
    {
        var project = new Project { Id = CloudDb.NewId(), Name = "Export cable" };
        await CloudDb.AddAsync(project, new ClientProject { ClientId = 1, ProjectId = project.Id },
            new GuardArea(Wgs84.CreateLineString(new[] { new Coordinate(1.0, 53.0), new Coordinate(1.1, 53.1) }), 1, project.Id) { Name = "KP 0-10", InnerBufferZoneMeters = 100, OuterBufferZoneMeters = 500 },
            new BoundaryArea(Wgs84.CreatePolygon(new[] { new Coordinate(1.0, 53.0), new Coordinate(1.2, 53.0), new Coordinate(1.2, 53.2), new Coordinate(1.0, 53.0) }), 1, project.Id) { Name = "Site" });
        return project;
    }

    private static readonly Lazy<Task<Project>> Shared = new(CreateAsync);

    /// <summary>The project the report and export jobs work on, chosen unless it is the current one.</summary>
    public static async Task<Project> ChosenAsync(this RunningApp app)
    {
        var project = await Shared.Value;
        if (app.Get<IClientProjectService>().ClientProjectUser?.ProjectId != project.Id)
            await app.ChooseAsync(project);
        return project;
    }

    public static async Task<ProjectViewModel> ChooseAsync(this RunningApp app, Project project)
    {
        app.OnMainThread(() => app.Get<ProjectPage>());
        var page = app.Get<ProjectViewModel>();
        var clientProject = app.Get<IClientProjectService>();
        Assert.True(await RunningApp.Eventually(() => page.ClientSelectionEnabled && page.ClientCollection.Any(c => c.Key == 1)));
        // Choosing the client again fetches its projects again.
        app.Set(() => page.SelectedClient = null);
        app.Set(() => page.SelectedClient = page.ClientCollection.First(c => c.Key == 1));
        Assert.True(await RunningApp.Eventually(() => page.ProjectCollection.Any(p => p.Key == project.Id)));
        app.Set(() => page.SelectedProject = page.ProjectCollection.First(p => p.Key == project.Id));
        Assert.True(await RunningApp.Eventually(() => page.IsClientAndProjectSelected && clientProject.ClientProjectUser?.Project?.Id == project.Id && page.ActivatableAreas.Count == 2));
        return page;
    }
}
