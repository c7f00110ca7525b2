/*
 * Keeps the logged-in user's API token fresh from a background loop. Start launches one task that
 * waits ten seconds and then, in a loop, requests a new token with the current one. It stores the
 * result on the shared UserState user, saves it through LocalUsersRepository and sleeps two hours
 * before the next request. Failures retry every 30 seconds, and ten consecutive authorization
 * failures raise CancelUserSensitiveServicesEvent and stop the loop for good.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Api;
using WatchfulModels.Exceptions;
using static System.Net.WebRequestMethods;

namespace WatchfulCore.Services
{
    public class TokenGenerationService
    {
        private const int secondsBeforeStartingService = 10; //10 seconds
        private const int secondsBeforeRetrying = 30; //30 seconds
        private const uint maxRetries = 10;
        private const int hoursBetweenUpdates = 2; //2 hours

        private readonly ILogger<TokenGenerationService> logger;
        private readonly AppEventHub appEventHub;
        private readonly LocalUsersRepository localUsersRepository;
        private readonly UserState userState;

        private uint retries;

        public TokenGenerationService(ILogger<TokenGenerationService> logger, AppEventHub appEventHub, LocalUsersRepository localUsersRepository, UserState userState)
        {
            this.logger = logger;
            this.appEventHub = appEventHub;
            this.localUsersRepository = localUsersRepository;
            this.userState = userState;
        }

        /// <summary>
        /// Returns at once and discards the loop's task, so callers cannot await it or see its
        /// exceptions. Cancelling while any Task.Delay is pending throws out of the lambda and ends
        /// the loop.
        /// </summary>
        public void Start(CancellationToken cancellationToken)
        {
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(secondsBeforeStartingService), cancellationToken);
                logger.LogInformation($"[TOKEN_GENERATION_SERVICE] Starting Token Generation Service.");
                while (!cancellationToken.IsCancellationRequested)
                {
                    User? user = userState.User;
                    if (user == null)
                    {
                        logger.LogInformation($"[TOKEN_GENERATION_SERVICE] User is not logged in. Waiting {secondsBeforeRetrying} seconds before retrying. (This shouldn't happen)");
                        await Task.Delay(TimeSpan.FromSeconds(secondsBeforeRetrying), cancellationToken);
                        continue;
                    }

                    try
                    {
                        logger.LogInformation($"[TOKEN_GENERATION_SERVICE] Trying to request a new Token...");

                        NewTokenResponse response = await RestApiService.TryRequestNewToken(user.Username, user.Token);

                        user.Token = response.Token;
                        user.TokenExpiryDate = response.Expiry;

                        logger.LogInformation($"[TOKEN_GENERATION_SERVICE] New Token generated successfully.");

                        // The new token is already on the in-memory user, so if SaveUser throws,
                        // the session keeps the new token while the stored copy keeps the old one,
                        // and the generic catch retries after 30 seconds.
                        await localUsersRepository.SaveUser(user);
                    }
                    catch (UserNotAuthorizedException ex)
                    {
                        // With maxRetries at 10, failures 1 to 9 each wait 30 seconds, about four
                        // and a half minutes in all, and the tenth in a row logs out. Other
                        // exceptions never advance this count.
                        retries++;
                        if (retries >= maxRetries)
                        {
                            retries = 0;
                            logger.LogError(ex, $"[TOKEN_GENERATION_SERVICE] {ex.Message} - Logging out");
                            _ = appEventHub.Events.Writer.TryWrite(new CancelUserSensitiveServicesEvent());
                            break;
                        }

                        logger.LogError(ex, $"[TOKEN_GENERATION_SERVICE] {ex.Message}");
                        await Task.Delay(TimeSpan.FromSeconds(secondsBeforeRetrying), cancellationToken);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, $"[TOKEN_GENERATION_SERVICE] {ex.Message}");

                        await Task.Delay(TimeSpan.FromSeconds(secondsBeforeRetrying), cancellationToken);

                        continue;
                    }

                    // Reached only after a successful save, so the authorization failure count
                    // restarts from zero.
                    retries = 0;
                    await Task.Delay(TimeSpan.FromHours(hoursBetweenUpdates), cancellationToken);
                }
            }, cancellationToken);
        }
    }
}
