using System.Reflection;
using Mapsui;
using Mapsui.Extensions;
using Mapsui.Projections;
using Mapsui.UI.Maui;
using Microsoft.Maui.Controls;
using NetTopologySuite.Geometries;
using WatchfulAppMaui.Observables;
using WatchfulAppMaui.Services;
using WatchfulAppMaui.Views;
using WatchfulCore.Cloud;
using WatchfulCore.DataInput;
using WatchfulCore.DataInput.Stream;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Relational;
using WatchfulTests.CloudDatabase;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Point = Microsoft.Maui.Graphics.Point;

namespace WatchfulTests.App.MapJobs;

/// <summary>
/// Drives the running app's map page as a user does: a client and project chosen (as the project
/// page leaves them), the own vessel's position from the NMEA intake, and clicks on the map control,
/// laid out on a window of 1000 x 800, first over the test area (50.5-50.7 N, 1.4-1.2 W).
/// </summary>
internal static class MapPageDriver
{
    private static readonly GeometryFactory Wgs84 = new(new PrecisionModel(), 4326);
    private static Project? project;

    /// <summary>Client 1 and the map jobs' project chosen, with a guard area as the active area.</summary>
    public static async Task<ClientProjectUser> ChooseProjectAsync(RunningApp app)
    {
        if (project is null)
        {
            var cloudProject = new Project { Id = CloudDb.NewId(), Name = "Map jobs" };
            await CloudDb.AddAsync(cloudProject, new ClientProject { ClientId = 1, ProjectId = cloudProject.Id });
            project = await app.Get<LocalProjectsRepository>().SaveAndReturnEntityAsync(new Project { Id = cloudProject.Id, Name = cloudProject.Name });
        }
        var user = app.Get<IClientProjectService>().ClientProjectUser!;
        user.Client = await app.Get<LocalClientsRepository>().SaveAndReturnEntityAsync(new Client { Id = 1, Name = "North Sea Cable Survey" });
        (user.ClientId, user.Project, user.ProjectId) = (1, project, project.Id);
        await app.Get<LocalClientProjectUsersRepository>().Save(user);
        var line = Wgs84.CreateLineString(new[] { new Coordinate(-1.35, 50.55), new Coordinate(-1.25, 50.65) });
        user.ActiveArea = new GuardArea(line, 1, project.Id) { Name = "Route", InnerBufferZoneMeters = 100, OuterBufferZoneMeters = 500 };
        await app.Get<AppEventHub>().Events.Writer.WriteAsync(new ClientProjectStateChanged(user));
        return user;
    }

    /// <summary>A GPS fix of the own vessel, through the app's intake.</summary>
    public static async Task OwnVesselAtAsync(RunningApp app, double latitude, double longitude)
    {
        var fix = new WatchfulCore.DataInput.Stream.Simulator.Classes.OwnVessel { Latitude = latitude, Longitude = longitude, SpeedOverGround = 4, CourseOverGround = 90 };
        await SendAsync(app, GpsSimulator.RMC(fix));
        var own = app.Get<OwnVesselService>();
        Assert.True(await RunningApp.Eventually(() => Math.Abs(own.OwnVessel!.Latitude - latitude) < 1e-4 && Math.Abs(own.OwnVessel.Longitude - longitude) < 1e-4));
    }

    /// <summary>Sentences received from a source, as the app's readers hand them on.</summary>
    public static async Task SendAsync(RunningApp app, params string[] sentences)
    {
        foreach (var sentence in sentences.SelectMany(s => s.Split("\r\n")))
            await app.Get<StreamDataProcessor>().StreamDataChannel.Writer.WriteAsync(new StreamDataReceived("MapJobs", sentence));
    }

    /// <summary>The local database's rows of a vessel.</summary>
    public static int StoredRows(RunningApp app, uint mmsi)
    {
        using var dbContext = app.Get<Microsoft.EntityFrameworkCore.IDbContextFactory<WatchfulLocalSqliteDatabase.LocalSqliteDbContext>>().CreateDbContext();
        return dbContext.Vessels.Count(v => v.MMSI == mmsi);
    }

    public static MapPage Page(RunningApp app) => (MapPage)app.Host.FirstPage;

