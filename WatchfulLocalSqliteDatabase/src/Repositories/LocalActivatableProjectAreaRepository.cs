/*
 * Makes one area the only active area among a client's project's guard and boundary areas.
 * SetActiveAsync finds the target by Guid in a fresh context, clears the active flag on each
 * matching guard and boundary area, sets it on the target, then saves.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract class LocalActivatableProjectAreaRepository<T> : LocalBaseProjectAreaRepository<T>
    where T : BaseProjectArea, IActivatableArea
{
    protected LocalActivatableProjectAreaRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        : base(dbContextFactory)
    {
    }

    public async Task<IActivatableArea> SetActiveAsync(Guid guid, int clientId, int projectId)
    {
        using LocalSqliteDbContext db = await dbContextFactory.CreateDbContextAsync();

        var area = await db.Set<T>().FirstOrDefaultAsync(x => x.Guid == guid);

        // An unknown Guid throws before any flag changes, so nothing is saved.
        if (area is null) throw new ArgumentException("Invalid GUID.");

        List<GuardArea> guardAreas = await db.GuardAreas
            .Where(x => x.ClientId == clientId && x.ProjectId == projectId)
            .ToListAsync();

        List<BoundaryArea> boundaryAreas = await db.BoundaryAreas
            .Where(x => x.ClientId == clientId && x.ProjectId == projectId)
            .ToListAsync();

        foreach (var guardArea in guardAreas) guardArea.IsActiveArea = false;

        foreach (var boundaryArea in boundaryAreas) boundaryArea.IsActiveArea = false;

        // This comes after the clearing loops because a target already loaded in those lists is
        // the same tracked instance, so it must end up true.
        area.IsActiveArea = true;

        await db.SaveChangesAsync();
        return area;
    }
}
