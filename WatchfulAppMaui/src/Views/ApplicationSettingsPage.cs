/*
 * Builds the settings form in code as a styled vertical stack of label and control pairs. Each
 * control is bound by property name to ApplicationSettingsViewModel, which the page takes as its
 * BindingContext.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;

using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulAppMaui.Views;

/// <summary>
/// The signed-in user's application settings. Each change is saved by the view model; the guard
/// area line distance is saved when its entry is completed or left.
/// </summary>
public class ApplicationSettingsPage : FooterPage
{
	public ApplicationSettingsPage(ApplicationSettingsViewModel viewModel)
	{
		// Set before Content is built. The children inherit it, so each Bind path below names a
		// property of this view model.
		BindingContext = viewModel;
		this.Bind(TitleProperty, nameof(ApplicationSettingsViewModel.Title));

		// Style keys are looked up through ApplicationWrapper.TryGetStyle. The picker lists every
		// MeasurementUnits value, so a new member appears with no change here. Keyboard.Numeric
		// only chooses the on-screen keyboard and does not filter the text. Pressing return and
		// then leaving the entry raises Completed and then Unfocused, so the command runs twice.
		Content = new VerticalStackLayout
		{
			Style = ApplicationWrapper.TryGetStyle("themedVerticalStackLayoutStyle"),
			Padding = 20,
			Spacing = 10,
			Children =
			{
				new Label { Text = "Dark mode", Style = ApplicationWrapper.TryGetStyle("smBoldLabelStyle") },
				new Switch().Bind(Switch.IsToggledProperty, nameof(ApplicationSettingsViewModel.DarkMode)),

				new Label { Text = "Alert sounds", Style = ApplicationWrapper.TryGetStyle("smBoldLabelStyle") },
				new Switch().Bind(Switch.IsToggledProperty, nameof(ApplicationSettingsViewModel.AlertSounds)),

				new Label { Text = "Default measurement unit", Style = ApplicationWrapper.TryGetStyle("smBoldLabelStyle") },
				new Picker
				{
					Style = ApplicationWrapper.TryGetStyle("smPickerStyle"),
					ItemsSource = Enum.GetValues<MeasurementUnits>()
				}.Bind(Picker.SelectedItemProperty, nameof(ApplicationSettingsViewModel.DefaultMeasurementUnit)),

				new Label { Text = "Guard area line distance", Style = ApplicationWrapper.TryGetStyle("smBoldLabelStyle") },
				new Entry
				{
					Style = ApplicationWrapper.TryGetStyle("smEntryStyle"),
					Keyboard = Keyboard.Numeric
				}
				.Bind(Entry.TextProperty, nameof(ApplicationSettingsViewModel.GuardAreaLineDistance))
				.Behaviors(
					new EventToCommandBehavior { EventName = nameof(Entry.Completed), Command = viewModel.GuardAreaDistanceChangedCommand },
					new EventToCommandBehavior { EventName = nameof(Entry.Unfocused), Command = viewModel.GuardAreaDistanceChangedCommand })
			}
		};
	}
}
