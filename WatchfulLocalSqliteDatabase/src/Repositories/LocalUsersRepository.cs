using Microsoft.EntityFrameworkCore;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalUsersRepository
{
	private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;

	public LocalUsersRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory)
	{
		this.dbContextFactory = dbContextFactory;
	}

	/// <summary>
	/// Checks by Username, the same field SaveAndReturnUser matches on.
	/// </summary>
	public async Task<bool> CheckIfUserExists(string username)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		return await dbContext.Users.AsNoTracking().AnyAsync(u => u.Username == username);
	}

	public User? GetLastLoggedInUser()
	{
		using var dbContext = dbContextFactory.CreateDbContext();
		// Most recent LastLogin first; null when no user is stored.
		return dbContext.Users.AsNoTracking().OrderByDescending(u => u.LastLogin).FirstOrDefault();
	}

	public async Task<User?> GetLastLoggedInUserAsync()
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		return await dbContext.Users.AsNoTracking().OrderByDescending(u => u.LastLogin).FirstOrDefaultAsync();
	}

	/// <summary>
	/// Stores and returns an older copy of the server user if it exists to preserve LocalUserId.
	/// </summary>
	/// <param name="user"></param>
	/// <returns></returns>
	public User SaveAndReturnUser(User user)
	{
		using var dbContext = dbContextFactory.CreateDbContext();
		// Users are matched by Username, not Guid, so a server copy takes over the existing local
		// row and its Id.
		var storedUser = dbContext.Users.AsNoTracking().Where(k => k.Username == user.Username).FirstOrDefault();
		if (storedUser == null)
		{
			user.CreatedDate = DateTime.UtcNow;
			user.ModifiedDate = DateTime.UtcNow;
			dbContext.Users.Add(user);
			storedUser = user;
		}
		else
		{
			// Ids need to be copied for updates
			user.Id = storedUser.Id;
			// CreatedDate stays from the first local save; the incoming object becomes the stored
			// record, so the caller gets back the local Id.
			user.CreatedDate = storedUser.CreatedDate;
			storedUser = user;
			storedUser.ModifiedDate = DateTime.UtcNow;
			storedUser.LastLogin = DateTime.UtcNow;
			dbContext.Users.Update(storedUser);
		}
		dbContext.SaveChanges();
		return storedUser;
	}

	/// <summary>
	/// Stores and returns an older copy of the server user if it exists to preserve LocalUserId.
	/// </summary>
	/// <param name="user"></param>
	/// <returns></returns>
	public async Task<User> SaveAndReturnUserAsync(User user)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		var storedUser = await dbContext.Users.AsNoTracking().Where(k => k.Username == user.Username).FirstOrDefaultAsync();
		if (storedUser == null)
		{
			user.CreatedDate = DateTime.UtcNow;
			user.ModifiedDate = DateTime.UtcNow;
			dbContext.Users.Add(user);
			storedUser = user;
		}
		else
		{
			// Ids need to be copied for updates
			user.Id = storedUser.Id;
			user.CreatedDate = storedUser.CreatedDate;
			storedUser = user;
			storedUser.ModifiedDate = DateTime.UtcNow;
			storedUser.LastLogin = DateTime.UtcNow;
			dbContext.Users.Update(storedUser);
		}
		await dbContext.SaveChangesAsync();
		return storedUser;
	}

	public async Task SaveUser(User user)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();

		// Here users are matched by Guid; the Id is taken from the stored row, and the incoming
		// user's own CreatedDate is written as it is.
		var storedUser = await dbContext.Users.AsNoTracking().Where(k => k.Guid == user.Guid).FirstOrDefaultAsync();

		if (storedUser == null)
		{
			dbContext.Users.Add(user);
			storedUser = user;
		}
		else
		{
			user.Id = storedUser.Id;
			storedUser = user;
			storedUser.ModifiedDate = DateTime.UtcNow;
			storedUser.LastLogin = DateTime.UtcNow;
			dbContext.Users.Update(storedUser);
		}

		await dbContext.SaveChangesAsync();
	}
}
