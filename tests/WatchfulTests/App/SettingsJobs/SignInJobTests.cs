/*
 * Walks through a sign-out, two refused sign-ins and a good one on the shared running app,
 * checking the user state, the login flag and the stopped services after each step.
 */
using WatchfulAppMaui.ViewModels;
using WatchfulCore.Cloud;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulModels;
using WatchfulTests.CoreSync;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class SignInJobTests(RunningApp app)
{
    [Fact]
    public async Task SignOutThenARefusedMmsiAndPasswordThenSignInAgain()
    {
        var login = app.Get<LoginViewModel>();
        var userState = app.Get<UserState>();

        // Services already stopped by refused token renewals do not keep the user signed in.
        app.Get<UsersController>().CancelUserSensitiveServices();
        Assert.Contains("Logging out:: Logged out successfully.", await app.Tap(() => login.LogoutCommand.ExecuteAsync(null)));
        Assert.Null(userState.User);
        Assert.True(await RunningApp.Eventually(() => !login.IsLoggedIn));
        // Signed out, the own vessel and the sync are stopped, and a new start signs nobody in.
        Assert.Null(app.Get<OwnVesselService>().OwnVessel);
        // With sync stopped, pausing a sync service returns false.
        Assert.False(await app.Get<SyncService>().PauseSyncService("TripSyncService"));
        // Starting the users controller again, as a new start does, leaves no user signed in.
        await app.Get<UsersController>().Start();
        Assert.Null(userState.User);

        // This MMSI contains a letter and is refused with a validation message.
        app.Set(() => (login.Username, login.Password, login.Mmsi) = (CoreApp.Username, CoreApp.Password, "2571234S0"));
        Assert.Equal(new[] { "Error: Please enter a valid MMSI" }, await app.Tap(() => login.LoginCommand.ExecuteAsync(null)));
        app.Set(() => (login.Password, login.Mmsi) = ("wrong", CoreApp.Mmsi.ToString()));
        // A valid MMSI with a wrong password returns the server's 401 message and still leaves no
        // user signed in.
        Assert.Equal(new[] { "Error: 401 Unauthorized\nMessage: Wrong username, password or MMSI." }, await app.Tap(() => login.LoginCommand.ExecuteAsync(null)));
        Assert.Null(userState.User);

        app.Set(() => login.Password = CoreApp.Password);
        Assert.Equal(new[] { "Success: You have successfully logged in." }, await app.Tap(() => login.LoginCommand.ExecuteAsync(null)));
        // After a good sign-in, the user's own vessel MMSI is the one that was typed in.
        Assert.Equal(CoreApp.Mmsi, userState.User!.OwnVesselMmsi);
        Assert.True(await RunningApp.Eventually(() => login.IsLoggedIn));
    }
}
