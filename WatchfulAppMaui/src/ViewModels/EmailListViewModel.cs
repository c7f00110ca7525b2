/*
 * Manages stored email addresses. Address, Description and the two list flags are the bound inputs
 * for a new entry, and EmailAddressCollection mirrors the local repository. The constructor loads
 * the list and then resets the inputs. Add validates the address and tries an insert and then an
 * update, and Remove deletes by address. After any repository call that does not throw, the whole
 * collection is reloaded; exceptions are shown in an alert and logged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulAppMaui.ViewModels;

public partial class EmailListViewModel : BaseViewModel
{
    /// <summary>
    /// Never replaced, only cleared and refilled, so bindings keep the same instance.
    /// </summary>
    public ObservableCollection<EmailAddress> EmailAddressCollection { get; private set; } = new ObservableCollection<EmailAddress>();

    [ObservableProperty]
    private string address = "";

    [ObservableProperty]
    private string description = "";

    [ObservableProperty]
    private bool mainEmailList;

    [ObservableProperty]
    private bool secondaryEmailList;

    const string pageTitle = "Email List Page";

    readonly ILogger logger;
    readonly LocalEmailAddressRepository localEmailAddressRepository;

    public EmailListViewModel(ILogger<EmailListViewModel> logger
        , DataStreamReaderManager dataStreamReaderManager
        , LocalEmailAddressRepository localEmailAddressRepository
        , AppEventHub appEventHub
        , UserState userState) : base(userState
            , dataStreamReaderManager
            , appEventHub
            , "Email List Page")
    {
        this.logger = logger;
        this.localEmailAddressRepository = localEmailAddressRepository;

        FetchEmailList();
        Reset();
    }

    private void FetchEmailList()
    {
        // Clearing and refilling from GetAll makes the view match the repository contents,
        // including entries changed by an update.
        EmailAddressCollection.Clear();
        foreach (var emailAddress in localEmailAddressRepository.GetAll())
        {
            EmailAddressCollection.Add(emailAddress);
        }
    }

    [RelayCommand]
    public void Add()
    {
        try
        {
            // An invalid format shows an alert and returns before any repository call, leaving the
            // typed inputs in place for correction.
            if (ValidationsHelper.IsEmailValid(Address) == false)
            {
                // The task returned by DisplayAlert is not awaited, so Add continues without
                // waiting for the alert to close.
                Application.Current?.MainPage?.DisplayAlert("Error", "Email format is incorrect.", "Ok");
                return;
            }

            var newAddress = new EmailAddress(Address, Description, MainEmailList, SecondaryEmailList);

            // When TryAdd returns false, the same entry goes to TryUpdate, so resubmitting an
            // existing address can overwrite its description and flags.
            if (localEmailAddressRepository.TryAdd(newAddress))
            {
                Application.Current?.MainPage?.DisplayAlert("Success", "Added email address.", "Ok");
                Reset();
            }
            else if (localEmailAddressRepository.TryUpdate(newAddress))
            {
                Application.Current?.MainPage?.DisplayAlert("Success", "Updated email address.", "Ok");
                Reset();
            }
            else
            {
                // When both calls fail, the inputs are not reset.
                Application.Current?.MainPage?.DisplayAlert("Error", "Could not add or update email address.", "Ok");
            }

            // Runs after all three outcomes above, including failure.
            FetchEmailList();
        }
        catch (Exception ex)
        {
            Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
            logger.LogError(ex, ex.Message);
        }
    }

    [RelayCommand]
    public void Remove(EmailAddress emailAddress)
    {
        try
        {
            // Deletes by the Address string rather than by the object passed in.
            localEmailAddressRepository.Delete(emailAddress.Address);

            FetchEmailList();
        }
        catch (Exception ex)
        {
            Application.Current?.MainPage?.DisplayAlert("Error", ex.Message, "Ok");
            logger.LogError(ex, ex.Message);
        }
    }

    /// <summary>
    /// Defaults are empty text with the main list on and the secondary list off. Called after
    /// construction and after each successful add or update.
    /// </summary>
    private void Reset()
    {
        Address = "";
        Description = "";
        MainEmailList = true;
        SecondaryEmailList = false;
    }
}
