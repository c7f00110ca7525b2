/*
 * Reads and upserts ClientProjectUser rows keyed by UserId, and each method opens its own
 * short-lived context from the factory. Get, and the lookup inside SaveAndReturn, eager-load
 * Project and Client. Save and SaveAndReturn choose between insert and update by first querying
 * for a row with the same UserId.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalClientProjectUsersRepository
    {
        private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

        public LocalClientProjectUsersRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Returns the first row whose UserId matches, with Project and Client loaded and no
        /// context tracking it, or null when there is no match.
        /// </summary>
        public async Task<ClientProjectUser> Get(int userId)
        {
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            return await dbContext.ClientProjectUsers
                .AsNoTracking()
                .Include(cps => cps.Project)
                .Include(cps => cps.Client)
                .Where(cps => cps.UserId == userId)
                .FirstOrDefaultAsync();
        }

        public async Task Save(ClientProjectUser clientProjectUser)
        {
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // The lookup runs with AsNoTracking, so no copy with the same key is attached when
            // Update later attaches the incoming object to this context.
            var openedEntity = await dbContext.ClientProjectUsers.AsNoTracking().Where(cps => cps.UserId == clientProjectUser.UserId).FirstOrDefaultAsync();

            if (openedEntity is null)
            {
                await dbContext.ClientProjectUsers.AddAsync(clientProjectUser);
            }
            else
            {
                openedEntity = clientProjectUser;
                dbContext.ClientProjectUsers.Update(openedEntity);
            }

            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Runs the same insert-or-update as Save, then returns the object that was passed in.
        /// After SaveChangesAsync, any values the store generated on insert have been written back
        /// onto that object.
        /// </summary>
        public async Task<ClientProjectUser> SaveAndReturn(ClientProjectUser clientProjectUser)
        {
            await using var dbContext = await dbContextFactory.CreateDbContextAsync();

            var storedEntity = await dbContext.ClientProjectUsers.AsNoTracking().Where(cps => cps.UserId == clientProjectUser.UserId).Include(cps => cps.Project).Include(cps => cps.Client).FirstOrDefaultAsync();

            if (storedEntity is null)
            {
                await dbContext.ClientProjectUsers.AddAsync(clientProjectUser);
                storedEntity = clientProjectUser;
            }
            else
            {
                storedEntity = clientProjectUser;
                dbContext.ClientProjectUsers.Update(storedEntity);
            }

            await dbContext.SaveChangesAsync();

            return storedEntity;
        }
    }
}
