using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulAppMaui.ViewModels;

public partial class ApplicationSettingsViewModel : BaseViewModel
{
    private const string pageTitle = "Application Settings";

    [ObservableProperty]
    MeasurementUnits defaultMeasurementUnit;

    [ObservableProperty]
    bool darkMode;

    [ObservableProperty]
    bool alertSounds;

    /// <summary>
    /// Backing field for GuardAreaLineDistance, which has a hand-written setter.
    /// </summary>
    double guardAreaLineDistance;

    /// <summary>
    /// True while stored values are loaded, so the change handlers skip writing them straight back.
    /// </summary>
    bool updatingInCode;

    readonly LocalUserSettingsRepository localUserSettingsRepository;

    public ApplicationSettingsViewModel(LocalUserSettingsRepository localUserSettingsRepository, DataStreamReaderManager dataStreamReaderManager, AppEventHub appEventHub, UserState userState) : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
    {
        this.localUserSettingsRepository = localUserSettingsRepository;
        // Settings are per user and project, so they are reloaded after login or project changes.
        appEventHub.Subscribe<LoggedInStatusChangedEvent>((e) => HandleUserOrProjectChangedEvent());
        appEventHub.Subscribe<ClientProjectStateChanged>((e) => HandleUserOrProjectChangedEvent());
        HandleUserOrProjectChangedEvent();
    }

    public double GuardAreaLineDistance { get => guardAreaLineDistance;
        // Kept to one decimal, e.g. 3.27 is stored as 3.3.
        set => SetProperty(ref guardAreaLineDistance, Math.Round(value, 1)); }

    void HandleUserOrProjectChangedEvent()
    {
        updatingInCode = true;
        GuardAreaLineDistance = localUserSettingsRepository.GetGuardAreaLineDistance();
        DarkMode = localUserSettingsRepository.GetDarkMode();
        AlertSounds = localUserSettingsRepository.GetAlertSounds();
        DefaultMeasurementUnit = localUserSettingsRepository.GetDefaultMeasurementUnit();
        updatingInCode = false;
    }


    /// <summary>
    /// The distance is saved only through this command, never from the property setter.
    /// </summary>
    [RelayCommand]
    public void GuardAreaDistanceChanged()
    {
        if (updatingInCode)
        {
            return;
        }
        // Fire-and-forget: the UI does not wait for the save, and a failure is not reported here.
        _ = Task.Run(async () =>
        {
            await localUserSettingsRepository.SaveGuardAreaLineDistance(guardAreaLineDistance);
        });
    }

    partial void OnDefaultMeasurementUnitChanged(MeasurementUnits value)
    {
        if (updatingInCode)
        {
            return;
        }
        _ = Task.Run(async () =>
        {
            await localUserSettingsRepository.SaveDefaultMeasurementUnit(value);
        });
    }

    partial void OnDarkModeChanged(bool value)
    {
        // The theme changes at once, without waiting for the save, and also when a reload sets
        // the value. Reloads come on the event hub's thread, so it is set on the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (Application.Current != null)
            {
                Application.Current.UserAppTheme = (value ? AppTheme.Dark : AppTheme.Light);
            }
        });
        if (updatingInCode)
        {
            return;
        }
        _ = Task.Run(async () =>
        {
            await localUserSettingsRepository.SaveDarkMode(value);
        });
    }

    partial void OnAlertSoundsChanged(bool value)
    {
        if (updatingInCode)
        {
            return;
        }
        _ = Task.Run(async () =>
        {
            await localUserSettingsRepository.SaveAlertSounds(value);
        });
    }
}
