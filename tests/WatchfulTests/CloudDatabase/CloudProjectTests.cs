/*
 * Writes a client, two projects, a link from the client to one of them and one area of each kind
 * to the cloud database, then reads them back through the area and project repositories. Only
 * records of the linked project may come back. The guard area and the point must return with
 * buffer polygons around their geometry.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NetTopologySuite.Geometries;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Relational;

namespace WatchfulTests.CloudDatabase;

public class CloudProjectTests
{
    /// <summary>
    /// Geometries carry SRID 4326 (WGS 84), so every coordinate below is written longitude first.
    /// </summary>
    private static readonly GeometryFactory Wgs84 = new(new PrecisionModel(), 4326);

    [Fact]
    public async Task ProjectAreasAndClientProjectsAreReadBackByProjectAndClient()
    {
        // Random ids keep these rows apart from rows that earlier runs left in the same database.
        var client = new Client { Id = CloudDb.NewId(), Name = "Client" };
        var project = new Project { Id = CloudDb.NewId(), Name = "Linked" };
        var otherProject = new Project { Id = CloudDb.NewId(), Name = "Not linked" };
        var line = Wgs84.CreateLineString(new[] { new Coordinate(1.0, 53.0), new Coordinate(1.1, 53.1) });
        var guardArea = new GuardArea(line, client.Id, project.Id) { InnerBufferZoneMeters = 100, OuterBufferZoneMeters = 500 };
        // The ring ends on its first coordinate, as a closed polygon shell must, so this is a
        // triangle.
        var boundary = new BoundaryArea(Wgs84.CreatePolygon(new[]
        {
            new Coordinate(1.0, 53.0), new Coordinate(1.2, 53.0), new Coordinate(1.2, 53.2), new Coordinate(1.0, 53.0)
        }), client.Id, project.Id);
        var surveyLine = new SurveyLine(line, client.Id, project.Id);
        var point = new ProjectPoint(Wgs84.CreatePoint(new Coordinate(1.05, 53.05)), client.Id, project.Id) { InnerBufferZoneMeters = 50, OuterBufferZoneMeters = 200 };
        // This guard area belongs to the other project, so Assert.Single on the guard areas proves
        // the query filters by project.
        var otherGuardArea = new GuardArea(line, client.Id, otherProject.Id);
        await CloudDb.AddAsync(client, project, otherProject, new ClientProject { ClientId = client.Id, ProjectId = project.Id },
            guardArea, boundary, surveyLine, point, otherGuardArea);

        var guardAreas = await new GuardAreasRepository(NullLogger<GuardAreasRepository>.Instance, CloudDb.Factory).GetProjectLinkedAreas(project.Id);
        var boundaries = await new BoundaryAreasRepository(NullLogger<BoundaryAreasRepository>.Instance, CloudDb.Factory).GetProjectLinkedAreas(project.Id);
        var surveyLines = await new SurveyLinesRepository(NullLogger<SurveyLinesRepository>.Instance, CloudDb.Factory).GetProjectLinkedAreas(project.Id);
        var points = await new ProjectPointsRepository(NullLogger<ProjectPointsRepository>.Instance, CloudDb.Factory).GetProjectLinkedAreas(project.Id);
        // Only the ClientProject row links the client to a project, so the unlinked project must
        // not be listed.
        var projects = await new ProjectsRepository(CloudDb.Factory).GetClientLinkedProjects(client.Id);

        // The database buffers the guard line and the point in metres: both come back as polygons
        // around their geometry, the outer one larger.
        var storedGuardArea = Assert.Single(guardAreas);
        Assert.Equal(guardArea.Guid, storedGuardArea.Guid);
        // The buffers are 100 m and 500 m, so the outer polygon covers more area than the inner
        // one.
        Assert.True(storedGuardArea.OuterBufferZone.Area > storedGuardArea.InnerBufferZone.Area);
        Assert.True(storedGuardArea.InnerBufferZone.Contains(line.Centroid));
        Assert.Equal(boundary.Geometry, Assert.Single(boundaries).Geometry);
        Assert.Equal(line, Assert.Single(surveyLines).Geometry);
        var storedPoint = Assert.Single(points);
        Assert.Equal(point.Geometry, storedPoint.Geometry);
        Assert.True(storedPoint.GeometryBuffer.Contains(point.Geometry));
        Assert.True(storedPoint.OuterBufferZone.Area > storedPoint.InnerBufferZone.Area);
        Assert.Equal("Linked", Assert.Single(projects).Name);
    }
}
