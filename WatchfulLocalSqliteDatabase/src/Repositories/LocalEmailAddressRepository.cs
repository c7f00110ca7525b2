/*
 * Keeps email recipients, each identified by its Address string and flagged for a main list, a
 * secondary list or both. TryAdd and TryUpdate check for an existing entry through Get before
 * writing, and return the outcome as a bool. Get opens its own context, separate from the one the
 * calling method writes through.
 */
using Microsoft.EntityFrameworkCore;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalEmailAddressRepository
    {
        /// <summary>
        /// This field is protected, so subclasses can open contexts from the same factory.
        /// </summary>
        protected readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

        public LocalEmailAddressRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public bool TryAdd(EmailAddress emailAddress)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            if (Get(emailAddress.Address) is not null)
            {
                return false;
            }

            dbContext.EmailAddresses.Add(emailAddress);
            dbContext.SaveChanges();
            return true;
        }

        public bool TryUpdate(EmailAddress emailAddress)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            if (Get(emailAddress.Address) is null)
            {
                return false;
            }

            dbContext.EmailAddresses.Update(emailAddress);
            dbContext.SaveChanges();
            return true;
        }

        public void Delete(string emailAddress)
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            // Get's entity belongs to another, already disposed context. Remove attaches it to
            // this context and marks it deleted. Nothing happens when the address is not found.
            var entity = Get(emailAddress);
            if (entity is not null)
            {
                dbContext.EmailAddresses.Remove(entity);
                dbContext.SaveChanges();
            }
        }

        public EmailAddress? Get(string emailAddress)
        {
            using var dbContext = dbContextFactory.CreateDbContext();
            // Returns null when no entry has exactly this Address. The comparison is translated
            // into the SQLite query.
            return dbContext.EmailAddresses.Where(e => e.Address == emailAddress).FirstOrDefault();
        }

        public List<EmailAddress> GetAll()
        {
            using var dbContext = dbContextFactory.CreateDbContext();
            return dbContext.EmailAddresses.ToList();
        }

        /// <summary>
        /// Filters on the MainEmailList flag, so an entry that also has SecondaryEmailList set
        /// appears in both lists.
        /// </summary>
        public List<EmailAddress> GetMainList()
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            return dbContext.EmailAddresses.Where(e => e.MainEmailList).ToList();
        }

        public List<EmailAddress> GetSecondaryList()
        {
            using var dbContext = dbContextFactory.CreateDbContext();

            return dbContext.EmailAddresses.Where(e => e.SecondaryEmailList).ToList();
        }
    }
}
