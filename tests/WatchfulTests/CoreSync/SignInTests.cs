using Microsoft.Extensions.Configuration;
using WatchfulCore.Cloud;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

public class SignInTests
{
    [Fact]
    public async Task SignInStartsTheUsersServicesStartSignsTheLastUserInAgainAndSignOutStopsThem()
    {
        using var localDatabase = new TempLocalDatabase();
        using (var app = new CoreApp(localDatabase))
        {
            var user = await app.SignInAsync();

            Assert.Same(user, app.Get<UserState>().User);
            Assert.Equal(CoreApp.Mmsi, app.Get<OwnVesselService>().OwnVessel!.MMSI);
            Assert.Equal(user.Id, app.Get<IClientProjectService>().ClientProjectUser!.UserId);
            Assert.True(app.Get<SyncService>().IsSyncServiceActive("TripSyncService"));
            await app.Get<LocalUserSettingsRepository>().SaveDarkMode(true);
        }

        // The app starts again on the same local database: the user who did not sign out is
        // signed in again, with the settings they saved.
        using (var app = new CoreApp(localDatabase))
        {
            var usersController = app.Get<UsersController>();
            await usersController.Start();

            Assert.Equal(CoreApp.Username, app.Get<UserState>().User!.Username);
            Assert.True(app.Get<IConfiguration>().GetValue<bool>("DarkMode"));

            await usersController.Logout();

            Assert.Null(app.Get<UserState>().User);
            Assert.Null(app.Get<OwnVesselService>().OwnVessel);
            // The sync service refuses changes once its services were cancelled.
            Assert.False(await app.Get<SyncService>().PauseSyncService("TripSyncService"));
            // A user who signed out is not signed in again at the next start.
            await usersController.Start();
            Assert.Null(app.Get<UserState>().User);
        }
    }
}
