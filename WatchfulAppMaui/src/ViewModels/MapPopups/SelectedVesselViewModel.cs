/*
 * Backs the map popup for one selected vessel: TrySetSelected(entity) stores the vessel, retitles
 * the popup with its name and copies its CPA, guard-area, active-area, alarm and motion values
 * into bindable text properties. LogVessel then asks, through the app event hub, for the popup to
 * reopen in logged-vessel edit mode with that vessel, and OpenInMarineTrafic opens the vessel's
 * MMSI page in the system browser. Both commands do nothing until a vessel is selected, and
 * selecting by coordinates is not supported.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulModels;
using WatchfulModels.CPA;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulAppMaui.ViewModels.MapPopups;

public partial class SelectedVesselViewModel : MapPopupViewModel
{
    /// <summary>
    /// Initial popup title passed to the base constructor; it is replaced by the vessel name once a
    /// vessel is selected.
    /// </summary>
    private const string headerTitle = "Logging Vessel";

    [ObservableProperty]
    string name = "";

    [ObservableProperty]
    uint mmsi;

    [ObservableProperty]
    string cpa = "";

    [ObservableProperty]
    string tcpa = "";

    [ObservableProperty]
    string projectAreaCpa = "";

    [ObservableProperty]
    string projectAreaTcpa = "";

    [ObservableProperty]
    string distanceToActiveArea = "";

    [ObservableProperty]
    string bearingToActiveArea = "";

    [ObservableProperty]
    int alarmState;

    [ObservableProperty]
    string dateAndTime = "";

    [ObservableProperty]
    string courseOverGround = "";

    [ObservableProperty]
    string speedOverGround = "";

    /// <summary>
    /// Date and Time take the local clock when the view model is built, not the vessel's timestamp,
    /// and AssignFields never updates them.
    /// </summary>
    [ObservableProperty]
    DateOnly date = DateOnly.FromDateTime(DateTime.Now);

    [ObservableProperty]
    TimeOnly time = TimeOnly.FromDateTime(DateTime.Now);

    [ObservableProperty]
    Vessel selectedItem;

    public SelectedVesselViewModel(AppEventHub appEventHub) : base(appEventHub, headerTitle)
    {

    }

    [RelayCommand]
    public async Task LogVessel()
    {
        if (SelectedItem is not null)
        {
            // The mode change is sent as a request on the hub's event channel rather than applied
            // here.
            await eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(MapPopupMode.EditLoggedVessel, SelectedItem));
        }
    }

    [RelayCommand]
    public async Task OpenInMarineTrafic()
    {
        try
        {
            if (SelectedItem is null) { return; }

            Uri uri = new($"https://www.marinetraffic.com/en/ais/details/ships/{SelectedItem.MMSI}");
            _ = await Microsoft.Maui.ApplicationModel.Browser.Default.OpenAsync(uri, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception e)
        {
            // With no main page, the error is swallowed and nothing is shown.
            if (Application.Current?.MainPage is not null)
            {
                await Application.Current.MainPage.DisplayAlert("Error", e.Message, "Ok");
            }
        }
    }

    void AssignFields(Vessel vessel)
    {
        Mmsi = vessel.MMSI;
        Name = vessel.Name;
        Cpa = vessel.VesselCPA.DCPAToString();
        Tcpa = vessel.VesselCPA.TCPAToString();
        ProjectAreaCpa = vessel.GuardAreaCPA.DCPAToString();
        ProjectAreaTcpa = vessel.GuardAreaCPA.TCPAToString();
        DistanceToActiveArea = vessel.ActiveAreaDistanceBearing.DistanceToString();
        BearingToActiveArea = vessel.ActiveAreaDistanceBearing.BearingToString();
        AlarmState = vessel.AlarmState;
        DateAndTime = vessel.DateTime.ToString();
        CourseOverGround = vessel.CourseOverGround.ToString();
        SpeedOverGround = vessel.SpeedOverGround.ToString();
    }

    public override void TrySetSelected(double latitude, double longitude)
    {
        throw new NotSupportedException();
    }

    public override void TrySetSelected(IMapEntity entity)
    {
        // A non-Vessel entity throws InvalidCastException here, while a null entity passes the
        // cast but fails when its Name is read on the next line.
        SelectedItem = (Vessel)entity;
        HeaderTitle = ((Vessel)entity).Name;
        AssignFields(SelectedItem);
    }
}
