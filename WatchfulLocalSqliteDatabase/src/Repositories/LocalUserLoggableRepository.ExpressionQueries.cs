/*
 * Builds Entity Framework Core read queries for user-logged entities by composing expression trees
 * by hand rather than with lambda syntax. Each public method opens its own context from
 * dbContextFactory, adds Where filters for project, date window, vessel or client, then passes the
 * query to GetEntityListAsync. That shared stage applies no-tracking, newest-first ordering, a
 * sync-state filter and an optional deleted filter, then runs the query. Each context stays open
 * until that awaited list returns, so execution happens on a live context. Methods that take a
 * date require it to be UTC and throw before any database work otherwise.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using WatchfulModels.Interfaces;

namespace WatchfulLocalSqliteDatabase.Repositories;

public abstract partial class LocalUserLoggableRepository<T> : LocalBaseModelRepository<T>
    where T : WatchfulModels.BaseModel, WatchfulModels.Interfaces.IUserLoggable
{
    /// <summary>
    /// Shared final stage for all four public queries, so any change to ordering or filtering here
    /// changes every result. ToListAsync yields an empty list when nothing matches.
    /// </summary>
    protected async Task<List<T>> GetEntityListAsync(IQueryable<T> query, bool getDeleted)
    {
        // no tracking query
        query = query.AsNoTracking();

        // order by
        var param_expr_1 = Expression.Parameter(typeof(T), "e");
        // Builds e => e.DateTime using the IUserLoggable getter, so the sort key is read through
        // the interface rather than through T's own declaration.
        var orderby_lamdaExpr_1 = Expression.Lambda(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), param_expr_1);
        // The second generic argument is the key type taken from the lambda body, which picks the
        // right OrderByDescending overload; Quote keeps the lambda as an expression tree the
        // provider can translate instead of a compiled delegate.
        var orderby_call_expr_1 = Expression.Call(typeof(Queryable), "OrderByDescending", new Type[] { typeof(T), orderby_lamdaExpr_1.Body.Type }, new Expression[] { query.Expression, Expression.Quote(orderby_lamdaExpr_1)});
        // CreateQuery only wraps the new call expression; nothing runs until ToListAsync.
        query = query.Provider.CreateQuery<T>(orderby_call_expr_1);

        // synced query
        var param_expr_2 = Expression.Parameter(typeof(T), "e");
        // SyncState is converted to int because Expression.NotEqual needs both operands of one
        // type and the constant is an int; rows whose SyncState converts to 2 are dropped whatever
        // getDeleted says.
        var where_lambdaExpr_2 = Expression.Lambda(Expression.NotEqual(Expression.Convert(Expression.Property(param_expr_2, typeof(WatchfulModels.Interfaces.ISynchronizable).GetMethod("get_SyncState")), typeof(int)), Expression.Constant(2)), param_expr_2);
        var where_call_expr_2 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_2)});
        query = query.Provider.CreateQuery<T>(where_call_expr_2);

        // With getDeleted true, deleted rows come back alongside live ones, still subject to the
        // sync-state filter above.
        if(getDeleted == false)
        {
            // deleted query
            var param_expr_3 = Expression.Parameter(typeof(T), "e");
            // Keeps only rows whose Deleted flag equals the constant false.
            var where_lambdaExpr_3 = Expression.Lambda(Expression.Equal(Expression.Property(param_expr_3, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_Deleted")), Expression.Constant(false)), param_expr_3);
            var where_call_expr_3 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_3)});
            query = query.Provider.CreateQuery<T>(where_call_expr_3);
        }

        // finally execute
        return await query.ToListAsync();
    }

    public async Task<List<T>> GetAllForAsync(int projectId, bool getDeleted)
    {
        // The using declaration disposes the context only when the method ends, after the awaited
        // GetEntityListAsync has built the list; returning the query unexecuted would leave it
        // tied to a disposed context.
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // all query
        IQueryable<T> query = dbContext.Set<T>();

        // project id query
        var param_expr_1 = Expression.Parameter(typeof(T), "e");
        // Expression.Equal needs ProjectId to be int to match the int constant; a type mismatch
        // throws while building the tree, before any database call.
        var where_lambdaExpr_1 = Expression.Lambda(Expression.Equal(Expression.Property(param_expr_1, typeof(IClientProject).GetMethod("get_ProjectId")), Expression.Constant(projectId)), param_expr_1);
        var where_call_expr_1 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_1)});
        query = query.Provider.CreateQuery<T>(where_call_expr_1);

        // finally execute
        return await GetEntityListAsync(query, getDeleted);
    }

    public async Task<List<T>> GetAllByDateAsync(DateTime date, bool getDeleted)
    {
        // Local and Unspecified kinds are both rejected here, before a context is opened.
        if(date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // all query
        IQueryable<T> query = dbContext.Set<T>();

        // date query
        var param_expr_1 = Expression.Parameter(typeof(T), "e");
        // The window runs from date to date plus one day, inclusive at both ends, rather than
        // covering a calendar day: an input of 06:30 UTC matches 06:30 through 06:30 the next day,
        // and a midnight input also matches rows stamped exactly at the following midnight.
        var where_lambdaExpr_1 = Expression.Lambda(Expression.AndAlso(Expression.GreaterThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Constant(date), false, typeof(DateTime).GetMethod("op_GreaterThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) })), Expression.LessThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Call(Expression.Constant(date), typeof(DateTime).GetMethod("AddDays", new Type[] { typeof(double) }), new Expression[] { Expression.Constant(1d)}), false, typeof(DateTime).GetMethod("op_LessThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) }))), param_expr_1);
        var where_call_expr_1 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_1)});
        query = query.Provider.CreateQuery<T>(where_call_expr_1);

        // finally execute
        return await GetEntityListAsync(query, getDeleted);
    }

    /// <summary>
    /// Same one-day window as GetAllByDateAsync, further narrowed to entries whose LoggedByMmsi
    /// equals loggedByMmsi.
    /// </summary>
    public async Task<List<T>> GetAllByDateForVesselAsync(DateTime date, uint loggedByMmsi, bool getDeleted)
    {
        if(date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // all query
        IQueryable<T> query = dbContext.Set<T>();

        // date query
        var param_expr_1 = Expression.Parameter(typeof(T), "e");
        // Identical to the window in the other date methods; change all of them together to keep
        // their results consistent.
        var where_lambdaExpr_1 = Expression.Lambda(Expression.AndAlso(Expression.GreaterThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Constant(date), false, typeof(DateTime).GetMethod("op_GreaterThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) })), Expression.LessThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Call(Expression.Constant(date), typeof(DateTime).GetMethod("AddDays", new Type[] { typeof(double) }), new Expression[] { Expression.Constant(1d)}), false, typeof(DateTime).GetMethod("op_LessThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) }))), param_expr_1);
        var where_call_expr_1 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_1)});
        query = query.Provider.CreateQuery<T>(where_call_expr_1);

        // logged by mmsi query
        var param_expr_2 = Expression.Parameter(typeof(T), "e");
        // The constant is typed uint, so LoggedByMmsi must also be uint for Expression.Equal to
        // build.
        var where_lambdaExpr_2 = Expression.Lambda(Expression.Equal(Expression.Property(param_expr_2, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_LoggedByMmsi")), Expression.Constant(loggedByMmsi)), param_expr_2);
        var where_call_expr_2 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_2)});
        query = query.Provider.CreateQuery<T>(where_call_expr_2);

        // finally execute
        return await GetEntityListAsync(query, getDeleted);
    }

    /// <summary>
    /// An entity must pass the date window, the ClientId match and the ProjectId match together to
    /// be returned.
    /// </summary>
    public async Task<List<T>> GetAllByDateForProjectAsync(DateTime date, int clientId, int projectId, bool getDeleted)
    {
        if(date.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("Date provided not in UTC");
        }

        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // all query
        IQueryable<T> query = dbContext.Set<T>();

        // date query
        var param_expr_1 = Expression.Parameter(typeof(T), "e");
        var where_lambdaExpr_1 = Expression.Lambda(Expression.AndAlso(Expression.GreaterThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Constant(date), false, typeof(DateTime).GetMethod("op_GreaterThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) })), Expression.LessThanOrEqual(Expression.Property(param_expr_1, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_DateTime")), Expression.Call(Expression.Constant(date), typeof(DateTime).GetMethod("AddDays", new Type[] { typeof(double) }), new Expression[] { Expression.Constant(1d)}), false, typeof(DateTime).GetMethod("op_LessThanOrEqual", new Type[] { typeof(DateTime), typeof(DateTime) }))), param_expr_1);
        var where_call_expr_1 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_1)});
        query = query.Provider.CreateQuery<T>(where_call_expr_1);

        // client id query
        var param_expr_2 = Expression.Parameter(typeof(T), "e");
        // ClientId is read through the IUserLoggable getter while ProjectId below comes from
        // IClientProject, so T must expose both members.
        var where_lambdaExpr_2 = Expression.Lambda(Expression.Equal(Expression.Property(param_expr_2, typeof(WatchfulModels.Interfaces.IUserLoggable).GetMethod("get_ClientId")), Expression.Constant(clientId)), param_expr_2);
        var where_call_expr_2 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_2)});
        query = query.Provider.CreateQuery<T>(where_call_expr_2);

        // project id query
        var param_expr_3 = Expression.Parameter(typeof(T), "e");
        var where_lambdaExpr_3 = Expression.Lambda(Expression.Equal(Expression.Property(param_expr_3, typeof(IClientProject).GetMethod("get_ProjectId")), Expression.Constant(projectId)), param_expr_3);
        var where_call_expr_3 = Expression.Call(typeof(Queryable), "Where", new Type[] { query.ElementType }, new Expression[] { query.Expression, Expression.Quote(where_lambdaExpr_3)});
        // Each Where wraps the previous query expression, so the chained filters combine as AND in
        // the final query.
        query = query.Provider.CreateQuery<T>(where_call_expr_3);

        // finally execute
        return await GetEntityListAsync(query, getDeleted);
    }
}
