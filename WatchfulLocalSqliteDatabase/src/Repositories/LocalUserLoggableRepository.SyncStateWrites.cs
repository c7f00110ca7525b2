using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories {
    public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
        where T : BaseModel, IUserLoggable {

        public async Task SaveAsync(List<T> entities, SyncState syncState) {
            using LocalSqliteDbContext context = await dbContextFactory.CreateDbContextAsync();
            foreach (T entity in entities) {
                entity.SyncState = syncState;

                // AsNoTracking keeps the context free of a second instance with the same key, so
                // the later Update can attach the caller's object.
                T? existing = await context.Set<T>().AsNoTracking().FirstOrDefaultAsync(t => t.Guid == entity.Guid);
                if (existing == null) {
                    entity.CreatedDate = DateTime.UtcNow;
                    entity.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Add(entity);
                    continue;
                }

                // Keeps the stored creation time; any CreatedDate the caller set is replaced.
                entity.CreatedDate = existing.CreatedDate;
                existing = entity;
                existing.ModifiedDate = DateTime.UtcNow;
                context.Set<T>().Update(existing);
            }

            // The whole batch is written in a single SaveChangesAsync call.
            await context.SaveChangesAsync();
        }
        public async Task SaveAsync(T value, SyncState syncState) {
            using LocalSqliteDbContext context = await dbContextFactory.CreateDbContextAsync();

            value.SyncState = syncState;

            T? existing = await context.Set<T>().AsNoTracking().FirstOrDefaultAsync(t => t.Guid == value.Guid);
            if (existing == null) {
                value.CreatedDate = DateTime.UtcNow;
                value.ModifiedDate = DateTime.UtcNow;
                context.Set<T>().Add(value);
            } else {
                value.CreatedDate = existing.CreatedDate;
                existing = value;
                existing.ModifiedDate = DateTime.UtcNow;
                context.Set<T>().Update(existing);
            }

            await context.SaveChangesAsync();
        }

        public async Task SaveFromHostAsync(T serverEntity) {
            using LocalSqliteDbContext context = await dbContextFactory.CreateDbContextAsync();

            // A row marked TransferComplete is found too, so the server record updates it rather than
            // adding a second row with the same Guid.
            T? localEntity = await context.Set<T>().AsNoTracking()
                .Where(e => e.Guid == serverEntity.Guid)
                .FirstOrDefaultAsync();

            if (localEntity == null) {
                logger.LogInformation($"[LOCAL] Adding [{serverEntity.Guid}] of type {typeof(T).Name}.");
                context.Set<T>().Add(serverEntity);
            } else if (localEntity.SyncState == SyncState.NotSynchronized) {
                logger.LogInformation($"[LOCAL] Skipping [{serverEntity.Guid}] of type {typeof(T).Name}. (entity has LocalOnly changes)");
                return;
            } else {
                // The tracked and saved instance is localEntity, so only what this call writes
                // into it reaches the database.
                serverEntity.CopyModifiedProperties(localEntity);
                logger.LogInformation($"[LOCAL] Updating [{serverEntity.Guid}] of type {typeof(T).Name}.");
                context.Set<T>().Update(localEntity);
            }

            await context.SaveChangesAsync();
        }
    }
}
