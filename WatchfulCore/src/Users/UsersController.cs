using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulCore.Cloud;
using WatchfulModels;
using WatchfulModels.Settings;
using WatchfulModels.Extensions;

namespace WatchfulCore.Users
{
    /// <summary>
    /// Handles login and logout. Token generation and sync run under one CancellationTokenSource,
    /// which exists only while they are running.
    /// </summary>
    public class UsersController
    {
        private UserState userState;
        private readonly LocalUsersRepository localUsersRepository;
        private readonly OwnVesselService ownVesselService;
        private readonly LocalUserSettingsRepository localUserSettingsRepository;
        private readonly TokenGenerationService tokenGenerationService;
        private readonly SyncService syncService;
        private readonly ILogger<UsersController> logger;
        private readonly IConfiguration configuration;
        private readonly AppEventHub appEventHub;
        private IClientProjectService clientProjectService;
        private CancellationTokenSource TokenSource;

        public UsersController(UserState userState,
                               LocalUsersRepository localUsersRepository,    
                               OwnVesselService ownVesselService,
                               LocalUserSettingsRepository localUserSettingsRepository,
                               TokenGenerationService tokenGenerationService,
                               SyncService syncService,
                               ILogger<UsersController> logger,
                               IConfiguration configuration,
                               AppEventHub appEventHub,
                               IClientProjectService clientProjectService
                               )
        {
            this.userState = userState;
            this.localUsersRepository = localUsersRepository;
            this.ownVesselService = ownVesselService;
            this.localUserSettingsRepository = localUserSettingsRepository;
            this.tokenGenerationService = tokenGenerationService;
            this.syncService = syncService;
            this.logger = logger;
            this.configuration = configuration;
            this.appEventHub = appEventHub;
            this.clientProjectService = clientProjectService;

            // Lets other components stop the token and sync services without logging the user out.
            appEventHub.Subscribe<CancelUserSensitiveServicesEvent>(e =>
            {
                this.CancelUserSensitiveServices();
            });
        }

        /// <summary>
        /// Logs in the last user automatically, unless that user logged out manually.
        /// </summary>
        public async Task Start()
        {
            User? user = await this.localUsersRepository.GetLastLoggedInUserAsync();

            if (user == null)
            {
                 logger.LogInformation("No users found");
                return;
            }
            if (user.LoggedOutManually == true)
            {
                logger.LogInformation("User logged out manually");
                return;
            }
            user.LoggedOutManually = false;
            await this.Login(user);
        }

        /// <summary>
        /// The order matters. Saving first yields the Id used for the project state, and settings
        /// reach configuration before services start. The event comes last, so listeners see
        /// userState.User set.
        /// </summary>
        public async Task Login(User user)
        {
            user = localUsersRepository.SaveAndReturnUser(user);
            await ChangeClientProjectState(user.Id);
            await this.GetUserSettings(user);
            this.userState.User = user;
            this.ownVesselService.Start(user.OwnVesselMmsi);
            this.StartUserSensitiveServices();
            await this.appEventHub.Events.Writer.WriteAsync(new LoggedInStatusChangedEvent(this.userState));
        }

        private async Task GetUserSettings(User user)
        {
            user.UserSettings = await this.localUserSettingsRepository.GetUserSettings(user);
            foreach (KeyValueSetting setting in user.UserSettings)
            {
                // Stored user settings overwrite configuration values with the same key.
                configuration[setting.Key] = setting.Value;
            }
            configuration.GetBool("ProjectAreasDownloadSuccessful");
        }

        private async Task ChangeClientProjectState(int userId)
        {
            await clientProjectService.SetUser(userId);
            if(clientProjectService.ClientProjectUser != null)
            {
                appEventHub.Events.Writer.TryWrite(new ClientProjectStateChanged(clientProjectService.ClientProjectUser));
            }
        }

        public async Task Logout()
        {
            // Logout acts whether or not the services still run, since the hub event may already
            // have cancelled them.
            if (this.userState.User != null)
            {
                // Persisting this flag stops Start from logging this user in automatically next
                // time.
                this.userState.User.LoggedOutManually = true;
                await this.localUsersRepository.SaveUser(this.userState.User);
                this.ownVesselService.Stop();
                this.CancelUserSensitiveServices();
                this.userState.User = null;
                clientProjectService.ClientProjectUser = null;
                await this.appEventHub.Events.Writer.WriteAsync(new LoggedInStatusChangedEvent(this.userState));
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Cancel comes before Dispose so both services observe the
        /// cancellation, and clearing the field allows a later restart.
        /// </summary>
        public void CancelUserSensitiveServices()
        {
            if (this.TokenSource != null)
            {
                this.TokenSource.Cancel();
                this.TokenSource.Dispose();
                this.TokenSource = null; 
                logger.LogInformation("Stopping TokenGenerationService and SyncService.");
            }
        }

        public void StartUserSensitiveServices()
        {
            // A second call while services run starts nothing. Both services share one token, so
            // one Cancel stops both.
            if (this.TokenSource == null)
            {
                this.TokenSource = new CancellationTokenSource();
                this.tokenGenerationService.Start(this.TokenSource.Token);
                this.syncService.Start(this.TokenSource.Token);
                logger.LogInformation("Starting TokenGenerationService and SyncServices.");
            }
        }
    }
}
