/*
 * Loads a project's points with buffer zones computed in PostGIS, replacing the inherited
 * project-area query for ProjectPoint. Geometry is cast to geography so ST_Buffer takes its
 * distance in meters, and each buffer comes back as EWKT text.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WatchfulModels.ProjectAreas;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class ProjectPointsRepository : BaseProjectAreaRepository<ProjectPoint>
    {
        public ProjectPointsRepository(ILogger<ProjectPointsRepository> logger, IDbContextFactory<CloudPostgresDbContext> dbContextFactory) : base(logger, dbContextFactory)
        {
        }

        public override async Task<List<ProjectPoint>> GetProjectLinkedAreas(int projectId)
        {
            // The context is disposed when the method exits, after ToListAsync has fully
            // materialized the rows.
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            try
            {
                // With FromSql the interpolated projectId becomes an SQL parameter. Each row's own
                // InnerBufferZoneMeters and OuterBufferZoneMeters size its zones, GeometryBuffer
                // always uses 6 meters, and an unknown project yields an empty list.
                var projectAreas = await dbContext
               .ProjectPoints
               .FromSql($@"SELECT ""CreatedDate"", ""ModifiedDate"", ""Name"", ""Description"", ""ClientId"", ""ProjectId"", ""Active"", ""StartDate"", ""EndDate"", ""InnerBufferZoneMeters"", ""OuterBufferZoneMeters"", ""Guid"", ""Color"", ""Type"", ST_AsEWKT(ST_Buffer(geography(""Geometry""), ""InnerBufferZoneMeters"")) as ""InnerBufferZone"", ST_AsEWKT(ST_Buffer(geography(""Geometry""), ""OuterBufferZoneMeters"")) as ""OuterBufferZone"", ST_AsEWKT(ST_Buffer(geography(""Geometry""), 6)) as ""GeometryBuffer"", ""Geometry"" FROM ""ProjectPoints"" WHERE ""ProjectId"" = {projectId}")
               .AsNoTracking()
               .ToListAsync();

                return projectAreas;
            }
            catch (Exception ex)
            {
                // Only the message is logged here; the original exception stays reachable as
                // InnerException of the rethrown one.
                logger.LogError(ex.Message);
                throw new Exception("Failed to download project areas", ex);
            }
        }
    }
}
