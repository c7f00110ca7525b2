/*
 * Shows a snapshot map zoomed to a stored default extent and offers commands that export the
 * active project for chart plotters. The map is shared state: the constructor builds the first
 * one, and each project-change event with a project id disposes it and builds another. Each export
 * command follows the same path. It waits a short delay, then reads the project from the client
 * project service. It writes a READ_ME PDF and the generated files into a zip held in memory.
 * Finally it hands the stream to the platform file saver and shows an alert for success, failure
 * or no project.
 */
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Rendering;
using Microsoft.Extensions.Logging;
using System.IO.Compression;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Reports;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui;
using WatchfulModels;

namespace WatchfulAppMaui.ViewModels
{
    public partial class ProjectMappingViewModel : BaseViewModel
    {
        /// <summary>
        /// Every export command waits this many seconds, 0.5, before reading the project;
        /// cancelling the command during this wait ends it before any file is built.
        /// </summary>
        private const double relayCommandDelaySeconds = 0.5;
        /// <summary>
        /// Passed to the base view model as the page title.
        /// </summary>
        private const string pageTitle = "Export Plotter Files";
        private readonly LocalUserSettingsRepository localUserSettingsRepository;
        private readonly SnapshotMapBuilder snapshotMapBuilder;
        private readonly IClientProjectService clientProjectService;
        private readonly ILogger<ProjectMappingViewModel> logger;

        [ObservableProperty]
        private Mapsui.Map map;
        /// <summary>
        /// Extent the map navigator zooms to; it is re-read from local user settings before each
        /// map is built, so a new project can bring a different start view.
        /// </summary>
        private MRect defaultExtent;

        public ProjectMappingViewModel(
            UserState userState,
            DataStreamReaderManager dataStreamReaderManager,
            AppEventHub appEventHub,
            LocalUserSettingsRepository localUserSettingsRepository,
            SnapshotMapBuilder snapshotMapBuilder,
            IClientProjectService clientProjectService,
            ILogger<ProjectMappingViewModel> logger)
            : base(userState, dataStreamReaderManager, appEventHub, pageTitle)
        {
            this.localUserSettingsRepository = localUserSettingsRepository;
            this.snapshotMapBuilder = snapshotMapBuilder;
            this.clientProjectService = clientProjectService;
            this.logger = logger;
            // The extent must be loaded before CreateMap, because CreateMap zooms the new map to
            // this field.
            defaultExtent = localUserSettingsRepository.GetDefaultExtent();
            // Assigning through the generated Map property raises property-changed, so a bound map
            // view picks up the new instance.
            Map = CreateMap();
        

            // The hub hands the handler a general event object, which is cast to
            // ClientProjectStateChanged; the lambda awaits the rebuild so errors surface inside
            // the handler's task.
            appEventHub.Subscribe<ClientProjectStateChanged>(async (e) =>
            {
                await HandleClientProjectStateChangedEvent((ClientProjectStateChanged)e);
            });

        }



        /// <summary>
        /// Rebuilds the map when the client project changes, but only when the event carries a
        /// project id.
        /// </summary>
        private async Task HandleClientProjectStateChangedEvent(ClientProjectStateChanged clientProjectStateChanged)
        {
            // The null-conditional gives a null id when ClientProjectUser is null, and that case
            // is treated the same as a missing ProjectId.
            var projectId = clientProjectStateChanged.ClientProjectUser?.ProjectId;
            if (!projectId.HasValue)
            {
                // Without a project id the current map and extent are kept unchanged.
                return;
            }
            // Disposal must come before the new assignment, because DisposeMap disposes whatever
            // Map currently holds; swapping the two lines would dispose the freshly built map.
            DisposeMap();
            // Re-read here so the new map opens on the default extent stored for the current
            // settings rather than the one loaded at construction.
            defaultExtent = localUserSettingsRepository.GetDefaultExtent();
            Map = CreateMap();
        }

