using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract class LocalUserLoggableTwoWayRepository<T> : LocalUserLoggableRepository<T>
	where T : BaseModel, IUserLoggableTwoWayRelation
{
	public LocalUserLoggableTwoWayRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger logger)
		: base(dbContextFactory, logger)
	{
	}

	/// <summary>
	/// Merges the <paramref name="serverEntity"/> with the local entity.<br/>
	/// If the local entity is new, creates it and stores it in the local db.<br/>
	/// If the local entity is newer than the <paramref name="serverEntity"/>, does nothing.<br/>
	/// If the local entity is older, merges it with the <paramref name="serverEntity"/>.
	/// </summary>
	/// <param name="serverEntity"></param>
	/// <returns></returns>
	public async override Task TryMergeServerEntityAsync(T serverEntity)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		// Rows already flagged MergeConflict are skipped, so a conflicted row is never
		// overwritten; if only such a row exists, the server entity is added as a new row with the
		// same Guid.
		var storedEntity = await dbContext.Set<T>().AsNoTracking().FirstOrDefaultAsync(e =>
			e.Guid == serverEntity.Guid
			&& e.SyncState != SyncState.MergeConflict);
		if (storedEntity == null)
		{
			dbContext.Set<T>().Add(serverEntity);
			logger.LogInformation($"[LOCAL] Adding [{serverEntity.Guid}] of type {typeof(T).Name}.");
		}
		else
		{
			// An unsent local edit is never overwritten: a newer server version only flags the
			// stored row, and an equal or older one returns without saving.
			if (storedEntity.SyncState == SyncState.NotSynchronized)
			{
				if (serverEntity.ServerVersionNumber > storedEntity.ServerVersionNumber)
				{
					storedEntity.SyncState = SyncState.MergeConflict;
					logger.LogInformation($"[LOCAL] Merge conflict detected on [{serverEntity.Guid}] of type {typeof(T).Name}. " +
						$"Server Version Number: {serverEntity.ServerVersionNumber} - " +
						$"Local Version Number: {storedEntity.ServerVersionNumber}.");
				}
				// If the local entity is newer than the server entity, does nothing
				else return;
			}
			else
			{
				serverEntity.CopyModifiedProperties(storedEntity);
			}
			logger.LogInformation($"[LOCAL] Updating [{serverEntity.Guid}] of type {typeof(T).Name}.");
			// storedEntity was read with AsNoTracking, so Update is needed to attach it and mark
			// it modified.
			dbContext.Set<T>().Update(storedEntity);
		}
		await dbContext.SaveChangesAsync();
	}
}
