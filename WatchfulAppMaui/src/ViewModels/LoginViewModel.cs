/*
 * Backs the login page: the username, password and MMSI entries are observable properties, Login
 * validates the MMSI, signs in through RestApiService and hands the resulting User to
 * UsersController, and each outcome is reported in an alert on the main page. The username and
 * MMSI fields are filled from the shared UserState at construction and again whenever a
 * LoggedInStatusChangedEvent arrives on the AppEventHub, so they follow logins made elsewhere.
 * Logout clears the fields itself once the controller has logged out.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulCore.Users;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulAppMaui.ViewModels;

public partial class LoginViewModel : BaseViewModel
{
    private const string pageTitle = "Login Page";
    private readonly UsersController usersController;
    private readonly ILogger<LoginViewModel> logger;

    public LoginViewModel(
        UsersController usersController,
        UserState userState,
        ILogger<LoginViewModel> logger,
        DataStreamReaderManager dataStreamReaderManager,
        AppEventHub appEventHub) : base(userState:userState, dataStreamReaderManager:dataStreamReaderManager, appEventHub:appEventHub, title:pageTitle)
    {
        this.usersController = usersController;
        this.logger = logger;
        AssignUserState(userState);
        appEventHub.Subscribe<LoggedInStatusChangedEvent>(e =>
        {
            // The hub hands the handler the base event type, so it is cast to reach the new
            // UserState.
            AssignUserState(((LoggedInStatusChangedEvent)e).UserState);
        });
    }

    /// <summary>
    /// Fields are copied only when a user is present; a null User leaves them unchanged, which is
    /// why Logout clears them explicitly.
    /// </summary>
    private void AssignUserState(UserState userState)
    {
        if (userState.User is not null)
        {
            Mmsi = userState.User.OwnVesselMmsi.ToString();
            Username = userState.User.Username;
        }
    }

    [ObservableProperty]
    string username = "";

    [ObservableProperty]
    string password = "";

    [ObservableProperty]
    string mmsi = "";

    [RelayCommand]
    public async Task Login()
    {
        try
        {
            // An unparsable MMSI stops here, before any network call is made.
            if (!ValidationsHelper.TryParseMmsi(Mmsi, out uint parsedMmsi))
            {
                // The alert task is discarded, so the command completes without waiting for the
                // user to dismiss it.
                _ = Application.Current?.MainPage?.DisplayAlert("Error", "Please enter a valid MMSI", "Ok");
                return;
            }
            var signInResponse = await RestApiService.TrySignIn(Username, Password, parsedMmsi);
            var user = new User(signInResponse);
            await usersController.Login(user);
            _ = Application.Current?.MainPage?.DisplayAlert("Success", $"You have successfully logged in.", "Ok");
        }
        catch (ArgumentException ex)
        {
            // ArgumentException messages are shown to the user verbatim, while any other exception
            // below gets a generic message and is only logged in detail.
            logger.LogError(ex, ex.Message);
            _ = Application.Current?.MainPage?.DisplayAlert("Error", $"{ex.Message}", "Ok");
            return;
        }
        catch (Exception e)
        {
            logger.LogError(e, e.Message);
            _ = Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to login. Please try again.", "OK");
            return;
        }
    }

    [RelayCommand]
    public async Task Logout()
    {
        try
        {
            await usersController.Logout();
            Username = string.Empty;
            Password = string.Empty;
            Mmsi = null;
            _ = Application.Current?.MainPage?.DisplayAlert("Logging out:", "Logged out successfully.", "OK");
        }
        catch (Exception e)
        {
            logger.LogError(e, e.Message);
            _ = Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to logout. Please try again.", "OK");
            return;
        }
    }


    [RelayCommand]
    public async Task GoToProjectPage()
    {
        // The leading "///" makes this an absolute Shell route, replacing the navigation stack
        // rather than pushing onto it.
        await Shell.Current.GoToAsync($"///projectPage");
    }
}