    /// <summary>The page's map control, laid out over the test area.</summary>
    public static MapControl Map(RunningApp app) => app.OnMainThread(() =>
    {
        var control = (MapControl)((Grid)Page(app).Content).Children[0];
        if (control.Width <= 0)
        {
            control.Layout(new Rect(0, 0, 1000, 800));
            var (southWest, northEast) = (SphericalMercator.FromLonLat(-1.4, 50.5), SphericalMercator.FromLonLat(-1.2, 50.7));
            control.Map.Navigator.ZoomToBox(new MRect(southWest.x, southWest.y, northEast.x, northEast.y));
        }
        return control;
    });

    public static Point ScreenPoint(MapControl control, double latitude, double longitude)
    {
        var (x, y) = SphericalMercator.FromLonLat(longitude, latitude);
        var screen = control.Map.Navigator.Viewport.WorldToScreen(x, y);
        return new Point(screen.X, screen.Y);
    }

    /// <summary>A click on the map control with the given mouse button, at a position.</summary>
    public static void Click(RunningApp app, ButtonsMask button, double latitude, double longitude)
    {
        var control = Map(app);
        app.Set(() =>
        {
            var point = ScreenPoint(control, latitude, longitude);
            var tap = control.GestureRecognizers.OfType<TapGestureRecognizer>().Single(g => g.Buttons == button);
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(tap, new object?[] { control, (Func<Microsoft.Maui.IElement?, Point?>)(_ => point) });
        });
    }

    /// <summary>A right click at a position and the context menu item chosen (in the "At Own Vessel" submenu when asked).</summary>
    public static void ContextMenu(RunningApp app, double latitude, double longitude, string item, bool atOwnVessel = false)
    {
        Click(app, ButtonsMask.Secondary, latitude, longitude);
        app.Set(() =>
        {
            var menu = (MenuFlyout)FlyoutBase.GetContextFlyout(Map(app));
            IEnumerable<IMenuElement> items = atOwnVessel ? menu.OfType<MenuFlyoutSubItem>().Single() : menu;
            items.OfType<MenuFlyoutItem>().Single(i => i.Text == item).Command.Execute(null);
        });
    }

    /// <summary>The row of the entry list that holds the entity chosen, as a user clicks it.</summary>
    public static void ChooseInList(RunningApp app, Func<IMapEntity, bool> entry) => app.Set(() =>
    {
        var list = Page(app).GetVisualTreeDescendants().OfType<CollectionView>().Single(c => c.ItemsSource is IEnumerable<IMapEntity>);
        list.SelectedItem = ((IEnumerable<IMapEntity>)list.ItemsSource).Single(entry);
    });

    /// <summary>Waits for a popup whose type name ends so ("EditPopup", "ViewPopup") and hands its view model.</summary>
    public static async Task<TForm> PopupAsync<TForm>(RunningApp app, string kind)
    {
        var service = app.Get<ObservableMapPopupService>();
        Assert.True(await RunningApp.Eventually(() => service.MapPopup?.GetType().Name.EndsWith(kind) == true && service.MapPopup.BindingContext is TForm && service.MapPopup.IsVisible),
            $"No {kind} of {typeof(TForm).Name} shown; {service.MapPopup?.GetType().Name} is.");
        return (TForm)service.MapPopup.BindingContext;
    }

    /// <summary>The popup shown, if any, closed with its close button.</summary>
    public static async Task CloseAsync(RunningApp app)
    {
        var service = app.Get<ObservableMapPopupService>();
        if (service.MapPopup?.BindingContext is WatchfulAppMaui.ViewModels.MapPopups.MapPopupViewModel open)
            await open.ClosePopupCommand.ExecuteAsync(null);
        Assert.True(await RunningApp.Eventually(() => service.MapPopup is null));
    }

