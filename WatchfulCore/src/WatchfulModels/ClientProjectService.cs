/*
 * Tracks the current user's client project state and computes a map extent from it. SetUser loads
 * or creates the stored state for a user id, assigns the project's local areas, picks an active
 * area and exposes the result as ClientProjectUser. GetExtentOfProject merges the envelopes of the
 * project's geometries and of the global restricted areas, converts that lon/lat box to spherical
 * mercator and pads it. With no project, or no geometry at all, it falls back to the full
 * spherical mercator extent.
 */
using Mapsui;
using Mapsui.Projections;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulCore;
using WatchfulCore.ProjectAreas;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NetTopologySuite.Geometries;
using Mapsui.Nts.Extensions;


namespace WatchfulModels
{
    public class ClientProjectService : IClientProjectService
    {
        private readonly LocalClientProjectUsersRepository localClientProjectStatesRepository;
        private readonly ProjectAreasService projectAreaService;

        public ClientProjectService(LocalClientProjectUsersRepository localClientProjectStatesRepository, ProjectAreasService projectAreaService)
        {
            this.localClientProjectStatesRepository = localClientProjectStatesRepository;
            this.projectAreaService = projectAreaService;
        }

        public ClientProjectUser? ClientProjectUser { get; set; }

        public async Task SetUser(int userId)
        {
            var storedClientProjectState = await this.localClientProjectStatesRepository.Get(userId);
            if (storedClientProjectState == null)
            {
                // A user with no stored state gets a new one saved, so ClientProjectUser ends up
                // non-null after every call that completes.
                storedClientProjectState = await localClientProjectStatesRepository.SaveAndReturn(new ClientProjectUser(userId));
            }

            if (storedClientProjectState.Project != null)
            {
                var projectAreas = await projectAreaService.AssignLocalProjectAreas(storedClientProjectState.Project);
                if (projectAreas.Count > 0)
                {
                    // The first area flagged active wins, otherwise the first returned area; with
                    // no areas, ActiveArea keeps its stored value.
                    var activeArea = projectAreas.FirstOrDefault(x => x.IsActiveArea);
                    if (activeArea == null)
                    {
                        storedClientProjectState.ActiveArea = projectAreas.First();
                    }
                    else
                    {
                        storedClientProjectState.ActiveArea = activeArea;
                    }
                }
            }

            this.ClientProjectUser = storedClientProjectState;
        }

        public MRect GetExtentOfProject()
        {
            var project = ClientProjectUser?.Project;
            if (project == null)
            {
                return MapUtilities.GetFullExtentOfSphericalMercator();
            }

            MRect? extent = null;
            JoinExtents(ref extent, project.ProjectPoints.Select(a => a.Geometry));
            JoinExtents(ref extent, project.BoundaryAreas.Select(a => a.Geometry));
            // Restricted areas come from the process-wide StaticState rather than from the
            // project, so they widen every project's extent.
            JoinExtents(ref extent, StaticState.RestrictedAreas.Values.Select(a => a.Geometry));
            JoinExtents(ref extent, project.GuardAreas.Select(a => a.Geometry));
            JoinExtents(ref extent, project.SurveyLines.Select(a => a.Geometry));
            
            if (extent == null)
            {
                return MapUtilities.GetFullExtentOfSphericalMercator();
            }

            // The merged envelope is treated as longitude/latitude, and its corners are projected
            // separately to mercator metres.
            var minCoords = SphericalMercator.FromLonLat(extent.MinX, extent.MinY);
            var maxCoords = SphericalMercator.FromLonLat(extent.MaxX, extent.MaxY);

            var projectExtent = new MRect(minCoords.x, minCoords.y, maxCoords.x, maxCoords.y);
            // The padding is 20% of the width alone, applied on both axes: a box 1000 m wide grows
            // by 200 m.
            return projectExtent.Grow(projectExtent.Width * 0.2);
        }

        /// <summary>
        /// Each geometry's envelope is merged into extent through ref, with the first one seeding
        /// it; an empty sequence leaves extent unchanged, and callers ignore the return value.
        /// </summary>
        private static MRect? JoinExtents(ref MRect? extent, IEnumerable<Geometry> geometries)
        {
            foreach (var geometry in geometries)
            {
                if (extent == null)
                {
                    extent = geometry.EnvelopeInternal.ToMRect();
                }
                else
                {
                    extent = extent.Join(geometry.EnvelopeInternal.ToMRect());
                }
            }

            return extent;
        }
    }
}
