/*
 * Specialises the generic base model repository for Project and passes the context factory and a
 * typed logger to the base constructor.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalProjectsRepository : LocalBaseModelRepository<Project>
    {
        public LocalProjectsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalProjectsRepository> logger) : base(dbContextFactory, logger)
        {
        }
    }
}
