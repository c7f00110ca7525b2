using System.Reflection;
using WatchfulCore.Cloud;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulTests.CloudDatabase;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

/// <summary>
/// Each test waits for the first renewal (10 s after sign-in) or the first sync round (20 s).
/// </summary>
public class TokenRulesTests
{
    [Fact]
    public async Task TenthRefusedRenewalStopsRenewalAndSync()
    {
        using var localDatabase = new TempLocalDatabase();
        using var app = new CoreApp(localDatabase);
        // The nine refusals before, 30 s apart, are taken as done.
        typeof(TokenGenerationService).GetField("retries", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(app.Get<TokenGenerationService>(), 9u);

        await app.SignInAsync(user => user.Token = "revoked");

        await app.WaitForLogAsync("Stopping TokenGenerationService and SyncService.");
        Assert.True(app.Logged("User is not authorized. - Logging out"));
        Assert.False(await app.Get<SyncService>().PauseSyncService("TripSyncService"));
    }

    [Fact]
    public async Task SyncIsSkippedWhileTheTokenIsExpired()
    {
        using var localDatabase = new TempLocalDatabase();
        using var app = new CoreApp(localDatabase);
        // The server does not renew it either.
        await app.SignInAsync(user => (user.Token, user.TokenExpiryDate) = ("expired", DateTime.UtcNow.AddMinutes(-1)));
        var clientProjectUser = app.Get<IClientProjectService>().ClientProjectUser!;
        (clientProjectUser.ClientId, clientProjectUser.ProjectId) = (CloudDb.NewId(), CloudDb.NewId());
        var trip = new Trip { ClientId = clientProjectUser.ClientId.Value, ProjectId = clientProjectUser.ProjectId.Value, LoggedByMmsi = CoreApp.Mmsi };
        app.Get<LocalTripRepository>().Save(trip);

        await app.WaitForLogAsync("[SyncService] - User's token is not valid. Unable to synchronize.");

        Assert.Equal(SyncState.NotSynchronized, (await app.Get<LocalTripRepository>().GetEntityAsync(trip.Id)).SyncState);
        Assert.False(app.Logged("[SERVER]"));
    }
}