    /// <summary>A button of the popup shown clicked, waiting for its command to end.</summary>
    public static Task PressAsync(RunningApp app, string text) => app.OnMainThread(() =>
    {
        var button = app.Get<ObservableMapPopupService>().MapPopup.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == text);
        button.SendClicked();
        return (button.Command as CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)?.ExecutionTask ?? Task.CompletedTask;
    });

    /// <summary>
    /// Logs an entry from the map's context menu at a position (or at the own vessel), then chooses it in the entry list,
    /// edits it and deletes it, as a user does. Hands back the entry as saved and as edited.
    /// </summary>
    public static async Task<(T Saved, T Edited)> LogEditDeleteAsync<TForm, T>(RunningApp app, string menuItem, double latitude, double longitude,
        Action<TForm> fill, Action<TForm> edit, Func<Task<List<T>>> stored, bool atOwnVessel = false) where T : BaseModel, IMapEntity
    {
        // A synchronisation round writes back what it read: the cycle starts over (20 s to its
        // next round), so that no round of its own runs while the entry is edited and deleted.
        var sync = app.Get<SyncService>();
        Assert.True(await sync.ResumeSyncService("TripSyncService"));
        await CloseAsync(app);
        ContextMenu(app, latitude, longitude, menuItem, atOwnVessel);
        var form = await PopupAsync<TForm>(app, "EditPopup");
        app.Set(() => fill(form));
        await PressAsync(app, "Save");
        var saved = Assert.Single(await stored(), e => Math.Abs(e.Latitude - latitude) < 1e-6 && Math.Abs(e.Longitude - longitude) < 1e-6);

        async Task OpenFromListAsync()
        {
            var list = app.Get<WatchfulAppMaui.ViewModels.MapEntityListViewModel>();
            Assert.True(await RunningApp.Eventually(() => app.OnMainThread(() => list.MapEntitiesList.Any(e => e is T t && t.Guid == saved.Guid))));
            ChooseInList(app, e => e is T t && t.Guid == saved.Guid);
            await PopupAsync<TForm>(app, "ViewPopup");
            await PressAsync(app, "Edit");
            await PopupAsync<TForm>(app, "EditPopup");
        }
        await OpenFromListAsync();
        app.Set(() => edit(form));
        await PressAsync(app, "Save");
        var edited = Assert.Single(await stored(), e => e.Guid == saved.Guid);

        // Synchronised, then deleted: the deletion reaches the cloud with the next synchronisation
        // and the entry does not come back.
        sync.ForceExecute(CancellationToken.None);
        await OpenFromListAsync();
        await PressAsync(app, "Delete");
        Assert.DoesNotContain(await stored(), e => e.Guid == saved.Guid);
        sync.ForceExecute(CancellationToken.None);
        Assert.DoesNotContain(await stored(), e => e.Guid == saved.Guid);
        using (var cloud = CloudDb.Factory.CreateDbContext())
            Assert.True(((IUserLoggable)cloud.Set<T>().Single(e => e.Guid == saved.Guid)).Deleted);
        return (saved, edited);
    }

    private static (RunningApp App, Dictionary<MapEntityFilter, CheckBox> Boxes)? typeFilters;

    /// <summary>
    /// The entry list's type filter check boxes, made from its item template as the platform's
    /// collection view makes them (the host draws no items).
    /// </summary>
    public static Dictionary<MapEntityFilter, CheckBox> TypeFilters(RunningApp app) => app.OnMainThread(() =>
    {
        if (typeFilters?.App != app)
        {
            var list = Page(app).GetVisualTreeDescendants().OfType<CollectionView>().Single(c => c.ItemsSource is IEnumerable<ObservableMapEntityFilterWrapper>);
            typeFilters = (app, ((IEnumerable<ObservableMapEntityFilterWrapper>)list.ItemsSource).ToDictionary(f => f.Filter, f =>
            {
                var row = (View)list.ItemTemplate.CreateContent();
                row.BindingContext = f;
                return row.GetVisualTreeDescendants().OfType<CheckBox>().Single();
            }));
        }
        return typeFilters.Value.Boxes;
    });

    /// <summary>The mouse moved over the map control to a position.</summary>
    public static void Hover(RunningApp app, double latitude, double longitude)
    {
        var control = Map(app);
        app.Set(() =>
        {
            var point = ScreenPoint(control, latitude, longitude);
            typeof(PointerGestureRecognizer).GetMethod("SendPointerMoved", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(control.GestureRecognizers.OfType<PointerGestureRecognizer>().Single(), new object?[] { control, (Func<IElement?, Point?>)(_ => point), null, ButtonsMask.Primary });
        });
    }
}
