using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    /// <summary>
    /// Abstract repository for handling user-loggable entities in a local SQLite database.
    /// Inherits from <see cref="LocalBaseModelRepository{T}"/> and implements methods
    /// to interact with entities that implement the <see cref="IUserLoggable"/> interface.
    /// </summary>
    /// <typeparam name="T">
    /// Type of the entity, must inherit from <see cref="BaseModel"/> and implement <see cref="IUserLoggable"/>.
    /// </typeparam>
    public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
        where T : BaseModel, IUserLoggable
    {
        /// <summary>
        /// Fetches all LocalOnly user-loggable entities for a specific client and project.
        /// </summary>
        /// <param name="clientId">Client ID associated with the entities.</param>
        /// <param name="projectId">Project ID associated with the entities.</param>
        /// <returns>
        /// List of LocalOnly entities matching the client ID and project ID, with sync states not deleted (excluding <see cref="SyncState.TransferComplete"/>).
        /// </returns>
        public async Task<List<T>> GetAllLocalOnlyByClientIdAndProjectIdAsync(int clientId, int projectId)
        {
            // Create the database context using the factory
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // Retrieve LocalOnly entities excluding those marked as TransferComplete
            var entities = await dbContext.Set<T>()
                .AsNoTracking() // No change tracking for better performance
                .Where(e => e.SyncState == SyncState.NotSynchronized)
                .Where(e => e.ClientId == clientId) // Filter by client
                .Where(e => e.ProjectId == projectId) // Filter by project
                .Where(e => e.SyncState != SyncState.TransferComplete) // Exclude deleted entities
                .ToListAsync();

            // The count is logged only after the query has finished. The message names the entity
            // type but not the client or project that was filtered on.
            logger.LogInformation($"[LOCAL] Fetched {entities.Count} LocalOnly entities of type {typeof(T).Name}.");

            // The query ran without tracking and the context is disposed when the method returns,
            // so these entities are detached. Saving changes to them needs a new context that
            // attaches or updates them. When nothing matches, the result is an empty list, not
            // null.
            return entities;
        }

        /// <summary>
        /// Fetches all LocalOnly user-loggable entities for a specific client, project, and user.
        /// </summary>
        /// <param name="clientId">Client ID associated with the entities.</param>
        /// <param name="projectId">Project ID associated with the entities.</param>
        /// <param name="loggedByMmsi">Maritime Mobile Service Identity (MMSI) of the user who logged the entities.</param>
        /// <returns>
        /// List of LocalOnly entities matching the client ID, project ID, and user ID, with sync states not deleted (excluding <see cref="SyncState.TransferComplete"/>).
        /// </returns>
        public async Task<List<T>> GetAllLocalOnlyByClientIdProjectIdAndUserIdAsync(int clientId, int projectId, uint loggedByMmsi)
        {
            // Create the database context using the factory
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // Retrieve LocalOnly entities excluding those marked as TransferComplete
            var entities = await dbContext.Set<T>()
                .AsNoTracking() // No change tracking for better performance
                .Where(e => e.SyncState == SyncState.NotSynchronized)
                .Where(e => e.ClientId == clientId) // Filter by client
                .Where(e => e.ProjectId == projectId) // Filter by project
                .Where(e => e.LoggedByMmsi == loggedByMmsi) // Filter by user
                .Where(e => e.SyncState != SyncState.TransferComplete) // Exclude deleted entities
                .ToListAsync();

            // This message is worded the same as in the other lookups, so a log line does not show
            // that the user filter was applied.
            logger.LogInformation($"[LOCAL] Fetched {entities.Count} LocalOnly entities of type {typeof(T).Name}.");

            // Matching on the logging user is exact equality on the unsigned identifier, so
            // records logged by anyone else under the same client and project are left out. The
            // list is detached and empty, not null, when nothing matches.
            return entities;
        }

        /// <summary>
        /// Fetches all LocalOnly user-loggable entities for a specific project.
        /// </summary>
        /// <param name="projectId">Project ID associated with the entities.</param>
        /// <returns>
        /// List of LocalOnly entities matching the project ID, with sync states not deleted (excluding <see cref="SyncState.TransferComplete"/>).
        /// </returns>
        public async Task<List<T>> GetAllLocalOnlyForProjectAsync(int projectId)
        {
            // Create the database context using the factory
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // Retrieve LocalOnly entities excluding those marked as TransferComplete
            var entities = await dbContext.Set<T>()
                .AsNoTracking() // No change tracking for better performance
                .Where(e => e.SyncState == SyncState.NotSynchronized)
                .Where(e => e.ProjectId == projectId) // Filter by project
                .Where(e => e.SyncState != SyncState.TransferComplete) // Exclude deleted entities
                .ToListAsync();

            // The count here covers every client that has records under this project.
            logger.LogInformation($"[LOCAL] Fetched {entities.Count} LocalOnly entities of type {typeof(T).Name}.");

            // Only the project is filtered here, so this list can mix records from several clients
            // and several logging users.
            return entities;
        }
    }
}