        /// <summary>
        /// Builds a new map from the snapshot builder on each call and sets its start view to
        /// defaultExtent.
        /// </summary>
        private Mapsui.Map CreateMap()
        {
            // Each call gets its own map from the builder; the caller owns it and DisposeMap is
            // what releases it.
            Mapsui.Map map = snapshotMapBuilder.Create();
            // The navigator holds the zoom until the map's viewport has a size.
            map.Navigator.ZoomToBox(defaultExtent);

            return map;
        }

        /// <summary>
        /// Disposes the map currently exposed through Map; the field still refers to the disposed
        /// map until a new one is assigned.
        /// </summary>
        private void DisposeMap()
        {
            Map.Dispose();
        }


        /// <summary>
        /// The toolkit generates an async command from this method and passes a cancellation token
        /// to it; by default such a command cannot start again while a run is still in progress.
        /// </summary>
        [RelayCommand]
        public async Task SendCommonReport(CancellationToken cancellationToken)
        {
            // A cancelled token makes the delay throw before the try block, so the exception
            // leaves the command and no error alert is shown.
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            // The project is read after the delay, so a project change made during the wait is
            // what gets exported.
            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Holds each entry name in turn (GPX, KML, then text) rather than a folder
                    // path.
                    string projectFolder = "";

                    using MemoryStream? ms = new();
                    // leaveOpen is true so that disposing the archive at the end of this block
                    // writes the zip directory into ms but keeps ms open for the save below;
                    // saving inside the block would write an incomplete zip.
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("timezero");
                        // The using statement covers only the next CopyTo, so the entry stream
                        // closes before the next CreateEntry; a zip in create mode allows only one
                        // open entry at a time.
                        using (Stream? pdfStream = zipArchive.CreateEntry("READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        using MemoryStream? gpxdata = WatchfulCore.Reports.GPX.CreateGPX(project);
                        // For a project named Bay this gives GPX_, then the UTC date as
                        // yyyy-MM-dd, then _Bay.gpx at the root of the zip.
                        projectFolder = $"GPX_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.gpx";
                        using (Stream? entryStream_gpx = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        gpxdata.CopyTo(entryStream_gpx);

                        using MemoryStream? kmlData = WatchfulCore.Reports.KML.CreateProjectKML(project);
                        projectFolder = $"KML_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.kml";
                        using (Stream? entryStream_kml = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        kmlData.CopyTo(entryStream_kml);

                        using MemoryStream? textData = WatchfulCore.Reports.TEXT.CreateText(project);
                        projectFolder = $"Text_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.txt";
                        using (Stream? entryStream_txt = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        textData.CopyTo(entryStream_txt);

                        // Every stream the generator yields is copied into an entry at the fixed
                        // path CSV/CSV_Waypoints.csv; the using declarations dispose the yielded
                        // stream and close the entry at the end of each pass, before the next
                        // entry is opened.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.EXPORT_CSV.CreateWaypoints(project))
                        {
                            using MemoryStream? memoryStreamToClose = memoryStream;
                            string fileName = $"CSV_Waypoints.csv";
                            using Stream? entryStream_csv_waypoints = zipArchive.CreateEntry($"CSV/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream_csv_waypoints);
                        }

                        // Track streams follow the same pattern and are each written to the fixed
                        // path CSV/CSV_boundaries.csv.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.EXPORT_CSV.CreateTracks(project))
                        {
                            using MemoryStream? memoryStreamToClose = memoryStream;
                            string fileName = $"CSV_boundaries.csv";
                            using Stream? entryStream_csv_boundaries = zipArchive.CreateEntry($"CSV/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream_csv_boundaries);
                        }


                    }

                    // The zip name uses the UTC date and project name, so two exports of the same
                    // project on one UTC day are offered under the same name.
                    string file_name = $"CommonFormats_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    // The platform saver asks the user where to save, then writes ms. Cancelling
                    // the token here throws inside the try, so it ends in the error alert.
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    // Throws when the save did not succeed, including when the user closes the
                    // save picker, which routes control to the catch block.
                    result.EnsureSuccess();
                    // The alert's task is not awaited, so the command completes while the alert is
                    // still shown.
                    App.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}'.", "Ok");
                }
                catch (Exception e)
                {
                    // Any exception from building the archive or from saving ends here; the user
                    // gets a generic message and the detail goes only to the log.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    // The exception message is passed as the log message template, so braces
                    // inside it are read as template placeholders.
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // Reached when there is no client project user or it has no project; nothing is
                // built or saved.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the OLEX instructions, the generated OLEX file as a plain entry and,
        /// when that file is long enough, a gzip copy of it.
        /// </summary>
        [RelayCommand]
        public async Task SendOLEXReport(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);


            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Serves as the plain entry name, the stem of the .gz entry and the stem of
                    // the saved .zip name, e.g. OLEX_, the UTC date as yyyy-MM-dd, then _Bay for a
                    // project named Bay.
                    string projectFolder = $"OLEX_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}";

                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("olex");
                        // The README entry stream closes after this one copy, before the OLEX
                        // entry is created.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                       

                        using MemoryStream? memoryStream = WatchfulCore.Reports.OLEX.CreateFileFromProject(project);
                        // This entry has no extension; its name is exactly projectFolder.
                        using (Stream entryStream2 = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        {
                            memoryStream.CopyTo(entryStream2);
                        }

                        // The gzip entry is added only for more than 10 bytes: a 10-byte file
                        // yields just the plain entry, while an 11-byte one yields both.
                        if(memoryStream.Length > 10)
                        {
                            // The first CopyTo left the position at the end, so without this reset
                            // the gzip entry would receive no data.
                            memoryStream.Position = 0;
                            // The gzip stream is disposed before the entry stream because of the
                            // nesting order, so the gzip trailer is written into the entry before
                            // it closes; the entry is then also compressed by the zip itself.
                            using (Stream entryStream3 = zipArchive.CreateEntry(projectFolder + ".gz", CompressionLevel.Optimal).Open())
                            using (GZipStream gzipStream = new(entryStream3, CompressionMode.Compress))
                            {
                                memoryStream.CopyTo(gzipStream);
                            }
                        }
                    }

                    // The saved file name is the entry name plus .zip.
                    FileSaverResult result = await FileSaver.Default.SaveAsync(projectFolder + ".zip", ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch(Exception e)
                {
                    // Any failure in building or saving shows the same generic message; the
                    // details are only logged.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }

            }
            else
            {
                // Without an active project the command ends with this alert and writes nothing.
                App.Current?.MainPage?.DisplayAlert("Error", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with PSEA guard areas, boundaries, routes and mark points, each in its own
        /// folder, after the windplots instructions.
        /// </summary>
        [RelayCommand]
        public async Task SendPSEAFullArea(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Assigned but not read again in this command; entry names here are built from
                    // fileName.
                    string projectFolder = "";
                    // Shared numbering counter, reset to 1 before each folder so numbering
                    // restarts per folder.
                    int i;
                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("windplots");
                        // The extension is upper case here (READ_ME.PDF), unlike the lower-case
                        // name in some other commands.
                        using (Stream pdfStream = zipArchive.CreateEntry($"READ_ME.PDF", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        //GUARD AREAS
                        i = 1;
                        // Three guard-area streams give GuardAreas/BND1.dat, BND2.dat and BND3.dat
                        // in yield order.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.PSEA.CreatePSEAGuardAreas(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            string fileName = $"BND{i}.dat";
                            using Stream entryStream = zipArchive.CreateEntry($"GuardAreas/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream);
                            i++;
                        }

                        //Boundaries
                        i = 1;
                        // Boundaries also start at BND1.dat, which does not clash with the guard
                        // areas because they sit in a different folder.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.PSEA.CreatePSEABoundaryAreas(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            string fileName = $"BND{i}.dat";
                            using Stream entryStream = zipArchive.CreateEntry($"boundaries/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream);
                            i++;
                        }

                        //WPROUTES
                        i = 1;
                        // Route files use the RTE prefix and an upper-case .DAT extension, e.g.
                        // WProutes/RTE1.DAT for the first route.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.PSEA.CreatePSEARoutes(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            string fileName = $"RTE{i}.DAT";
                            using Stream entryStream = zipArchive.CreateEntry($"WProutes/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream);
                            i++;
                        }

                        //POINTS
                        using MemoryStream memoryStream3 = WatchfulCore.Reports.PSEA.CreatePoints(project);
                        {
                            // The points come from a single stream, so there is exactly one
                            // MARKPNTS.dat entry under points/.
                            string fileName = $"MARKPNTS.dat";
                            using Stream entryStream = zipArchive.CreateEntry($"points/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream3.CopyTo(entryStream);
                        }


                    }

                    // The saved zip is named Windplots, the UTC date and the project name.
                    string file_name = $"Windplots_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Errors from any of the four generators or from the save end here.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // No project means no archive is built and no saver is opened.
                App.Current?.MainPage?.DisplayAlert("Error", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the navnet instructions and the generated waypoint and track CSV
        /// files, in separate folders.
        /// </summary>
        [RelayCommand]
        public async Task SendFURNOFullArea(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Assigned but not read again in this command.
                    string projectFolder = "";
                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("navnet");
                        // The entry stream closes after this single copy, before the first CSV
                        // entry is opened.
                        using (Stream pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        // Every yielded waypoint stream is written to the fixed path
                        // Waypoints/Project_wpt.csv, and each stream and entry is disposed at the
                        // end of its pass.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.FURNO_CSV.CreateWaypoints(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            string fileName = $"Project_wpt.csv";
                            using Stream entryStream_csv_waypoints = zipArchive.CreateEntry($"Waypoints/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream_csv_waypoints);
                        }

                        // Track streams follow the same pattern and go to Tracks/Project_trk.csv.
                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.FURNO_CSV.CreateTracks(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            string fileName = $"Project_trk.csv";
                            using Stream entryStream_csv_waypoints = zipArchive.CreateEntry($"Tracks/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream_csv_waypoints);
                        }
                    }

                    // The saved zip name starts with Furuno, followed by the UTC date and project
                    // name.
                    string file_name = $"Furuno_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Generator or save failures are reported the same way as in the other
                    // commands.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // The title carries a trailing colon here, as in some other commands.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the haiyang instructions and one generated mark file.
        /// </summary>
        [RelayCommand]
        public async Task SendHaiyang(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Reused below for the name of the single mark entry.
                    string projectFolder = "";

                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("haiyang");
                        // Closed after this copy so the mark entry can be opened next.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.PDF", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        using MemoryStream? bsbData = WatchfulCore.Reports.Haiyang.CreateMrk(project);
                        // The mark file name carries only the UTC date, not the project name,
                        // while the zip name below carries both.
                        projectFolder = $"Marks_{DateTime.UtcNow:yyyy-MM-dd}.mrk";
                        using Stream? entryStream_bsb = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open();
                        // The entry stream stays open until the end of the archive block, which is
                        // allowed because no other entry is created after it.
                        bsbData.CopyTo(entryStream_bsb);


                    }

                    // The saved zip name starts with SITEX even though the generator used is
                    // Haiyang.
                    string file_name = $"SITEX_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Any failure shows the generic message and is logged with its exception.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // Reached when no project is active; nothing is saved.
                App.Current?.MainPage?.DisplayAlert("Error", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the sodena instructions and five generated data files, all under a
        /// folder named from the project id and modified month.
        /// </summary>
        [RelayCommand]
        public async Task SendSodena(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Reused below for each full entry path inside the zipFileName folder.
                    string projectFolder = "";
                    // This folder name inside the zip is built from the Id and the modified month
                    // and year, not from UtcNow. Id 42 modified in March gives "R_QUARIBEX_42_03-"
                    // followed by the four-digit year. The saved zip itself gets a separate name
                    // from the UTC date and project name.
                    string zipFileName = "R_QUARIBEX_" + project.Id.ToString() + "_" + project.ModifiedDate.ToString("MM-yyyy");
                    using MemoryStream? ms = new();
                    // Disposing the archive at the end of this block finishes the zip while
                    // leaveOpen keeps ms available for the save.
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("sodena");
                        // The entry closes after this copy, before the folder file entry is
                        // opened.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.PDF", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        using MemoryStream? folder = WatchfulCore.Reports.SODENA.CreateFolder(project);
                        // With the example id 42 this writes the entry under the R_QUARIBEX_42
                        // folder, followed by the modified month and year, as N_Folder.dat.
                        projectFolder = $"{zipFileName}/N_Folder.dat";
                        using (Stream? folderStream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        folder.CopyTo(folderStream);

                        using MemoryStream? marq = WatchfulCore.Reports.SODENA.CreateMarq(project);
                        // The mark data goes beside it as N_Marq.dat in the same folder.
                        projectFolder = $"{zipFileName}/N_Marq.dat";
                        using (Stream? marqStream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        marq.CopyTo(marqStream);

                        using MemoryStream? plan = WatchfulCore.Reports.SODENA.CreatePlan(project).Item1;
                        // The .dat file comes from Item1 of the tuple CreatePlan returns.
                        projectFolder = $"{zipFileName}/N_Plan.dat";
                        using (Stream? planStream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        plan.CopyTo(planStream);

                        using MemoryStream? plan2 = WatchfulCore.Reports.SODENA.CreatePlan(project).Item2;
                        // The .fil file comes from Item2 of a separate CreatePlan call, so the
                        // generator runs once for each of the two files.
                        projectFolder = $"{zipFileName}/N_Plan.fil";
                        using (Stream? plan2Stream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        plan2.CopyTo(plan2Stream);

                        using MemoryStream? zone = WatchfulCore.Reports.SODENA.CreateZone(project).Item1;
                        // The zone generator is used the same way: Item1 here gives N_Zone.dat.
                        projectFolder = $"{zipFileName}/N_Zone.dat";
                        using (Stream? zoneStream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open())
                        zone.CopyTo(zoneStream);

                        using MemoryStream? zone2 = WatchfulCore.Reports.SODENA.CreateZone(project).Item2;
                        // Item2 of another CreateZone call gives N_Zone.fil; its entry stays open
                        // to the end of the block, which is allowed because it is the last entry.
                        projectFolder = $"{zipFileName}/N_Zone.fil";
                        using Stream? zone2Stream = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open();
                        zone2.CopyTo(zone2Stream);


                    }

                    // The saved zip name uses the UTC date and the project name, independent of
                    // the inner folder name.
                    string file_name = $"SODENA_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Failure in any of the generator calls or the save ends in this alert.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // Reached without an active project; no archive is built.
                App.Current?.MainPage?.DisplayAlert("Error", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the hondex instructions and the generated waypoint files.
        /// </summary>
        [RelayCommand]
        public async Task SendHondex(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Assigned but not read again in this command.
                    string projectFolder = "";
                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("hondex");
                        // The entry is closed before the loop opens waypoint entries.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        foreach (MemoryStream memoryStream in WatchfulCore.Reports.HONDEX_CSV.CreateWaypoints(project))
                        {
                            using MemoryStream memoryStreamToClose = memoryStream;
                            // Every yielded stream is written to GuardAreas/ under a name made
                            // from the UTC date and _Waypoints.wpt, so each pass computes the same
                            // name apart from a possible UTC date change.
                            string fileName = $"{DateTime.UtcNow:yyyy-MM-dd}_Waypoints.wpt";
                            using Stream entryStream = zipArchive.CreateEntry($"GuardAreas/{fileName}", CompressionLevel.Optimal).Open();
                            memoryStream.CopyTo(entryStream);
                        }
                    }

                    // The saved zip name starts with Hondex, then the UTC date and project name.
                    string file_name = $"Hondex_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}'.", "Ok");
                }
                catch (Exception e)
                {
                    // Any failure shows the generic message and is logged.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }
            }
            else
            {
                // Without an active project the command ends here.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the ecdis instructions and one generated route file.
        /// </summary>
        [RelayCommand]
        public async Task SendECDISRtz(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Reused below for the name of the single route entry.
                    string projectFolder = "";

                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("ecdis");
                        // The README entry is closed before the route entry is created.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        using MemoryStream? rtzdata = WatchfulCore.Reports.RTZ.CreateRtz(project);
                        // For a project named Bay the entry is Route_, the UTC date, then
                        // _Bay.rtz, at the root of the zip.
                        projectFolder = $"Route_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.rtz";
                        using Stream? entryStream_rtz = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open();
                        rtzdata.CopyTo(entryStream_rtz);

                    }

                    // The saved zip name starts with ECDIS_Route, then the UTC date and project
                    // name.
                    string file_name = $"ECDIS_Route_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", $"File is saved to '{result.FilePath}'.", "Ok");
                }
                catch (Exception e)
                {
                    // Failures while building or saving are shown generically and logged.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }

            }
            else
            {
                // This variant of the message ends with a full stop.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project.", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the instructions PDF requested with the key ecdis and one generated
        /// USR route file.
        /// </summary>
        [RelayCommand]
        public async Task SendLowrance(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("ecdis");
                        // Closed after this copy so the route entry can be opened next.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);

                        // Declared inside the archive block here, unlike the other commands, and
                        // used only for the route entry name.
                        string projectFolder = "";
                        using MemoryStream? usrdata = WatchfulCore.Reports.USR.CreateUSR(project);
                        // The date comes first in this name: the UTC date, the project name, then
                        // _Route.usr.
                        projectFolder = $"{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}_Route.usr";
                        using Stream? entryStream_usr = zipArchive.CreateEntry(projectFolder, CompressionLevel.Optimal).Open();
                        usrdata.CopyTo(entryStream_usr);

                    }

                    // The saved zip name starts with Lowrance, then the UTC date and project name.
                    string file_name = $"Lowrance_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Any exception shows the generic message and is logged.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }

            }
            else
            {
                // Reached when no project is active.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project.", "OK");
            }
        }

        /// <summary>
        /// Builds a zip with the instructions PDF requested with the key ecdis, plus each file the
        /// TRAX generator returns, named by that file.
        /// </summary>
        [RelayCommand]
        public async Task SendTrax(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromSeconds(relayCommandDelaySeconds), cancellationToken);

            Project? project = clientProjectService.ClientProjectUser?.Project;
            if (project != null)
            {
                try
                {
                    // Assigned but not read again in this command; entry names come from each
                    // FileList item.
                    string projectFolder = "";
                    using MemoryStream? ms = new();
                    using (ZipArchive? zipArchive = new(ms, ZipArchiveMode.Create, true))
                    {

                        //READ ME
                        using MemoryStream? readmePdfData = WatchfulCore.Reports.PDF.CreatePlotterInstructions("ecdis");
                        // The entry is closed before the loop starts adding generated files.
                        using (Stream? pdfStream = zipArchive.CreateEntry($"READ_ME.pdf", CompressionLevel.Optimal).Open())
                        readmePdfData.CopyTo(pdfStream);


                        // Each FileList item carries its own stream and name; the using
                        // declaration disposes that stream at the end of each pass.
                        foreach (FileList fileList in WatchfulCore.Reports.TRAX.CreateUDB(project))
                        {
                            using MemoryStream memoryStreamToClose = fileList.MemoryStream;
                            // The name and extension are joined without a separator, so the
                            // extension must carry its own dot for the usual file name form.
                            string fileName = $"{fileList.FileName}{fileList.Extension}";
                            using Stream entryStream = zipArchive.CreateEntry(fileName, CompressionLevel.Optimal).Open();
                            fileList.MemoryStream.CopyTo(entryStream);
                        }

                    }

                    // The saved zip name starts with TRAX, then the UTC date and project name.
                    string file_name = $"TRAX_{DateTime.UtcNow:yyyy-MM-dd}_{project.Name}.zip";
                    FileSaverResult result = await FileSaver.Default.SaveAsync(file_name, ms, cancellationToken);
                    result.EnsureSuccess();
                    App.Current?.MainPage?.DisplayAlert("Success", "File is saved to '" + result.FilePath + "'.", "Ok");
                }
                catch (Exception e)
                {
                    // Failures from the generator or the saver end here with the generic message.
                    App.Current?.MainPage?.DisplayAlert("Error", "Not able to save file. Please try again.", "Ok");
                    logger.LogError(e, e.Message);
                }

            }
            else
            {
                // Without an active project nothing is generated or saved.
                App.Current?.MainPage?.DisplayAlert("Error:", "No active project.", "OK");
            }
        }
    }
}
