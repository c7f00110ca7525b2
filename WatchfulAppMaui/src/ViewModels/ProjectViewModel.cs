/*
 * Drives a page where a logged-in user picks a client, then one of its projects, then an active
 * area of that project, and keeps the shared client project user in step. Login events and the
 * constructor call ChangeFormState, which loads clients from the REST API or falls back to the
 * locally saved client. Selecting a client loads its linked projects, and selecting a project
 * loads its areas and per-type counts. The toolkit-generated On...Changed handlers persist each
 * choice locally and publish a ClientProjectStateChanged event. The updatingInCode flag marks
 * selections restored from saved state, so the handlers reload instead of re-saving and
 * re-downloading; AssignLocalProjectAreas clears it at the end of that chain.
 */
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Swordfish.NET.Collections;
using System.Collections.ObjectModel;
using WatchfulCloudPostgresDatabase.Repositories;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.ProjectAreas;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Api;
using WatchfulModels.Exceptions;
using WatchfulModels.ProjectAreas;

namespace WatchfulAppMaui.ViewModels
{
    public partial class ProjectViewModel : BaseViewModel
    {
        const string pageTitle = "Project Page";
        /// <summary>
        /// Client picker items keyed by client id with the name as value, filled by
        /// EnableClientSelection or LoadLocalClient.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> ClientCollection { get; } = new();
        public ObservableCollection<KeyValuePair<int, string>> ProjectCollection { get; } = new();
        public ObservableCollection<IActivatableArea> ActivatableAreas { get; } = new();
        /// <summary>
        /// True while the code itself sets SelectedClient or SelectedProject to restore the saved
        /// choice. The change handlers then skip saving and only reload, and EnableProjectSelection
        /// reselects the saved project.
        /// </summary>
        private bool updatingInCode = false;
        [ObservableProperty]
        private KeyValuePair<int, string>? selectedClient;
        [ObservableProperty]
        private KeyValuePair<int, string>? selectedProject;
        [ObservableProperty]
        private IActivatableArea? activeArea;
        [ObservableProperty]
        private bool clientSelectionEnabled;
        [ObservableProperty]
        private bool projectSelectionEnabled;
        [ObservableProperty]
        private bool activeAreaSelectionEnabled;
        [ObservableProperty]
        private bool retryButtonEnabled;
        /// <summary>
        /// Per-type area counts of the current project, all set in AssignLocalProjectAreas;
        /// TotalCount is their sum.
        /// </summary>
        [ObservableProperty]
        int guardAreasCount;
        [ObservableProperty]
        int boundaryAreasCount;
        [ObservableProperty]
        int surveyLinesCount;
        [ObservableProperty]
        int projectPointsCount;
        [ObservableProperty]
        int totalCount;
        /// <summary>
        /// Set true only once AssignLocalProjectAreas completes; every client or project change
        /// resets it to false first.
        /// </summary>
        [ObservableProperty]
        private bool isClientAndProjectSelected;
        private readonly IClientProjectService clientProjectService;
        private readonly LocalClientsRepository localClientsRepository;
        private readonly LocalProjectsRepository localProjectsRepository;
        private readonly ProjectsRepository projectsRepository;
        private readonly ProjectAreasService projectAreasService;
        private readonly LocalClientProjectUsersRepository localClientProjectUsersRepository;
        private readonly ILogger<ProjectViewModel> logger;
        public ProjectViewModel(IClientProjectService clientProjectService, UserState userState, DataStreamReaderManager dataStreamReaderManager, LocalClientsRepository localClientsRepository, LocalProjectsRepository localProjectsRepository, 
            ProjectsRepository projectsRepository, ProjectAreasService projectAreasService, LocalClientProjectUsersRepository localClientProjectUsersRepository, 
            ILogger<ProjectViewModel> logger, AppEventHub appEventHub) : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
        {
            this.clientProjectService = clientProjectService;
            this.localClientsRepository = localClientsRepository;
            this.localProjectsRepository = localProjectsRepository;
            this.projectsRepository = projectsRepository;
            this.projectAreasService = projectAreasService;
            this.localClientProjectUsersRepository = localClientProjectUsersRepository;
            this.logger = logger;

            // The hub hands over the base event type, so the handler casts back, and the work is
            // posted to the main thread because it touches bound properties.
            appEventHub.Subscribe<LoggedInStatusChangedEvent>((e) => 
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    HandleLoggedInStatusEvent(((LoggedInStatusChangedEvent)e).UserState.IsLoggedIn);
                });
            });
            ChangeFormState(userState.IsLoggedIn);
        }

        /// <summary>
        /// Acts only on the main thread, which holds on the constructor's path because that path
        /// posts here through BeginInvokeOnMainThread.
        /// </summary>
        private void HandleLoggedInStatusEvent(bool isLoggedIn)
        {
            if (MainThread.IsMainThread)
            {
                ChangeFormState(isLoggedIn);
            }
        }

        private void ChangeFormState(bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                EnableClientSelection();
            }
            else
            {
                ClientCollection.Clear();
                ProjectCollection.Clear();
                // The collections are cleared first so the null-client handler sees an empty
                // ClientCollection and disables the picker. That handler also clears client and
                // project on the shared user and saves it.
                SelectedClient = null;
                SelectedProject = null;
                ClientSelectionEnabled = false;
                ProjectSelectionEnabled = false;
            }
        }


        /// <summary>
        /// Fetches the user's clients and restores the previously saved client if it is still
        /// offered. An empty list or any failure falls back to LoadLocalClient.
        /// </summary>
        private async Task EnableClientSelection()
        {
            ClientCollection.Clear();
            var user = userState.User;

            if (user is not null)
            {
                try
                {
                    RetryButtonEnabled = false;
                    IsClientAndProjectSelected = false;
                    // An ArgumentException from this call has its own message shown to the user,
                    // while any other exception gets a generic text.
                    var clients = await RestApiService.GetApiClientsAsync(user.Token, user.OwnVesselMmsi);

                    if (clients.Count == 0)
                    {
                        LoadLocalClient();
                    }
                    else
                    {
                        ClientSelectionEnabled = true;

                        foreach (ApiClient client in clients)
                        {
                            ClientCollection.Add(new KeyValuePair<int, string>(client.Id, client.Name));
                        }

                        var localClient = clientProjectService.ClientProjectUser?.Client;

                        if (localClient is not null)
                        {
                            // Set before assigning SelectedClient so the change handler treats
                            // this as a restore: no re-save, and the saved project is reselected.
                            updatingInCode = true;

                            // The cast to the nullable type makes FirstOrDefault return null on no
                            // match, instead of a default pair with key 0.
                            var localCLient = ClientCollection.Where(c => c.Key == localClient.Id).
                                                                Cast<KeyValuePair<int, string>?>().FirstOrDefault();

                            if (localCLient is not null)
                            {
                                SelectedClient = localCLient;
                            }
                            else
                            {
                                // Cleared first so the reset runs the handler's null branch, which
                                // clears and saves the shared client project user.
                                updatingInCode = false;
                                SelectedClient = null;
                                Application.Current?.MainPage?.DisplayAlert("Error", "Previous selected Client no longer exists, please choose a new one", "Ok");
                            }
                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    logger.LogError(ex, ex.Message);
                    Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
                    LoadLocalClient();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, ex.Message);
                    Application.Current?.MainPage?.DisplayAlert("Error", "Unable to fetch Clients.", "Ok");
                    LoadLocalClient();
                }
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "You must be logged in to perform this action.", "OK");
            }
        }

        /// <summary>
        /// Offline fallback: disables the picker, enables Retry and offers only the saved client,
        /// selected as a restore.
        /// </summary>
        private void LoadLocalClient()
        {
            ClientSelectionEnabled = false;
            RetryButtonEnabled = true;
            var client = clientProjectService.ClientProjectUser?.Client;
            if (client is not null)
            {
                ClientCollection.Add(new KeyValuePair<int, string>(client.Id, client.Name));
                updatingInCode = true;
                SelectedClient = ClientCollection.First();
            }
            else
            {
                Application.Current?.MainPage?.DisplayAlert("Error", "No clients found. Please try again.", "Ok");
            }
        }

        /// <summary>
        /// Bound to the Retry button, which LoadLocalClient enables after an empty or failed fetch.
        /// </summary>
        [RelayCommand]
        public async Task Retry()
        {
            await EnableClientSelection();
        }

        /// <summary>
        /// Downloads the areas again and rebuilds the area list and counts. A failure is logged and
        /// reported, and the selection stays as it was.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            try
            {
                await projectAreasService.DownloadProjectAreas(clientProjectService).ConfigureAwait(true);
                await AssignLocalProjectAreas();
                Application.Current?.MainPage?.DisplayAlert("Success", "Project content refreshed. Please reselect the active area.", "Ok");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "An error as occurred. Please try again.", "Ok");
            }
        }

        /// <summary>
        /// Stores a user-picked client locally and points the shared client project user at it,
        /// clearing the project of the old client. The event goes out before the save runs.
        /// </summary>
        private async Task AssignNewClient(KeyValuePair<int, string> selectedCLient)
        {
            var newClient = await localClientsRepository.SaveAndReturnEntityAsync(new Client
            {
                Id = selectedCLient.Key,
                Name = selectedCLient.Value
            });

            var clientProjectUser = clientProjectService.ClientProjectUser;

            if (clientProjectUser is not null)
            {
                clientProjectUser.ClientId = newClient.Id;
                clientProjectUser.Client = newClient;
                clientProjectUser.ProjectId = default;
                clientProjectUser.Project = default;

                appEventHub.Events.Writer.TryWrite(new ClientProjectStateChanged(clientProjectUser));

                await localClientProjectUsersRepository.Save(clientProjectUser);
            }
        }

        /// <summary>
        /// Loads the projects linked to the selected client from the cloud repository. No projects,
        /// or an error, falls back to LoadLocalProject.
        /// </summary>
        private async Task EnableProjectSelection()
        {
            // The picked client: AssignNewClient, which is not awaited, stores it in the client
            // project user only after its own save.
            var client = SelectedClient;

            if (client is not null)
            {
                try
                {
                    var projects = await projectsRepository.GetClientLinkedProjects(client.Value.Key);

                    if (projects.Count == 0)
                    {
                        LoadLocalProject();
                        return;
                    }

                    ProjectSelectionEnabled = true;
                    foreach (var project in projects)
                    {
                        ProjectCollection.Add(new KeyValuePair<int, string>(project.Id, project.Name));
                    }


                    // Only a restore reselects a project; a client the user picked leaves the
                    // project unselected.
                    if (updatingInCode)
                    {
                        var localProject = clientProjectService.ClientProjectUser?.Project;
                        if (localProject is not null)
                        {
                            var tmpProject = ProjectCollection.Where(c => c.Key == localProject.Id).Cast<KeyValuePair<int, string>?>().FirstOrDefault();

                            if (tmpProject is not null)
                            {
                                // This assignment runs OnSelectedProjectChanged while the flag is
                                // still true, so the areas load from local data without a
                                // download.
                                SelectedProject = tmpProject;
                            }
                            else
                            {
                                updatingInCode = false;
                                SelectedProject = null;
                            }
                        }
                        // Cleared so later picks count as user selections, even when the saved
                        // project is no longer listed.
                        updatingInCode = false;
                    }
                }
                catch (Exception ex)
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
                    LoadLocalProject();
                }
            }
        }

        /// <summary>
        /// Offers only the saved project, whichever client is selected, and loads its local areas
        /// with the picker disabled.
        /// </summary>
        private void LoadLocalProject()
        {
            ProjectSelectionEnabled = false;
            var project = clientProjectService.ClientProjectUser?.Project;
            if (project is not null)
            {
                ProjectCollection.Add(new KeyValuePair<int, string>(project.Id, project.Name));
                SelectedProject = ProjectCollection.First();
                AssignLocalProjectAreas();
            }
            else
            {
                updatingInCode = false;
                Application.Current?.MainPage?.DisplayAlert("Error", "No projects found. Please try again.", "Ok");
            }
        }

        /// <summary>
        /// Persists a user-picked project on the shared client project user, then downloads its
        /// areas. A failed download is only reported, and the stored areas are loaded either way.
        /// </summary>
        private async Task AssignNewProject(KeyValuePair<int, string> selectedProject)
        {
            var newProject = await localProjectsRepository.SaveAndReturnEntityAsync(new Project
            {
                Id = selectedProject.Key,
                Name = selectedProject.Value
            });

            // The null-forgiving access relies on OnSelectedProjectChanged having returned early
            // when ClientProjectUser is null.
            clientProjectService.ClientProjectUser!.ProjectId = newProject.Id;
            clientProjectService.ClientProjectUser.Project = newProject;

            await localClientProjectUsersRepository.Save(clientProjectService.ClientProjectUser);
            try
            {
                await projectAreasService.DownloadProjectAreas(clientProjectService).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Unable to download new project areas.", "OK");
            }
            await AssignLocalProjectAreas();
        }

        /// <summary>
        /// Rebuilds ActivatableAreas and the counts for the saved project, activates one area,
        /// publishes the state and marks the selection complete. Does nothing when no project is
        /// saved.
        /// </summary>
        private async Task AssignLocalProjectAreas()
        {
            var project = clientProjectService.ClientProjectUser?.Project;
            if (project is not null)
            {
                ActivatableAreas.Clear();

                var areaList = await projectAreasService.AssignLocalProjectAreas(project);

                if (areaList.Count > 0)
                {
                    areaList.ForEach(ActivatableAreas.Add);
                    // Prefers the area already flagged active; otherwise the first one is used.
                    var activeArea = areaList.FirstOrDefault(x => x.IsActiveArea) ?? areaList.First();
                    ActiveArea = activeArea;

                    // Called directly so an area is activated during a restore too, when
                    // OnActiveAreaChanged skips it.
                    ChangeActiveArea(activeArea);
                }
                else
                {
                    // With no areas, nothing can be active, so the saved active area is cleared.
                    clientProjectService.ClientProjectUser!.ActiveArea = default;
                }

                // Example: 2 guard areas, 1 boundary area, 3 survey lines and 0 points give a
                // TotalCount of 6.
                var total = project.GuardAreas.Count + project.BoundaryAreas.Count + project.SurveyLines.Count + project.ProjectPoints.Count;
                GuardAreasCount = project.GuardAreas.Count;
                BoundaryAreasCount = project.BoundaryAreas.Count;
                SurveyLinesCount = project.SurveyLines.Count;
                ProjectPointsCount = project.ProjectPoints.Count;
                TotalCount = total;

                clientProjectService.ClientProjectUser!.Project = project;
                appEventHub.Events.Writer.TryWrite(new ClientProjectStateChanged(clientProjectService.ClientProjectUser));

                IsClientAndProjectSelected = true;
                updatingInCode = false;
            }
        }

        /// <summary>
        /// Activates the area through the service, blocking on each call, with all three pickers
        /// disabled until the shared state is updated.
        /// </summary>
        private void ChangeActiveArea(IActivatableArea value)
        {
            ClientSelectionEnabled = false;
            ProjectSelectionEnabled = false;
            ActiveAreaSelectionEnabled = false;
            var newActiveArea = projectAreasService.SetActiveAreaAsync(value).GetAwaiter().GetResult();
            clientProjectService.ClientProjectUser!.ActiveArea = newActiveArea;
            var updatedProject = clientProjectService.ClientProjectUser.Project;
            // The returned list is discarded; any effect comes through the project object, which
            // is stored back on the shared user.
            projectAreasService.AssignLocalProjectAreas(updatedProject!).GetAwaiter().GetResult();
            clientProjectService.ClientProjectUser.Project = updatedProject;
            ActiveAreaSelectionEnabled = true;
            ProjectSelectionEnabled = true;
            ClientSelectionEnabled = true;
        }

        /// <summary>
        /// Runs after SelectedClient changes. A null client clears project and areas in the UI and
        /// in saved state. Otherwise a user-picked client is saved, then its projects load.
        /// </summary>
        async partial void OnSelectedClientChanged(KeyValuePair<int, string>? value)
        {
            if (clientProjectService.ClientProjectUser is null)
            {
                // Invalid state, should not happen. Just return and hope for the best
                return;
            }

            try
            {
                ActivatableAreas.Clear();
                ProjectCollection.Clear();
                IsClientAndProjectSelected = false;

                if (value is null)
                {
                    ProjectSelectionEnabled = false;

                    // The picker stays enabled while clients are listed, and it is disabled only
                    // when the list is empty, as after logout.
                    if (ClientCollection.Count == 0)
                    { 
                        ClientSelectionEnabled = false;
                    }

                    clientProjectService.ClientProjectUser.Client = null;
                    clientProjectService.ClientProjectUser.Project = null;

                    appEventHub.Events.Writer.TryWrite(new ClientProjectStateChanged(clientProjectService.ClientProjectUser));

                    localClientProjectUsersRepository.Save(clientProjectService.ClientProjectUser);
                }
                else
                {
                    if (!updatingInCode)
                    {
                        var selectedCLient = (KeyValuePair<int, string>)value ;
                        // Awaited so the client is saved and the project reset before projects
                        // load; errors here reach the catch below.
                        await AssignNewClient(selectedCLient);
                    }
                    EnableProjectSelection();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to fetch the project list. Please try again.", "OK");
            }
        }

        /// <summary>
        /// Runs after SelectedProject changes. A user pick saves the project and downloads its
        /// areas, while a restore only loads stored areas.
        /// </summary>
        partial void OnSelectedProjectChanged(KeyValuePair<int, string>? value)
        {
            if (clientProjectService.ClientProjectUser is null)
            {
                // Invalid state, should not happen. Just return and hope for the best
                return;
            }
            try
            {
                ActivatableAreas.Clear();
                IsClientAndProjectSelected = false;
                if (value is null)
                {
                    // Stays enabled while projects are still listed so another can be chosen.
                    if (ProjectCollection.Count == 0)
                    {
                        ProjectSelectionEnabled = false;
                    }
                    var clientProjectUser = clientProjectService.ClientProjectUser;
                    if (clientProjectUser is not null)
                    {
                        // Should always be true
                        clientProjectUser.Project = null;
                        appEventHub.Events.Writer.TryWrite(new ClientProjectStateChanged(clientProjectUser));

                        // Save in model
                        localClientProjectUsersRepository.Save(clientProjectUser);
                    }
                }
                else
                {
                    if (!updatingInCode)
                    {
                        var selectedProject = (KeyValuePair<int, string>)value ;
                        AssignNewProject(selectedProject);
                    }
                    else
                    {
                        AssignLocalProjectAreas();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to fetch the project areas. Please try again.", "OK");
            }
        }

        /// <summary>
        /// Reacts only to an area the user chose, because during restores AssignLocalProjectAreas
        /// activates the area itself.
        /// </summary>
        partial void OnActiveAreaChanged(IActivatableArea? value)
        {
            if (value is not null && !updatingInCode)
            {
                ChangeActiveArea(value);
            }
        }
    }
}
