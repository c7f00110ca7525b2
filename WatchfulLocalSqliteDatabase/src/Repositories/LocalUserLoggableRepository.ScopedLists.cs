/*
 * Reads and counts records of type T from the local database through Entity Framework Core, scoped
 * by date range, client, project and logger, and merges records received from the host. Most
 * methods open a short-lived context from dbContextFactory and dispose it when the query finishes.
 * GetLocalOnlyEntities and TryMergeServerEntityAsync instead run inside tableLock, and the getters
 * there query the shared DbContext, so they wait on other tableLock work. The local-only queries
 * also take rows whose ClientId and ProjectId are both zero, alongside rows in the requested
 * scope. All queries use AsNoTracking, so returned entities are detached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories {
    public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T> where T : BaseModel, IUserLoggable {
        #region Basic getter functions of client project user loggables
        /// <summary>
        /// Both date bounds are inclusive, so a record logged exactly at endDate is returned.
        /// Soft-deleted rows appear only when getDeleted is true, and rows with SyncState TransferComplete never
        /// appear. A fresh context is disposed before returning, and AsNoTracking leaves the
        /// results detached, so edits to them are not saved through it.
        /// </summary>
        public virtual async Task<List<T>> GetEntityListAsync(DateTime startDate, DateTime endDate, int projectId, bool getDeleted = false) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ProjectId == projectId && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Same inclusive date bounds, Deleted rule and TransferComplete exclusion as the overload
        /// above, but a row must also match clientId as well as projectId.
        /// </summary>
        public virtual async Task<List<T>> GetEntityListAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, bool getDeleted = false) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ClientId == clientId && e.ProjectId == projectId && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Adds an exact LoggedByMmsi match to the client, project and date filters, so only rows
        /// logged by that one identifier are returned.
        /// </summary>
        public virtual async Task<List<T>> GetEntityListAsync(DateTime startDate, DateTime endDate, int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => e.DateTime >= startDate && e.DateTime <= endDate && e.ClientId == clientId && e.ProjectId == projectId && e.LoggedByMmsi == loggedByMmsi && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Has no date bounds, so it returns every row for the client and project that passes the
        /// Deleted and SyncState filters, whatever its DateTime.
        /// </summary>
        public virtual async Task<List<T>> GetEntityListAsync(int clientId, int projectId, bool getDeleted = false) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => e.ClientId == clientId && e.ProjectId == projectId && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Same as the overload above, but limited to rows whose LoggedByMmsi equals loggedByMmsi.
        /// </summary>
        public virtual async Task<List<T>> GetEntityListAsync(int clientId, int projectId, uint loggedByMmsi, bool getDeleted = false) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => e.ClientId == clientId && e.ProjectId == projectId && e.LoggedByMmsi == loggedByMmsi && (getDeleted || !e.Deleted) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .ToListAsync();
            }
        }
        #endregion

        #region Offline entity creation getter functions
        /// <summary>
        /// Unlike the basic getters, this filters neither on Deleted nor on SyncState, so
        /// soft-deleted and TransferComplete rows are included. For example, with clientId 3 and
        /// projectId 7, rows scoped (0,0) and (3,7) match, but rows scoped (3,0) or (0,7) do not.
        /// </summary>
        public async Task<List<T>> GetLocalOnlyEntities(int clientId, int projectId) {
            return await tableLock.RunAsync(async () => {
                return await DbContext.Set<T>().AsNoTracking()
                    .Where(e => (e.ClientId == 0 && e.ProjectId == 0) || (e.ClientId == clientId && e.ProjectId == projectId))
                    .ToListAsync();
            });
        }

        /// <summary>
        /// Same scope rule as the overload above, with both branches further limited to rows whose
        /// LoggedByMmsi equals loggedByMmsi.
        /// </summary>
        public async Task<List<T>> GetLocalOnlyEntities(int clientId, int projectId, uint loggedByMmsi) {
            return await tableLock.RunAsync(async () => {
                return await DbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || (e.ClientId == clientId && e.ProjectId == projectId)) && e.LoggedByMmsi == loggedByMmsi)
                    .ToListAsync();
            });
        }

        /// <summary>
        /// The project branch ignores ClientId, so for projectId 7 a row scoped (5,7) matches.
        /// Passing projectId 0 matches every row in project 0, whatever its client.
        /// </summary>
        public async Task<List<T>> GetLocalOnlyEntities(int projectId) {
            return await tableLock.RunAsync(async () => {
                return await DbContext.Set<T>().AsNoTracking()
                    .Where(e => (e.ClientId == 0 && e.ProjectId == 0) || (e.ProjectId == projectId))
                    .ToListAsync();
            });
        }

        /// <summary>
        /// Applies the project-only scope rule above, then keeps only rows logged by loggedByMmsi.
        /// </summary>
        public async Task<List<T>> GetLocalOnlyEntities(int projectId, uint loggedByMmsi) {
            return await tableLock.RunAsync(async () => {
                return await DbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || e.ProjectId == projectId) && e.LoggedByMmsi == loggedByMmsi)
                    .ToListAsync();
            });
        }
        #endregion

        #region Offline entity creation counting functions
        /// <summary>
        /// Counts with a fresh context outside tableLock. TransferComplete rows are excluded here
        /// but included by GetLocalOnlyEntities, so this count can be lower than that list's
        /// length. Deleted rows are still counted.
        /// </summary>
        public async Task<int> CountLocalOnlyEntities(int clientId, int projectId) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || (e.ClientId == clientId && e.ProjectId == projectId)) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .CountAsync();
            }
        }

        /// <summary>
        /// Counts like the overload above, and additionally requires an exact LoggedByMmsi match.
        /// </summary>
        public async Task<int> CountLocalOnlyEntities(int clientId, int projectId, uint loggedByMmsi) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || (e.ClientId == clientId && e.ProjectId == projectId)) 
                    && e.LoggedByMmsi == loggedByMmsi
                    && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .CountAsync();
            }
        }

        /// <summary>
        /// Uses the project-only scope of GetLocalOnlyEntities(int), so rows of any client in the
        /// project are counted, plus rows scoped (0,0).
        /// </summary>
        public async Task<int> CountLocalOnlyEntities(int projectId) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || (e.ProjectId == projectId)) && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .CountAsync();
            }
        }

        /// <summary>
        /// Applies the project-only scope and the LoggedByMmsi match, and excludes TransferComplete
        /// rows from the count.
        /// </summary>
        public async Task<int> CountLocalOnlyEntities(int projectId, uint loggedByMmsi) {
            using (var dbContext = await dbContextFactory.CreateDbContextAsync()) {
                return await dbContext.Set<T>().AsNoTracking()
                    .Where(e => ((e.ClientId == 0 && e.ProjectId == 0) || e.ProjectId == projectId) 
                    && e.LoggedByMmsi == loggedByMmsi 
                    && (int)e.SyncState != (int)SyncState.TransferComplete)
                    .CountAsync();
            }
        }

        /// <summary>
        /// Wraps SaveFromHostAsync in tableLock, so the merge does not overlap the
        /// GetLocalOnlyEntities queries or any other work run through that lock.
        /// </summary>
        public virtual async Task TryMergeServerEntityAsync(T serverEntity) {
            await tableLock.RunAsync(async () => {
                await SaveFromHostAsync(serverEntity);
            });
        }
        #endregion
    }
}
