/*
 * Keeps per-user settings in the local SQLite KeyValueSettings table and serves reads from
 * IConfiguration. Each save runs SaveUserSetting, which needs a selected user, upserts the row
 * through SaveSetting, and then writes the same key and string value into configuration so the
 * getters see it at once. Project-scoped settings such as the default extent get the current
 * project id appended to their key, so each project keeps its own value.
 */
using Mapsui;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using WatchfulMapsui.Extensions;
using WatchfulModels;
using WatchfulModels.Extensions;
using WatchfulModels.Settings;
using WatchfulModels.Utilities;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulLocalSqliteDatabase.Repositories;

public class LocalUserSettingsRepository
{
	private const string darkModeKey = "DarkMode";
	private const string alertSoundsKey = "AlertSounds";
	private const string guardAreaLineDistanceKey = "GuardAreaLineDistance";
	private const string defaultMeasurementUnitKey = "DefaultMeasurementUnit";
	private const string defaultExtentKey = "DefaultExtent";

	private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;
	private readonly IConfiguration configuration;
	private readonly UserState userState;
	private readonly IClientProjectService clientProjectService;
	private readonly ILogger<LocalUserSettingsRepository> logger;

	public LocalUserSettingsRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, IConfiguration configuration, UserState userState, IClientProjectService clientProjectService, ILogger<LocalUserSettingsRepository> logger)
	{
		this.dbContextFactory = dbContextFactory;
		this.configuration = configuration;
		this.userState = userState;
		this.clientProjectService = clientProjectService;
		this.logger = logger;
	}

	public bool GetDarkMode() => configuration.GetBool(darkModeKey);
	public bool GetAlertSounds() => configuration.GetBool(alertSoundsKey);
	public double GetGuardAreaLineDistance() => configuration.GetDouble(guardAreaLineDistanceKey);
	/// <summary>
	/// Meters is used when the configured value is missing or can't be read as a unit.
	/// </summary>
	public MeasurementUnits GetDefaultMeasurementUnit() => configuration.GetMeasurementUnits(defaultMeasurementUnitKey, MeasurementUnits.Meters);

	/// <summary>
	/// Without a current project this returns the full spherical mercator extent. With project id 7
	/// it reads "DefaultExtent-ProjectId-7", and if that key has no value it falls back to the
	/// project's own extent.
	/// </summary>
	public MRect GetDefaultExtent()
	{
		var projectId = clientProjectService.ClientProjectUser?.ProjectId;

		if (projectId == null)
		{
			return MapUtilities.GetFullExtentOfSphericalMercator();
		}

		var projectSettingKey = GetKeyForProjectSetting(defaultExtentKey, projectId.Value);
		return configuration.GetMRect(projectSettingKey, clientProjectService.GetExtentOfProject());
	}

	public async Task SaveDarkMode(bool darkMode)
	{
		await SaveUserSetting(darkModeKey, darkMode.ToString());
	}

	public async Task SaveAlertSounds(bool alertSounds)
	{
		await SaveUserSetting(alertSoundsKey, alertSounds.ToString());
	}

	public async Task SaveGuardAreaLineDistance(double guardAreaLineDistance)
	{
		await SaveUserSetting(guardAreaLineDistanceKey, guardAreaLineDistance.ToString());
	}

	public async Task SaveDefaultMeasurementUnit(MeasurementUnits defaultMeasurementUnit)
	{
		// The enum's name, such as "Meters", is stored rather than its number.
		await SaveUserSetting(defaultMeasurementUnitKey, Enum.GetName(typeof(MeasurementUnits), defaultMeasurementUnit));
	}

	public async Task SaveDefaultExtent(MRect defaultExtent)
	{
		await SaveProjectSetting(defaultExtentKey, defaultExtent.ToCommaSeparatedValues());
	}

	/// <summary>
	/// The service name itself is the key, so it shares one key space with the named settings
	/// above.
	/// </summary>
	public async Task SaveSyncServiceStatus(string syncServiceName, bool isEnabled)
	{
		await SaveUserSetting(syncServiceName, isEnabled.ToString());
	}

	/// <summary>
	/// Creates a project specific key by adding the projectId to the provided <paramref name="key"/>.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="projectId"></param>
	/// <returns></returns>
	private string GetKeyForProjectSetting(string key, int projectId) => $"{key}-ProjectId-{projectId}";

	/// <summary>
	/// When no project is known, the error is logged and nothing is saved to the database or to
	/// configuration.
	/// </summary>
	private async Task SaveProjectSetting(string key, string value)
	{
		var projectId = clientProjectService.ClientProjectUser?.ProjectId;

		if (projectId == null)
		{
			logger.LogError("The projectId is not known while saving project settings.");
			return;
		}

		await SaveUserSetting(GetKeyForProjectSetting(key, projectId.Value), value);
	}

	/// <summary>
	/// With no selected user, neither the database nor configuration is changed. Configuration is
	/// only written after the database save returns, so a failing save leaves configuration
	/// unchanged.
	/// </summary>
	private async Task SaveUserSetting(string key, string value)
	{
		if (userState.User == null)
		{
			logger.LogError("SaveUserSetting was called but no user was selected");
			return;
		}

		var setting = new KeyValuePair<string, string>(key, value);
		await SaveUserSetting(setting, userState.User);

		// Store the setting in the configuration too, so it is available from the configuration instantly, without
		// needing to read it from the LocalSqliteDatabase
		configuration[key] = value;
	}

	/// <summary>
	/// Upserts by Key and UserId. Because the lookup is untracked, the incoming object itself is
	/// added or updated; on update it takes the stored Id and CreatedDate, so the existing row is
	/// overwritten rather than duplicated.
	/// </summary>
	public async Task SaveSetting(KeyValueSetting keyValueSetting)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		var storedSetting = await dbContext.KeyValueSettings.AsNoTracking().Where(k => k.Key == keyValueSetting.Key)
			.Where(k => k.UserId == keyValueSetting.UserId)
			.FirstOrDefaultAsync();
		var utcNow = DateTime.UtcNow;
		keyValueSetting.ModifiedDate = utcNow;
		if (storedSetting == null)
		{
			keyValueSetting.CreatedDate = utcNow;
			dbContext.KeyValueSettings.Add(keyValueSetting);
		}
		else
		{
			keyValueSetting.CreatedDate = storedSetting.CreatedDate;
			// ModifiedDate is set a second time here with a fresh clock read.
			keyValueSetting.ModifiedDate = DateTime.UtcNow;
			keyValueSetting.Id = storedSetting.Id;
			dbContext.KeyValueSettings.Update(keyValueSetting);
		}
		await dbContext.SaveChangesAsync();
	}

	public async Task<List<KeyValueSetting>> GetUserSettings(User user)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		return await dbContext.KeyValueSettings.Where(k => k.UserId == user.Id).ToListAsync();
	}

	/// <summary>
	/// Returns null when this user has no setting with that key.
	/// </summary>
	public async Task<KeyValueSetting?> GetUserSetting(int userId, string key)
	{
		using var dbContext = await dbContextFactory.CreateDbContextAsync();
		return await dbContext.KeyValueSettings.AsNoTracking().Where(k => k.Key == key).Where(k => k.UserId == userId).FirstOrDefaultAsync();
	}

	private async Task SaveUserSetting(KeyValuePair<string, string> setting, User user)
	{
		var keyValueSetting = new KeyValueSetting(setting.Key, setting.Value, user);
		await SaveSetting(keyValueSetting);
	}
}
