/*
 * Stores user-loggable entities in the local SQLite database through EF Core and stamps each write
 * with a sync state. Each method opens its own short-lived context from the factory. The save
 * paths share one pattern: set the sync state, look up the stored row by Guid without tracking,
 * then either add the entity with fresh created and modified times or update it while keeping the
 * stored creation time. Deletes are soft and set Deleted instead of removing the row. The list
 * queries pass a query through one shared filter that returns newest first and drops fully
 * transferred rows and, by default, deleted ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WatchfulModels;
using WatchfulModels.Interfaces;
using WatchfulLocalSqliteDatabase.Repositories;
using Microsoft.Extensions.Logging;
using WatchfulModels.Enums;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using System.Linq.Expressions;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
        where T : BaseModel, IUserLoggable
    {
        public LocalUserLoggableRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger logger) : base(dbContextFactory, logger)
        {
        }

        /// <summary>
        /// Inserts or updates one entity. The SyncState is set before the try block, so it is
        /// NotSynchronized even when the write then fails.
        /// </summary>
        public override void Save(T value)
        {
            using var context = dbContextFactory.CreateDbContext();
            value.SyncState = SyncState.NotSynchronized;

            try
            {
                // The lookup is untracked, so the context holds no second instance with the same
                // key when Update attaches the caller's object below. Only CreatedDate is read
                // from the stored row.
                var compare = context.Set<T>().AsNoTracking().Where(t => t.Guid == value.Guid).FirstOrDefault();

                if (compare == null)
                {
                    value.CreatedDate = DateTime.UtcNow;
                    value.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Add(value);
                }
                else
                {
                    value.CreatedDate = compare.CreatedDate;
                    // Update marks every property as modified, so the row takes all of the
                    // caller's values. CreatedDate was copied back first, which keeps the original
                    // creation time.
                    compare = value;
                    compare.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Update(compare);
                }

                context.SaveChanges();
            }
            catch(Exception ex)
            {
                // Failures are written to debug output and then passed on to the caller.
                Debug.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Does the same add-or-update for each entity but calls SaveChanges once, so EF Core
        /// writes the whole batch in one transaction. There is no try/catch, so errors go straight
        /// to the caller, and an empty list saves nothing.
        /// </summary>
        public override void Save(List<T> entities)
        {
            using var context = dbContextFactory.CreateDbContext();

            foreach (var entity in entities)
            {
                entity.SyncState = SyncState.NotSynchronized;
            
                var compare = context.Set<T>().AsNoTracking().Where(t => t.Guid == entity.Guid).FirstOrDefault();
            
                if (compare == null)
                {
                    entity.CreatedDate = DateTime.UtcNow;
                    entity.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Add(entity);
                }
                else
                {
                    entity.CreatedDate = compare.CreatedDate;
                    compare = entity;
                    compare.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Update(compare);
                }
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Works like Save(T) but returns the saved instance, which is the caller's own object in
        /// both branches. On any exception it writes the exception to debug output and returns null
        /// instead of throwing.
        /// </summary>
        public override T SaveAndReturnEntity(T value)
        {
            using var context = dbContextFactory.CreateDbContext();
            value.SyncState = SyncState.NotSynchronized;

            try
            {
                var compare = context.Set<T>().AsNoTracking().Where(t => t.Guid == value.Guid).FirstOrDefault();

                if (compare == null)
                {
                    value.CreatedDate = DateTime.UtcNow;
                    value.ModifiedDate = DateTime.UtcNow;
                    compare = value;
                    context.Set<T>().Add(compare);
                }
                else
                {
                    value.CreatedDate = compare.CreatedDate;
                    compare = value;
                    compare.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Update(compare);
                }

                context.SaveChanges();

                return compare;
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Does the same add-or-update as Save(T) but stores the sync state the caller passes
        /// instead of NotSynchronized. It still refreshes ModifiedDate.
        /// </summary>
        public virtual void Synchronize(T value, SyncState syncState)
        {
            using var context = dbContextFactory.CreateDbContext();
            value.SyncState = syncState;

            var compare = context.Set<T>().AsNoTracking().Where(t => t.Guid == value.Guid).FirstOrDefault();

            if (compare == null)
            {
                value.CreatedDate = DateTime.UtcNow;
                value.ModifiedDate = DateTime.UtcNow;
                context.Set<T>().Add(value);
            }
            else
            {
                value.CreatedDate = compare.CreatedDate;
                compare = value;
                compare.ModifiedDate = DateTime.UtcNow;
                context.Set<T>().Update(compare);
            }

            context.SaveChanges();
        }

        /// <summary>
        /// List form of Synchronize: every entity gets the same state, and one SaveChanges writes
        /// them all.
        /// </summary>
        public virtual void Synchronize(List<T> entities, SyncState syncState)
        {
            using var context = dbContextFactory.CreateDbContext();

            foreach (var entity in entities)
            {
                entity.SyncState = syncState;

                var compare = context.Set<T>().AsNoTracking().Where(t => t.Guid == entity.Guid).FirstOrDefault();

                if (compare == null)
                {
                    entity.CreatedDate = DateTime.UtcNow;
                    entity.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Add(entity);
                }
                else
                {
                    entity.CreatedDate = compare.CreatedDate;
                    compare = entity;
                    compare.ModifiedDate = DateTime.UtcNow;
                    context.Set<T>().Update(compare);
                }
            }
            context.SaveChanges();
        }

        public override void Delete(T value)
        {
            using var context = dbContextFactory.CreateDbContext();
            // Unlike the save lookups, this query is tracked, so SaveChanges detects and writes
            // the changes made to dbEntity. If no row has this Guid, nothing happens.
            var dbEntity = context.Set<T>().Where(x => x.Guid == value.Guid).FirstOrDefault();
            if (dbEntity != null)
            {
                // The row is kept and flagged as deleted and unsynchronized instead of being
                // removed.
                dbEntity.SyncState = SyncState.NotSynchronized;
                dbEntity.Deleted = true;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The same soft delete, so the deletion reaches the cloud with the next sync.
        /// </summary>
        public override Task DeleteAsync(T value) => SaveDeletionToServerAsync(value);

        /// <summary>
        /// Filters and runs a query that the caller built on its own context.
        /// </summary>
        public virtual List<T> GetEntityList(IQueryable<T> query, bool getDeleted = false)
        {
            var set = query.AsNoTracking();
            var allListLists = set.OrderByDescending(e => e.DateTime);

            // Rows in the TransferComplete state are never returned, even when getDeleted is true.
            var mainList = allListLists
                .Where(e => e.SyncState != SyncState.TransferComplete).AsQueryable();

            if (!getDeleted)
                mainList = mainList
                    .Where(e => e.Deleted == false);

            // ToList runs the query here, while the calling overload's context is still open, so
            // the result stays usable after that context is disposed.
            return mainList.ToList();
        }

        public virtual List<T> GetEntityList(int projectId, bool getDeleted = false)
        {
            using var context = dbContextFactory.CreateDbContext();
            var query = context.Set<T>()
                .Where(e => e.ProjectId == projectId);

            return GetEntityList(query, getDeleted);
        }

        /// <summary>
        /// Both bounds are inclusive: a date at midnight UTC returns that day's entries plus any
        /// entry stamped exactly at the next midnight.
        /// </summary>
        public virtual List<T> GetEntityList(DateTime date, bool getDeleted = false)
        {
            // Dates of Local or Unspecified kind are rejected, so the comparison only ever uses
            // UTC values.
            if (date.Kind != DateTimeKind.Utc)
                throw new ArgumentException("Date provided not in UTC");

            using var context = dbContextFactory.CreateDbContext();
            var query = context.Set<T>()
                .Where(e => e.DateTime >= date && e.DateTime <= date.AddDays(1));

            return GetEntityList(query, getDeleted);
        }
    }
}
