/*
 * Reads the projects linked to a client through the ClientProjects join, opening a fresh context
 * for each call.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WatchfulModels;

namespace WatchfulCloudPostgresDatabase.Repositories
{
    public class ProjectsRepository
    {
        private readonly IDbContextFactory<CloudPostgresDbContext> dbContextFactory;

        public ProjectsRepository(
            IDbContextFactory<CloudPostgresDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public async Task<List<Project>> GetClientLinkedProjects(int clientId)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // The Any filter returns each linked project once, however many ClientProjects entries
            // match; a client with no links gets an empty list.
            var projects = await dbContext.Projects
                .Where(p => p.ClientProjects.Any(cp => cp.ClientId == clientId))
                .ToListAsync();

            return projects;
        }
    }
}
