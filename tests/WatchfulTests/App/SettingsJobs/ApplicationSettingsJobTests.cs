/*
 * Changes the settings page's controls, waits for the values to reach the local settings store for
 * the signed-in user, then signs out and back in to check that the page and the theme read them
 * back. The page comes from the shared app on its main thread. A finally block writes the starting
 * values back, so later tests in the collection see the same settings.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.Settings;
using WatchfulModels.Utilities.Measurements;
using WatchfulTests.CoreSync;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class ApplicationSettingsJobTests(RunningApp app)
{
    /// <summary>
    /// These four keys are reset in configuration to their defaults before sign-out, so the next
    /// sign-in can only find the user's values in the store.
    /// </summary>
    private static readonly string[] Keys = ["DarkMode", "AlertSounds", "GuardAreaLineDistance", "DefaultMeasurementUnit"];

    private (ApplicationSettingsViewModel, List<IVisualTreeElement>) OpenSettingsPage() => app.OnMainThread(() =>
    {
        var page = app.Get<ApplicationSettingsPage>();
        return ((ApplicationSettingsViewModel)page.BindingContext, ((IVisualTreeElement)page).GetVisualTreeDescendants().ToList());
    });

    [Fact]
    public async Task SettingsAreSavedForTheSignedInUserAndReadBackAtTheNextSignIn()
    {
        var settings = app.Get<LocalUserSettingsRepository>();
        var user = app.Get<UserState>().User!;
        try
        {
            await ChangedAndReadBackAsync(settings, user);
        }
        finally
        {
            await settings.SaveDarkMode(false);
            await settings.SaveAlertSounds(true);
            await settings.SaveDefaultMeasurementUnit(MeasurementUnits.Meters);
            await settings.SaveGuardAreaLineDistance(3);
        }
    }

    private async Task ChangedAndReadBackAsync(LocalUserSettingsRepository settings, User user)
    {
        var (_, controls) = OpenSettingsPage();
        var switches = controls.OfType<Switch>().ToList();
        app.Set(() =>
        {
            // The first switch is dark mode and the second is alert sounds, as the stored values
            // checked below show.
            switches[0].IsToggled = true;
            switches[1].IsToggled = false;
            controls.OfType<Picker>().Single().SelectedItem = MeasurementUnits.Cables;
            var distance = controls.OfType<Entry>().Single();
            // 2.46 is expected to be stored as "2.5", with one decimal place; SendCompleted raises
            // the entry's Completed event as a user finishing the entry would.
            distance.Text = "2.46";
            distance.SendCompleted();
        });
        // Eventually takes a synchronous predicate, so each stored value is read by blocking on
        // the repository call.
        string? Stored(string key) => settings.GetUserSetting(user.Id, key).GetAwaiter().GetResult()?.Value;
        Assert.True(await RunningApp.Eventually(() => (Stored("DarkMode"), Stored("AlertSounds"), Stored("DefaultMeasurementUnit"), Stored("GuardAreaLineDistance")) == ("True", "False", "Cables", "2.5")));
        Assert.Equal(Microsoft.Maui.ApplicationModel.AppTheme.Dark, app.Host.Application.UserAppTheme);

        // Signed out, the app forgets them as a new start does and the theme follows; the next
        // sign-in reads them back.
        var configuration = app.Get<IConfiguration>();
        foreach (var key in Keys)
            configuration[key] = DefaultSettings.ListOfSettings[key];
        var login = app.Get<LoginViewModel>();
        await app.Tap(() => login.LogoutCommand.ExecuteAsync(null));
        Assert.True(await RunningApp.Eventually(() => app.Host.Application.UserAppTheme == Microsoft.Maui.ApplicationModel.AppTheme.Light));
        app.Set(() => (login.Username, login.Password, login.Mmsi) = (CoreApp.Username, CoreApp.Password, CoreApp.Mmsi.ToString()));
        await app.Tap(() => login.LoginCommand.ExecuteAsync(null));
        var (page, _) = OpenSettingsPage();
        // The user's own values come back on the page after sign-in, not the defaults just written
        // into configuration.
        Assert.Equal((true, false, MeasurementUnits.Cables, 2.5), (page.DarkMode, page.AlertSounds, page.DefaultMeasurementUnit, page.GuardAreaLineDistance));
        Assert.True(await RunningApp.Eventually(() => app.Host.Application.UserAppTheme == Microsoft.Maui.ApplicationModel.AppTheme.Dark));
    }
}
