/*
 * Builds the synchronization screen in code, bound to a SynchronizationViewModel. Each entity type
 * gets a row showing how many of its records exist only locally, and buttons below refresh those
 * counts or force a sync. Only the vessel row also gets a switch and a busy spinner for its sync
 * service. The switch's starting state is read from configuration and is then two-way bound to the
 * view model. The row builders read the configuration field, so it is assigned before Content is
 * built.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Graphics.Text;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulModels.Extensions;

namespace WatchfulAppMaui.Views;

public class SynchronizationPage : FooterPage
{
    private readonly IConfiguration configuration;

    public SynchronizationPage(IConfiguration configuration, SynchronizationViewModel synchronizationViewModel)
    {
        this.configuration = configuration;
        BindingContext = synchronizationViewModel;

        // The vessel toggle command's name, used as a binding path prefix so that the row's
        // spinner can follow that command's IsRunning state.
        var serviceName = nameof(SynchronizationViewModel.VesselSyncServiceToggledCommand);

        Content = new VerticalStackLayout
        {
            Padding = 20,
            Spacing = 10,
            Children =
            {
                new Label { Text = "Synchronization", FontSize = 18, FontAttributes = FontAttributes.Bold },
                    CreateSynchronizableEntitiesLayout("Vessels: ", nameof(SynchronizationViewModel.LocalOnlyVesselsCount), nameof(SynchronizationViewModel.IsVesselSyncServiceEnabled), "VesselSyncService", serviceName, synchronizationViewModel.VesselSyncServiceToggledCommand),
                    CreateSynchronizableEntitiesLayout("Logged Vessels: ", nameof(SynchronizationViewModel.LocalOnlyLoggedVesselsCount)),
                    CreateSynchronizableEntitiesLayout("Fishing Gear: ", nameof(SynchronizationViewModel.LocalOnlyFishingGearCount)),
                    CreateSynchronizableEntitiesLayout("Weather Events: ", nameof(SynchronizationViewModel.LocalOnlyWeatherEventsCount)),
                    CreateSynchronizableEntitiesLayout("Wildlife: ", nameof(SynchronizationViewModel.LocalOnlyWildlifeCount)),
                    CreateSynchronizableEntitiesLayout("H.S.E.: ", nameof(SynchronizationViewModel.LocalOnlyHealthSafetyEnvironmentEventCount)),
                    CreateSynchronizableEntitiesLayout("Communications: ", nameof(SynchronizationViewModel.LocalOnlyCommunicationsCount)),
                    CreateSynchronizableEntitiesLayout("Trips: ", nameof(SynchronizationViewModel.LocalOnlyTripCount)),
                    CreateSynchronizableEntitiesLayout("Trip Statuses: ", nameof(SynchronizationViewModel.LocalOnlyVesselStatusCount)),
                    CreateActionButtonsLayout(),
            }
        };
    }

    /// <summary>
    /// Returns a row with a bold caption and a label bound to bindingPath on the page's
    /// BindingContext.
    /// </summary>
    HorizontalStackLayout CreateSynchronizableEntitiesLayout(string labelText, string bindingPath, string isEnabledBindingPath = "", string configurationKey = "", string commandName = "", ICommand? togglingCommand = null)
    {
        var layout = new HorizontalStackLayout
        {
            Spacing = 5,
                Children =
            {
                new Label { Text = labelText, FontAttributes = FontAttributes.Bold }.CenterVertical(),
                new Label().Bind(bindingPath).CenterVertical(),
            }
        };
        // The switch and spinner are added only when all four optional arguments are given; rows
        // built with just a caption and a count path stay display-only.
        if (isEnabledBindingPath != ""
            && configurationKey != ""
            && commandName != ""
            && togglingCommand != null)
        {
            // The switch starts from the configuration value, and the two-way binding then lets
            // the view model's flag replace it. It is disabled while the view model is busy, and
            // each Toggled event passes the new bool to the command.
            layout.Children.Add(new Switch { IsToggled = configuration.GetBool(configurationKey), IsEnabled = true,}.Margins(left:5).Top()
                .Bind(Switch.IsToggledProperty, isEnabledBindingPath, BindingMode.TwoWay)
                .Bind(Switch.IsEnabledProperty, nameof(SynchronizationViewModel.IsBusy), BindingMode.Default, new InvertedBoolConverter())
                .Invoke(c => c.Toggled += (s, e) => togglingCommand.Execute(e.Value)));
            // Appending ".IsRunning" to the command name binds to the command's running flag, so
            // the spinner shows only while the toggle command executes.
            layout.Children.Add(new ActivityIndicator { HeightRequest = 20, WidthRequest = 20 }.CenterVertical()
                .Bind(ActivityIndicator.IsRunningProperty, commandName + ".IsRunning", BindingMode.Default)
                .Bind(VisualElement.IsVisibleProperty, commandName + ".IsRunning", BindingMode.Default));
        }
        return layout;
    }

    /// <summary>
    /// Refresh is disabled while SynchronizeCommand runs, and the spinner shows during that run;
    /// the force button has no enable binding of its own here.
    /// </summary>
    HorizontalStackLayout CreateActionButtonsLayout() => new()
    {
        Spacing = 5,
            Children =
        {
            new Button { Text = "Refresh not Synchronized Entities"}
                .BindCommand(nameof(SynchronizationViewModel.RefreshLocalEntitiesCommand))
                .Bind(Button.IsEnabledProperty, "SynchronizeCommand.IsRunning", BindingMode.Default, new InvertedBoolConverter()),
            new Button { Text = "Force Synchronization" }
                .BindCommand(nameof(SynchronizationViewModel.SynchronizeCommand)),
            new ActivityIndicator()
                .Bind(ActivityIndicator.IsRunningProperty, "SynchronizeCommand.IsRunning", BindingMode.Default)
                .Bind(VisualElement.IsVisibleProperty, "SynchronizeCommand.IsRunning", BindingMode.Default)
        }
    };
}
