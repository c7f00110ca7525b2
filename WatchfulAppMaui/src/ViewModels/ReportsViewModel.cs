/*
 * Backs a reports screen that builds a daily progress report (PDF or XML, saved or emailed) and a
 * fishing gear report (a ZIP of PDF, GPX and KML that is saved, or the three files emailed) for
 * the logged-in user and the selected client and project. Each command checks login and the
 * client/project selection, turns the chosen local calendar dates into a UTC window, and gets data
 * from ReportsService or the local repositories. It then passes the result to FileSaver or
 * EmailMaker and shows the outcome in an alert. ReportMap is disposed and rebuilt when the project
 * changes, when the default extent is saved and when DailyProgressReportDateTimeChanged runs. The
 * saved default extent is passed to both daily report generators.
 */
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Nts.Extensions;
using Mapsui.UI;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Geometries;
using WatchfulAppMaui.Services;
using WatchfulCore.Email;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Reports;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulAppMaui.Views;
using WatchfulModels;

namespace WatchfulAppMaui.ViewModels;

public partial class ReportsViewModel : BaseViewModel
{
    private const string pageTitle = "Reports";
    /// <summary>
    /// Every report command waits this long before reading any state, and the wait can be cancelled
    /// through the command's token.
    /// </summary>
    private const double relayCommandDelaySeconds = 0.5;
    [ObservableProperty]
    private bool isFishingGearReportSelected;
    [ObservableProperty]
    private bool isHSEReportSelected;
    /// <summary>
    /// The CommunityToolkit generator turns each [ObservableProperty] field into a public property
    /// that raises change notifications; the daily progress option starts selected.
    /// </summary>
    [ObservableProperty]
    private bool isDailyProgressReportSelected = true;
    [ObservableProperty]
    private DateTime dailyReportDate;
    [ObservableProperty]
    private DateTime fishingGearReportStartDate;
    [ObservableProperty]
    private DateTime fishingGearReportEndDate;
    [ObservableProperty]
    private bool isMapVisible;
    [ObservableProperty]
    private bool isExtentButtonVisible;
    [ObservableProperty]
    private string useExtentButtonText;
    [ObservableProperty]
    private bool includeRemovedFishingGear;
    /// <summary>
    /// Loaded from user settings at construction and on project change, replaced when the user
    /// saves the current view, and passed to the daily report generators.
    /// </summary>
    private MRect defaultExtent;
    private readonly IClientProjectService clientProjectService;
    private readonly OwnVesselService ownVesselService;
    private readonly LocalFishingGearRepository localFishingGearRepository;
    private readonly LocalVesselHistoryRepository localVesselHistoryRepository;
    private readonly LocalWeatherEventsRepository localWeatherEventsRepository;
    private readonly LocalWildlifeRepository localWildlifeRepository;
    private readonly LocalVesselsRepository localVesselsRepository;
    private readonly LocalEmailAddressRepository localEmailAddressRepository;
    private readonly SnapshotMapBuilder snapshotMapBuilder;
    private readonly ReportsService reportService;
    private readonly DailyProgressReportMapBuilder dailyProgressReportMapBuilder;
    private readonly LocalUserSettingsRepository localUserSettingsRepository;
    private readonly ILogger<ReportsViewModel> logger;
    /// <summary>
    /// Filled from the project extent only while it is null, and cleared each time DisposeMap runs.
    /// </summary>
    private MRect? _selectedExtent;

