/*
 * Specialises the generic base model repository for Client and passes the context factory and a
 * typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalClientsRepository : LocalBaseModelRepository<Client>
    {
        public LocalClientsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalClientsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
