/*
 * Signs in with a token that expired a minute ago, queues a local trip and waits for the sync
 * service to log that the token is invalid. The trip must stay NotSynchronized, and no line
 * containing '[SERVER]' may be logged.
 */
using WatchfulCore.Cloud;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulTests.CloudDatabase;
using WatchfulTests.LocalDatabase;

namespace WatchfulTests.CoreSync;

/// <summary>
/// The first sync round starts 20 s after sign-in.
/// </summary>
public class TokenRulesTests
{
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

        // Uses the default 60-second wait, which is longer than the 20 s before the first round.
        await app.WaitForLogAsync("[SyncService] - User's token is not valid. Unable to synchronize.");

        Assert.Equal(SyncState.NotSynchronized, (await app.Get<LocalTripRepository>().GetEntityAsync(trip.Id)).SyncState);
        // Asserted absent to show that the round stopped at the token check.
        Assert.False(app.Logged("[SERVER]"));
    }
}