    public ReportsViewModel(
        UserState userState,
        IClientProjectService clientProjectService,
        OwnVesselService ownVesselService,
        DataStreamReaderManager dataStreamReaderManager,
        LocalFishingGearRepository localFishingGearRepository,
        LocalVesselHistoryRepository localVesselHistoryRepository,
        LocalWeatherEventsRepository localWeatherEventsRepository,
        LocalWildlifeRepository localWildlifeRepository,
        LocalVesselsRepository localVesselsRepository,
        LocalEmailAddressRepository localEmailAddressRepository,
        WatchfulCore.EventHubs.AppEvents.AppEventHub appEventHub,
        SnapshotMapBuilder snapshotMapBuilder,
        ReportsService reportService,
        DailyProgressReportMapBuilder dailyProgressReportMapBuilder,
        LocalUserSettingsRepository localUserSettingsRepository,
        ILogger<ReportsViewModel> logger) : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
    {
        this.ownVesselService = ownVesselService;
        this.clientProjectService = clientProjectService;
        this.localFishingGearRepository = localFishingGearRepository;
        this.localVesselHistoryRepository = localVesselHistoryRepository;
        this.localWeatherEventsRepository = localWeatherEventsRepository;
        this.localWildlifeRepository = localWildlifeRepository;
        this.localVesselsRepository = localVesselsRepository;
        this.localEmailAddressRepository = localEmailAddressRepository;
        this.snapshotMapBuilder = snapshotMapBuilder;
        this.reportService = reportService;
        this.dailyProgressReportMapBuilder = dailyProgressReportMapBuilder;
        this.localUserSettingsRepository = localUserSettingsRepository;
        this.logger = logger;
        // The daily report defaults to yesterday, and the fishing gear window defaults to two days
        // ago through yesterday at the same time of day, so the end is after the start and passes
        // the range check.
        DailyReportDate = DateTime.Now.AddDays(-1);
        FishingGearReportEndDate = DateTime.Now.AddDays(-1);
        FishingGearReportStartDate = DateTime.Now.AddDays(-2);

        // A map exists from the start, so the first DisposeMap call always has an instance to
        // unsubscribe from and dispose.
        reportMap = new Map();

        // Any pan or zoom makes the set-as-default-extent button visible.
        reportMap.Navigator.ViewportChanged += Navigator_ViewportChanged;

        defaultExtent = localUserSettingsRepository.GetDefaultExtent();

        // The handler receives the event through its base type and casts it to
        // ClientProjectStateChanged before handling it.
        appEventHub.Subscribe<ClientProjectStateChanged>(async e =>
       {
           await HandleClientProjectStateChangedEvent((ClientProjectStateChanged)e);
       });

        // When the day rolls over, the report dates are shifted so they stay relative to the new
        // day.
        appEventHub.Subscribe<CurrentDayChangedEvent>(e =>
        {
            HandleCurrentDayChangedEvent(((CurrentDayChangedEvent)e).NewDateTime);
        });
    }
    private void Navigator_ViewportChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        IsExtentButtonVisible = true;
    }

    [ObservableProperty]
    private Map reportMap;
    /// <summary>
    /// Assigned from outside this class; it must be set before SetCurrentExtentAsDefaultExtent
    /// runs, because that command reads the viewport through it.
    /// </summary>
    public IMapControl MapControl { get; set; }
    private void HandleCurrentDayChangedEvent(DateTime newDateTime)
    {
        // Uses the same offsets as the constructor, but relative to the day in the event rather
        // than to DateTime.Now.
        DailyReportDate = newDateTime.AddDays(-1);
        FishingGearReportEndDate = newDateTime.AddDays(-1);
        FishingGearReportStartDate = newDateTime.AddDays(-2);
    }
    private async Task HandleClientProjectStateChangedEvent(ClientProjectStateChanged clientProjectStateChanged)
    {
        // An event without a project id leaves the map and the default extent as they are.
        if (clientProjectStateChanged.ClientProjectUser?.ProjectId is null)
        {
            return;
        }
        // The old map is disposed first, then the stored default extent is read again so the new
        // map is built with the current setting.
        DisposeMap();
        defaultExtent = localUserSettingsRepository.GetDefaultExtent();
        ReportMap = await CreateDailyReportMap();
    }
    [RelayCommand]
    public async Task SetCurrentExtentAsDefaultExtent()
    {
        // The extent comes from the control's current viewport, and Copy is applied so the stored
        // extent is a separate object from the one the viewport returns; a null extent ends the
        // command with nothing saved.
        var extent = MapControl.Map.Navigator.Viewport.ToExtent()?.Copy();
        if (extent is null) return;
        defaultExtent = extent;
        // Persisted first, so the setting survives even if rebuilding the map fails afterwards.
        await localUserSettingsRepository.SaveDefaultExtent(defaultExtent);
        IsExtentButtonVisible = false;
        // The map is rebuilt so that it uses the new default extent.
        DisposeMap();
        ReportMap = await CreateDailyReportMap();
    }
    private void DisposeMap()
    {
        // Clearing this makes the next DailyProgressReportDateTimeChanged take the project extent
        // again.
        _selectedExtent = null;
        // The handler is detached before disposal so the old map no longer raises viewport events
        // into this view model.
        ReportMap.Navigator.ViewportChanged -= Navigator_ViewportChanged;
        ReportMap.Dispose();
    }

    [RelayCommand]
    public async Task SaveDailyProgressReport(CancellationToken cancellationToken)
    {
        // The delay sits outside the try block, so a cancellation here ends the command with a
        // cancellation exception instead of showing an error alert.
        await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        var user = userState.User;
        if (user is null)
        {
            var message1 = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            logger.LogError(message1);
            return;
        }
        // With no client/project user all three values are null, and the else branch asks the user
        // to pick a client and project.
        var client = clientProjectService.ClientProjectUser?.Client;
        var project = clientProjectService.ClientProjectUser?.Project;
        var activeArea = clientProjectService.ClientProjectUser?.ActiveArea;
        if (client is not null && project is not null)
        {
            try
            {
                // The window runs from local midnight to 23:59:59 local time on the chosen day,
                // and both ends are converted to UTC. In a UTC+2 zone, for example, the start
                // becomes 22:00 UTC on the previous day and the end becomes 21:59:59 UTC on the
                // chosen day.
                var startTime = new DateOnly(DailyReportDate.Year, DailyReportDate.Month, DailyReportDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
                var start = startTime.ToUniversalTime();
                var endTime = startTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                var end = endTime.ToUniversalTime();
                // The using declaration keeps the report stream open until the save has finished
                // and disposes it when the try block ends.
                using var dailyProgressReportStream = await reportService.GenerateDailyProgressReport(start, end, client.Id, project.Id, user.Token, user.OwnVesselMmsi, user.OwnVesselName, project.Name, IsMapVisible, defaultExtent, activeArea);
                {
                    // The name uses the local DailyReportDate rather than the UTC window, in the
                    // form yyyy_MM_dd_vessel_daily_progress_report.pdf.
                    var fileName = $"{DailyReportDate.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_daily_progress_report.pdf";
                    var result = await FileSaver.Default.SaveAsync(fileName, dailyProgressReportStream, cancellationToken);
                    // EnsureSuccess throws when the save fails or is cancelled, so the catch below
                    // shows the error alert instead of the success alert.
                    result.EnsureSuccess();
                    Application.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}.'", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Any failure in generating or saving the report ends up here; it is logged and
                // the user sees a generic message.
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Not able to save file.Please try again.", "Ok");
            }
        }
        else
        {
            var message1 = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message1);
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
        }
    }
    [RelayCommand]
    public async Task SaveDailyXMLProgressReport(CancellationToken cancellationToken)
    {
        await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        var user = userState.User;
        if (user is null)
        {
            var message1 = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            logger.LogError(message1);
            return;
        }
        var client = clientProjectService.ClientProjectUser?.Client;
        var project = clientProjectService.ClientProjectUser?.Project;
        var activeArea = clientProjectService.ClientProjectUser?.ActiveArea;
        if (client is not null && project is not null)
        {
            try
            {
                var startTime = new DateOnly(DailyReportDate.Year, DailyReportDate.Month, DailyReportDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
                var start = startTime.ToUniversalTime();
                var endTime = startTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                var end = endTime.ToUniversalTime();
                using var dailyProgressReportStream = await reportService.GenerateXMLDailyProgressReport(start, end, client.Id, project.Id, user.Token, user.OwnVesselMmsi, user.OwnVesselName, project.Name, IsMapVisible, defaultExtent, activeArea);
                {
                    var fileName = $"{DailyReportDate.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_daily_progress_report";
                    var result = await FileSaver.Default.SaveAsync($"{fileName}.xml", dailyProgressReportStream, cancellationToken);
                    result.EnsureSuccess();
                    Application.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}.'", "Ok");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Not able to save file.Please try again.", "Ok");
            }
        }
        else
        {
            var message1 = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message1);
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
        }
    }
    [RelayCommand]
    public async Task EmailDailyProgressReport(CancellationToken cancellationToken)
    {
        await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        var user = userState.User;
        if (user is null)
        {
            var message1 = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            logger.LogError(message1);
            return;
        }
        var client = clientProjectService.ClientProjectUser?.Client;
        var project = clientProjectService.ClientProjectUser?.Project;
        var activeArea = clientProjectService.ClientProjectUser?.ActiveArea;
        if (client is not null && project is not null)
        {
            // The daily report goes to the main email list; the fishing gear email uses the
            // secondary list.
            var emailAddressList = localEmailAddressRepository.GetMainList();
            if (emailAddressList.Count == 0)
            {
                // The two-button alert returns true when the user picks the Email List Page
                // option.
                var answer = await Application.Current!.MainPage!.DisplayAlert("Error", "No Email Addresses have been added. Please Add them in the Email List Page.", "Go to Email List Page", "Cancel");
                if (answer)
                {
                    await Shell.Current.GoToAsync(nameof(EmailListPage));
                }
                // The command ends here whether or not the user navigates, so no report is
                // generated without recipients.
                return;
            }
            try
            {
                var startTime = new DateOnly(DailyReportDate.Year, DailyReportDate.Month, DailyReportDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
                var start = startTime.ToUniversalTime();
                var endTime = startTime.AddHours(23).AddMinutes(59).AddSeconds(59);
                var end = endTime.ToUniversalTime();
                // The PDF is generated with the same arguments as the save command and attached
                // under the same file name.
                using var dailyProgressReportStream = await reportService.GenerateDailyProgressReport(start, end, client.Id, project.Id, user.Token, user.OwnVesselMmsi, user.OwnVesselName, project.Name, IsMapVisible, defaultExtent, activeArea);
                {
                    var fileName = $"{DailyReportDate.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_daily_progress_report.pdf";
                    // The stream stays open through this call and is disposed when the try block
                    // ends.
                    EmailMaker.SendReportEmail(logger, $"Daily Progress Report for Vessel: {user.OwnVesselName}", $"Please see attached report for {user.OwnVesselName}.", fileName, dailyProgressReportStream, emailAddressList);
                    Application.Current?.MainPage?.DisplayAlert("Success", "Email has been sent successfully.", "Ok");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Email failed to be sent.", "Ok");
            }
        }
        else
        {
            var message1 = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message1);
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
        }
    }
    [RelayCommand]
    public async Task SaveFishingGearReport(CancellationToken cancellationToken)
    {
        // Apart from the single PDF stream, this command follows the same login and client/project
        // checks as the daily report commands.
        await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        var user = userState.User;
        if (user is null)
        {
            var message1 = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            logger.LogError(message1);
            return;
        }
        var client = clientProjectService.ClientProjectUser?.Client;
        var project = clientProjectService.ClientProjectUser?.Project;

        if (client is not null && project is not null)
        {
            try
            {
                // Equal values are rejected as well, so start and end must differ. The return
                // inside the try skips both the query and the save.
                if (FishingGearReportEndDate <= FishingGearReportStartDate)
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Invalid Date Range: Start date must be before End date.", "Ok");
                    return;
                }
                // An empty suffix leaves the file names plain when removed gear is not requested.
                var includingDeleted = "";
                if (IncludeRemovedFishingGear)
                {
                    includingDeleted = "_including_removed";
                }
                // Whole days are covered: from local midnight on the start date to 23:59:59 local
                // time on the end date, with both converted to UTC.
                var start = new DateOnly(FishingGearReportStartDate.Year, FishingGearReportStartDate.Month, FishingGearReportStartDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local).ToUniversalTime();
                var end = new DateOnly(FishingGearReportEndDate.Year, FishingGearReportEndDate.Month, FishingGearReportEndDate.Day).ToDateTime(new TimeOnly(23, 59, 59), DateTimeKind.Local).ToUniversalTime();
                // The gear query and the own-vessel track query use the same UTC window, so the
                // PDF, GPX and KML all describe the same period.
                var fishingGearList = await localFishingGearRepository.GetEntityListAsync(start, end, project.Id, IncludeRemovedFishingGear);
                var vesselHistoryList = await localVesselHistoryRepository.GetEntityListByMmsiAsync(start, end, user.OwnVesselMmsi);
                using var zipMemoryStream = new MemoryStream();
                // leaveOpen is true so the memory stream stays usable after the archive is
                // disposed. The archive is disposed at the end of this block, which completes the
                // ZIP before it is saved below.
                using (var zip = new System.IO.Compression.ZipArchive(zipMemoryStream, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    // The PDF, GPX and KML streams are disposed when the archive block ends, after
                    // each has been copied into its own ZIP entry.
                    using var pdf = PDF.CreateFishingGearReport(start, end, user.OwnVesselMmsi, user.OwnVesselName, project.Name, fishingGearList, vesselHistoryList);
                    {
                        // The dates in the entry names come from the UTC start and end, so in a
                        // zone ahead of UTC the start date in the name is the day before the one
                        // the user picked.
                        var entryPdf = zip.CreateEntry($"{start.ToString("yyyy_MM_dd")}-{end.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_fishing_gear_report{includingDeleted}.pdf", System.IO.Compression.CompressionLevel.Optimal);
                        using var zipPdfStream = entryPdf.Open();
                        pdf.CopyTo(zipPdfStream);
                    }
                    using var gpx = GPX.CreateFishingReportGPX(start, end, fishingGearList, vesselHistoryList);
                    {
                        var entry = zip.CreateEntry($"{start.ToString("yyyy_MM_dd")}-{end.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_fishing_gear_report{includingDeleted}.gpx", System.IO.Compression.CompressionLevel.Optimal);
                        using var zipStream = entry.Open();
                        gpx.CopyTo(zipStream);
                    }
                    using var kml = KML.CreateFishingGearKML(start, end, fishingGearList, vesselHistoryList);
                    {
                        var entry = zip.CreateEntry($"{start.ToString("yyyy_MM_dd")}-{end.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_fishing_gear_report{includingDeleted}.kml", System.IO.Compression.CompressionLevel.Optimal);
                        using var zipStream = entry.Open();
                        kml.CopyTo(zipStream);
                    }
                }
                // The ZIP is named from the same UTC dates and suffix as its entries.
                var result = await FileSaver.Default.SaveAsync($"{start.ToString("yyyy_MM_dd")}-{end.ToString("yyyy_MM_dd")}_{user.OwnVesselName}_fishing_gear_report{includingDeleted}.zip", zipMemoryStream, cancellationToken);
                result.EnsureSuccess();
                Application.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}'.", "Ok");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
            }
        }
        else
        {
            var message1 = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message1);
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            return;
        }
    }
    [RelayCommand]
    public async Task EmailFishingGearReport(CancellationToken cancellationToken)
    {
        await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);
        var user = userState.User;
        if (user is null)
        {
            var message1 = "Please login first.";
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            logger.LogError(message1);
            return;
        }
        var client = clientProjectService.ClientProjectUser?.Client;
        var project = clientProjectService.ClientProjectUser?.Project;

        if (client is not null && project is not null)
        {
            // Fishing gear emails go to the secondary address list.
            var emailAddressList = localEmailAddressRepository.GetSecondaryList();
            if (emailAddressList.Count == 0)
            {
                // As in the daily email, the alert offers the Email List Page, and the command
                // ends either way.
                var answer = await Application.Current?.MainPage?.DisplayAlert("Error", "No Email Addresses have been added. Please Add them in the Email List Page.", "Go to Email List Page", "Cancel");
                if (answer)
                {
                    await Shell.Current.GoToAsync(nameof(EmailListPage));
                }
                return;
            }
            try
            {
                if (FishingGearReportEndDate <= FishingGearReportStartDate)
                {
                    Application.Current?.MainPage?.DisplayAlert("Error", "Invalid Date Range: Start date must be before End date.", "Ok");
                    return;
                }
                // Two forms of the same flag: one with a trailing space for the subject text, one
                // with an underscore for the file names.
                var includingRemoved = "";
                var includingDeleted = "";
                if (IncludeRemovedFishingGear)
                {
                    includingRemoved = "Including Removed ";
                    includingDeleted = "_including_removed";
                }
                var start = new DateOnly(FishingGearReportStartDate.Year, FishingGearReportStartDate.Month, FishingGearReportStartDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local).ToUniversalTime();
                var end = new DateOnly(FishingGearReportEndDate.Year, FishingGearReportEndDate.Month, FishingGearReportEndDate.Day).ToDateTime(new TimeOnly(23, 59, 59), DateTimeKind.Local).ToUniversalTime();
                var fishingGearList = await localFishingGearRepository.GetEntityListAsync(start, end, project.Id, IncludeRemovedFishingGear);
                var vesselHistoryList = await localVesselHistoryRepository.GetEntityListByMmsiAsync(start, end, user.OwnVesselMmsi);

                // Unlike the save command, nothing is zipped here; the three files are sent as
                // separate attachments, each with its own name and stream.
                var attachmentList = new List<(string name, MemoryStream stream)>();
                { // PDF
                    var pdf = GenerateFishingGearReportPdf(start, end, user.OwnVesselMmsi, user.OwnVesselName, project.Name, fishingGearList, vesselHistoryList, includingDeleted);
                    attachmentList.Add((name: pdf.fileName, stream: pdf.memoryStream));
                }
                { // GPX
                    var gpx = GenerateFishingGearReportGpx(start, end, user.OwnVesselName, fishingGearList, vesselHistoryList, includingDeleted);
                    attachmentList.Add((name: gpx.fileName, stream: gpx.memoryStream));
                }
                { // KML
                    var kml = GenerateFishingGearReportKml(start, end, user.OwnVesselName, fishingGearList, vesselHistoryList, includingDeleted);
                    attachmentList.Add((name: kml.fileName, stream: kml.memoryStream));
                }
                // The subject includes "Including Removed" when removed gear was requested.
                EmailMaker.SendReportEmail(logger, $"Fishing Gear {includingRemoved}Report for Vessel: {user.OwnVesselName}", $"Please see attached report for {user.OwnVesselName}.", attachmentList, emailAddressList);
                // The attachment streams are disposed only after the send call has returned.
                attachmentList.ForEach(e=>e.stream.Dispose());
                Application.Current?.MainPage?.DisplayAlert("Success", $"Email has been sent successfully.", "Ok");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                Application.Current?.MainPage?.DisplayAlert("Error", "Email failed to be sent. Please try again.", "Ok");
            }
        }
        else
        {
            var message1 = "Please go to the Projects Page and select a Client and a Project.";
            logger.LogError(message1);
            Application.Current?.MainPage?.DisplayAlert("Error", message1, "Ok");
            return;
        }
    }
    [RelayCommand]
    public async Task DailyProgressReportDateTimeChanged()
    {
        // The project extent is taken only when no extent is stored yet.
        if (_selectedExtent is null)
        {
            _selectedExtent = clientProjectService.GetExtentOfProject();
        }
        // The map is disposed and rebuilt, and DisposeMap clears the stored extent again in the
        // process.
        DisposeMap();
        ReportMap = await CreateDailyReportMap();
    }

    /// <summary>
    /// Returns the generated PDF stream with its file name; the caller owns the stream and must
    /// dispose it. The name follows the pattern start-end_vessel_fishing_gear_report plus the
    /// suffix, with a .pdf extension.
    /// </summary>
    private (string? fileName, MemoryStream? memoryStream) GenerateFishingGearReportPdf(DateTime startDate, DateTime endDate, uint mmsi, string vesselName, string projectName, List<FishingGear> fishingGearList, List<VesselHistory> vesselHistoryList, string includingDeleted)
    {
        try
        {
            var memoryStream = PDF.CreateFishingGearReport(startDate, endDate, mmsi, vesselName, projectName, fishingGearList, vesselHistoryList);
            return (fileName: $"{startDate.ToString("yyyy_MM_dd")}-{endDate.ToString("yyyy_MM_dd")}_{vesselName}_fishing_gear_report{includingDeleted}.pdf", memoryStream: memoryStream);
        }
        catch (Exception e)
        {
            // Any failure is thrown again as a plain Exception that keeps the original message and
            // holds the original as its inner exception.
            throw new Exception(e.Message, e);
        }
    }
    /// <summary>
    /// Same pattern as the PDF helper, for the GPX file of the gear and the vessel track.
    /// </summary>
    private (string fileName, MemoryStream memoryStream) GenerateFishingGearReportGpx(DateTime startDate, DateTime endDate, string vesselName, List<FishingGear> fishingGearList, List<VesselHistory> vesselHistoryList, string includingDeleted)
    {
        try
        {
            var memoryStream = GPX.CreateFishingReportGPX(startDate, endDate, fishingGearList, vesselHistoryList);
            return (fileName: $"{startDate.ToString("yyyy_MM_dd")}-{endDate.ToString("yyyy_MM_dd")}_{vesselName}_fishing_gear_report{includingDeleted}.gpx", memoryStream: memoryStream);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message, e);
        }

    }
    /// <summary>
    /// Same pattern as the PDF helper, for the KML file of the gear and the vessel track.
    /// </summary>
    private (string fileName, MemoryStream memoryStream) GenerateFishingGearReportKml(DateTime startDate, DateTime endDate, string vesselName, List<FishingGear> fishingGearList, List<VesselHistory> vesselHistoryList, string includingDeleted)
    {
        try
        {
            var memoryStream = KML.CreateFishingGearKML(startDate, endDate, fishingGearList, vesselHistoryList);
            return (fileName: $"{startDate.ToString("yyyy_MM_dd")}-{endDate.ToString("yyyy_MM_dd")}_{vesselName}_fishing_gear_report{includingDeleted}.kml", memoryStream: memoryStream);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message, e);
        }

    }
}
