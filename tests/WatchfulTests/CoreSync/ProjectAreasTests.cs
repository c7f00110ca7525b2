/*
 * Checks the project-area path end to end. A project with one guard area, one boundary area, one
 * survey line and one project point is written to the cloud database. A signed-in app then picks
 * the client and project as the project view model does, downloads and assigns the areas, and
 * marks one of them active. A second SetUser call reloads the choice from the local database to
 * show that it persists.
 */
using NetTopologySuite.Geometries;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.ProjectAreas;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Relational;
using WatchfulTests.CloudDatabase;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

public class ProjectAreasTests
{
    /// <summary>
    /// SRID 4326 makes these WGS84 longitude/latitude geometries; Coordinate takes X, the
    /// longitude, first, as in (1.0, 53.0).
    /// </summary>
    private static readonly GeometryFactory Wgs84 = new(new PrecisionModel(), 4326);

    [Fact]
    public async Task ClientProjectAndAreasAreChosenAsProjectViewModelDoesAndTheActiveAreaIsKept()
    {
        // A project of client 1 in the cloud, with one area of each kind.
        var cloudProject = new Project { Id = CloudDb.NewId(), Name = "Cable route" };
        // Used for both the guard area and the survey line.
        var line = Wgs84.CreateLineString(new[] { new Coordinate(1.0, 53.0), new Coordinate(1.1, 53.1) });
        var guardArea = new GuardArea(line, 1, cloudProject.Id) { Name = "KP 0-10", InnerBufferZoneMeters = 100, OuterBufferZoneMeters = 500 };
        // The ring ends on its first point, because a NetTopologySuite polygon shell must be
        // closed.
        var boundaryArea = new BoundaryArea(Wgs84.CreatePolygon(new[]
        {
            new Coordinate(1.0, 53.0), new Coordinate(1.2, 53.0), new Coordinate(1.2, 53.2), new Coordinate(1.0, 53.0)
        }), 1, cloudProject.Id) { Name = "Site" };
        // The ClientProject row links the new project to client 1, which is what
        // GetClientLinkedProjects later looks up.
        await CloudDb.AddAsync(cloudProject, new ClientProject { ClientId = 1, ProjectId = cloudProject.Id }, guardArea, boundaryArea,
            new SurveyLine(line, 1, cloudProject.Id), new ProjectPoint(Wgs84.CreatePoint(new Coordinate(1.05, 53.05)), 1, cloudProject.Id));
        using var localDatabase = new TempLocalDatabase();
        using var app = new CoreApp(localDatabase);
        var user = await app.SignInAsync();
        var clientProjectService = app.Get<IClientProjectService>();
        var clientProjectUser = clientProjectService.ClientProjectUser!;

        // Client 1 must be among the clients the API returns for this token and vessel; otherwise
        // Single throws.
        var client = (await RestApiService.GetApiClientsAsync(user.Token, user.OwnVesselMmsi)).Single(c => c.Id == 1);
        // The local copies are saved and the returned entities put on the user together with their
        // ids, and the user row is saved after both.
        clientProjectUser.Client = await app.Get<LocalClientsRepository>().SaveAndReturnEntityAsync(new Client { Id = client.Id, Name = client.Name });
        clientProjectUser.ClientId = client.Id;
        var project = (await app.Get<ProjectsRepository>().GetClientLinkedProjects(client.Id)).Single(p => p.Id == cloudProject.Id);
        clientProjectUser.Project = await app.Get<LocalProjectsRepository>().SaveAndReturnEntityAsync(new Project { Id = project.Id, Name = project.Name });
        clientProjectUser.ProjectId = project.Id;
        await app.Get<LocalClientProjectUsersRepository>().Save(clientProjectUser);
        var projectAreasService = app.Get<ProjectAreasService>();
        // Download runs first, since the assignment that follows works on the local project.
        await projectAreasService.DownloadProjectAreas(clientProjectService);
        var areas = await projectAreasService.AssignLocalProjectAreas(clientProjectUser.Project);
        var active = await projectAreasService.SetActiveAreaAsync(areas.Single(a => a.AreaName == "Site"));

        // Only the guard and boundary areas come back as areas; Order sorts the names so the
        // comparison does not depend on download order.
        Assert.Equal(new[] { "KP 0-10", "Site" }, areas.Select(a => a.AreaName).Order());
        // Survey lines and points are not areas; they are counted on the project instead, one of
        // each.
        Assert.Equal((1, 1), (clientProjectUser.Project.SurveyLines.Count, clientProjectUser.Project.ProjectPoints.Count));
        Assert.True(active.IsActiveArea);
        // The guard area is expected to carry a non-null outer buffer zone after assignment.
        Assert.NotNull(Assert.Single(clientProjectUser.Project.GuardAreas).OuterBufferZone);
        // The next sign-in restores the client, the project, its areas and the active area.
        await clientProjectService.SetUser(user.Id);
        // The client name is the one the API gave for client 1, and the project name is the one
        // written to the cloud above.
        Assert.Equal(("North Sea Cable Survey", "Cable route"), (clientProjectService.ClientProjectUser!.Client.Name, clientProjectService.ClientProjectUser.Project.Name));
        Assert.Equal("Site", clientProjectService.ClientProjectUser.ActiveArea.AreaName);
    }
}
