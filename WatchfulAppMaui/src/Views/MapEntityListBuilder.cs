/*
 * Builds the map entity list panel in code: a header row with sort toggles, a type filter
 * dropdown, from/to date pickers and a refresh button, above a scrollable list of entities.
 * CreateListView assembles these pieces and sets the MapEntityListViewModel as the outer grid's
 * BindingContext, so the header bindings and commands resolve against it. The three header
 * chevrons share one converter that turns the view model's boolean flags into image sources.
 * Selecting an entry writes a popup request to the app event hub and then clears the selection.
 * The type filter overlay shares row 1 with the list and shows only while IsTypeFilterVisible is
 * true.
 */
using System.Globalization;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Shapes;
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.BindingConverters;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;
using WatchfulModels.Interfaces;

using WatchfulModels;
using WatchfulAppMaui.Helpers;
using WatchfulCore.EventHubs.AppEvents;
using System.ComponentModel;

namespace WatchfulAppMaui.Views;

/// <summary>
/// Holds only static factory methods and no instance state, so each CreateListView call builds a
/// fresh, independent view tree.
/// </summary>
internal class MapEntityListBuilder
{
	/// <summary>
	/// Row 0 holds the 40-unit header. Row 1 holds both the 130-unit scrolling list (ZIndex 1) and
	/// the type filter border (ZIndex 2), so the filter draws over the list instead of pushing it
	/// down.
	/// </summary>
	public static Grid CreateListView(MapEntityListViewModel mapEntitiesListViewModel, AppEventHub appEventHub)
	{
		// A single converter instance serves the Type, Date and Time, and Description chevrons.
		BindingBooleanToChevronConverter chevronConverter = new();

		// Children inherit this BindingContext, which is why the header's typed getters and
		// BindCommand names find the view model.
		Grid mapEntitiesListLayout = new Grid
		{
			Style = ApplicationWrapper.TryGetStyle("themedGridStyle"),
			RowDefinitions =
			{
				new RowDefinition(40), // Headers
				new RowDefinition(130), // Entries
			},
			BindingContext = mapEntitiesListViewModel
		}.Children
		(
			CreateHeaders(chevronConverter, mapEntitiesListViewModel).Row(0),

			new ScrollView
			{
				ZIndex = 1,
				HeightRequest = 130,
				Padding = 2.0,
				Opacity = 0.8,
				Content = new VerticalStackLayout
				{
					Children =
					{
						CreateCollectionView(mapEntitiesListViewModel, (s, e) =>
						{
							// The callback receives every property change of the CollectionView,
							// so only SelectedItem changes are acted on.
							if (e.PropertyName == "SelectedItem")
							{
								// The casts yield null when the sender is not a CollectionView or
								// the selection is not an IMapEntity, and a null selection sends
								// nothing.
								HandleSelectedItemChanged((s as CollectionView)?.SelectedItem as IMapEntity, appEventHub);
								// Setting null raises a second SelectedItem change. That pass
								// reaches here with a null selection, sends nothing and skips the
								// reset, so the two steps do not loop.
								if (s is CollectionView collectionView && collectionView.SelectedItem is not null)
									collectionView.SelectedItem = null;
							}
						})
					}
				},
			}.Row(1),

			CreateTypeFilterCollectionView(mapEntitiesListViewModel).Row(1).Left().Start()
		);

		return mapEntitiesListLayout;
	}

	private static void HandleSelectedItemChanged(IMapEntity? selectedItem, AppEventHub appEventHub)
	{
		// A cleared selection sends nothing, so deselecting leaves any open popup alone.
		// The caller clears the selection after each request, so tapping the same item again
		// raises a new change and reopens the popup.
		if (selectedItem is not null)
		{
			// The boolean result of TryWrite is not checked, so a request the writer refuses is
			// neither retried nor reported here.
			appEventHub.Events.Writer.TryWrite
			(
				new MapPopupOpenWithEntityRequest
				(
					selectedItem.ViewMode,
					selectedItem
				)
			);
		}
	}
	/// <summary>
	/// GridLength.Star equals 1*, so the first three columns split the leftover width equally. For
	/// example, at 900 wide, 900 − 200 − 50 = 650, giving about 216.7 to each.
	/// </summary>
	private static Grid CreateHeaders(BindingBooleanToChevronConverter chevronConverter, MapEntityListViewModel mapEntitiesListViewModel)
	{
		// Looked up once and shared by both pickers.
		Style fromToDatePickerStyle = ApplicationWrapper.TryGetStyle("smDatePickerStyle");
		// One converter serves all four date bindings, converting between the view model's date
		// values and the DatePicker's DateTime properties.
		BindingDateOnlyConverter dateConverter = new();
		return new Grid
		{
			Style = ApplicationWrapper.TryGetStyle("mapListHeader"),
			ZIndex = 1,
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
				new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(200, GridUnitType.Absolute)),
				new ColumnDefinition(new GridLength(50, GridUnitType.Absolute)),
			}
		}.Children
		(
				CreateTypeLayout(chevronConverter, mapEntitiesListViewModel).Column(0),
				CreateOrderByDateTimeLayout(chevronConverter).Column(1),
				CreateOrderByDescriptionLayout(chevronConverter).Left().Column(2),

				new HorizontalStackLayout
				{
					WidthRequest = 250,
					Spacing = 10,
					Children =
					{
						new DatePicker()
						{
							// This picker's MaximumDate follows ToDate and the second picker's
							// MinimumDate follows FromDate, so a start later than the end cannot
							// be picked. The Date bindings are TwoWay, so each pick writes back to
							// the view model.
							Style = fromToDatePickerStyle,
							Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
						}.Bind(DatePicker.MaximumDateProperty,
							getter: (MapEntityListViewModel vm) => vm.ToDate,
							converter: dateConverter)
						.Bind(DatePicker.DateProperty,
							nameof(MapEntityListViewModel.FromDate),
							mode: BindingMode.TwoWay,
							converter: dateConverter),
						new DatePicker()
						{
							Style = fromToDatePickerStyle,
							Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
						}.Bind(DatePicker.MinimumDateProperty,
							getter: (MapEntityListViewModel vm) => vm.FromDate,
								converter: dateConverter)
						.Bind(DatePicker.DateProperty,
							nameof(MapEntityListViewModel.ToDate),
							mode: BindingMode.TwoWay,
							converter: dateConverter)
					}
				}.Column(3),

				new ImageButton
				{
					Padding = 5,
					CornerRadius = 8,
					Background = Colors.Transparent,
					WidthRequest = 30,
					HeightRequest = 30,
					Aspect = Aspect.AspectFit,
					Source = "arrows_rotate_solid.png",
				}.BindCommand(nameof(MapEntityListViewModel.RefreshCommand)).Column(4)
		);
	}

	/// <summary>
	/// The chevron runs ToggleTypeFilterCommand, and its image follows IsTypeFilterVisible, so it
	/// reflects whether the dropdown is open.
	/// </summary>
	private static HorizontalStackLayout CreateTypeLayout(BindingBooleanToChevronConverter chevronConverter, MapEntityListViewModel mapEntitiesListViewModel)
	{
		return new HorizontalStackLayout
		{
			WidthRequest = 125,
			Children =
			{
				new Label
				{
					// 113 for the label plus 12 for the chevron fills the 125 width of the stack.
					WidthRequest = 113,
					Style = CreateLabelStyle(),
					Text = "Type",
					FontAttributes = FontAttributes.Bold,
				}
				.CenterHorizontal()
				.Left(),
				new ImageButton
				{
					Source = "chevron_down_svgrepo_com.png",
					WidthRequest = 12,
					HeightRequest = 12,
					Aspect = Aspect.AspectFit
				}
				.Right()
				.BindCommand(nameof(MapEntityListViewModel.ToggleTypeFilterCommand))
				.Bind(ImageButton.SourceProperty,
					getter: (MapEntityListViewModel vm) => vm.IsTypeFilterVisible,
					converter: chevronConverter)
				.CenterHorizontal(),
			}
		};

	}

	/// <summary>
	/// The left margin of 103 places the dropdown under the Type header, and ZIndex 2 keeps it
	/// above the list's ZIndex 1.
	/// </summary>
	private static Border CreateTypeFilterCollectionView(MapEntityListViewModel mapEntitiesListViewModel)
	{
		Border typeFilterBorder = new Border
		{
			ZIndex = 2,
			Stroke = Colors.Silver,
			StrokeThickness = 1,
			HorizontalOptions = LayoutOptions.Center,
			StrokeShape = new RoundRectangle
			{
				CornerRadius = new CornerRadius(5, 5, 5, 5)
			},
			Content = new CollectionView
			{
				Opacity = 0.9,
				ItemsSource = mapEntitiesListViewModel.SelectedTypeFilters,
				ItemTemplate = new DataTemplate(() =>
				{
					// Item templates get a filter wrapper as their BindingContext, not the view
					// model, so the view model is captured here to reach its command directly.
					return CreateTypeFilterTemplate(mapEntitiesListViewModel);
				})
			}
		}.Margins(103, 5, 0, 5);

		// The binding is OneWay, so only the view model's flag, toggled by the chevron command,
		// opens or closes the dropdown.
		return typeFilterBorder.Bind(Border.IsVisibleProperty,
			getter: (MapEntityListViewModel vm) => vm.IsTypeFilterVisible,
			mode: BindingMode.OneWay);

	}
	/// <summary>
	/// The checkbox's CommandParameter binding has no path, so it passes the row's
	/// ObservableMapEntityFilterWrapper itself to ChangeTypeFilterStateCommand on CheckedChanged.
	/// IsChecked is bound TwoWay to the wrapper's IsActive.
	/// </summary>
	private static Grid CreateTypeFilterTemplate(MapEntityListViewModel mapEntitiesListViewModel)
	{
		Style typeFilterLabelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");

		return new Grid
		{
			Padding = 5,
			Margin = 0,
			RowDefinitions =
			{
				new RowDefinition
				{
					Height = 30
				}
			},
			ColumnDefinitions =
			{
				new ColumnDefinition
				{
					Width = 35
				},
				new ColumnDefinition
				{
					Width = 100
				},
			}
		}.Children
		(
			new CheckBox()
			.Row(0)
			.Column(0)
			.CenterVertical()
			.Behaviors
			(
				new EventToCommandBehavior()
				{
					EventName = "CheckedChanged",
					Command = mapEntitiesListViewModel.ChangeTypeFilterStateCommand
				}.Bind(EventToCommandBehavior.CommandParameterProperty)
			)
			.Bind(CheckBox.IsCheckedProperty,
				getter: (Observables.ObservableMapEntityFilterWrapper fm) => fm.IsActive,
				setter: (Observables.ObservableMapEntityFilterWrapper fm, bool b) => fm.IsActive = b,
				mode: BindingMode.TwoWay),

			new Label
			{
				Style = typeFilterLabelStyle,
			}
			.Row(0)
			.Column(1)
			.CenterVertical()
			.Bind(Label.TextProperty,
				getter: (Observables.ObservableMapEntityFilterWrapper fme) => fme.Description)
			);
	}

	/// <summary>
	/// The chevron runs ToggleDatetimeOrderCommand, and its image follows DatetimeOrderedDesc
	/// through the shared converter.
	/// </summary>
	private static HorizontalStackLayout CreateOrderByDateTimeLayout(BindingBooleanToChevronConverter chevronConverter)
	{
		return new HorizontalStackLayout
		{
			WidthRequest = 125,
			Children =
			{
				new Label
				{
					WidthRequest = 113,
					Style = CreateLabelStyle(),
					Text = "Date and Time",
					FontAttributes = FontAttributes.Bold,
				}
				.Left()
				.CenterHorizontal(),
				new ImageButton
				{
					Source = "chevron_down_svgrepo_com.png",
					WidthRequest = 12,
					HeightRequest = 12,
					Aspect = Aspect.AspectFit,
					Background = Colors.Transparent
				}
				.Right()
				.CenterHorizontal()
				.BindCommand(nameof(MapEntityListViewModel.ToggleDatetimeOrderCommand))
				.Bind(ImageButton.SourceProperty,
				getter: (MapEntityListViewModel vm) => vm.DatetimeOrderedDesc,
				converter: chevronConverter)
			}
		};
	}

	/// <summary>
	/// Same layout as the date header, driven by ToggleDescriptionOrderCommand and
	/// DescriptionOrderedDesc.
	/// </summary>
	private static HorizontalStackLayout CreateOrderByDescriptionLayout(BindingBooleanToChevronConverter chevronConverter)
	{
		return new HorizontalStackLayout
		{
			WidthRequest = 125,
			Children =
			{
				new Label
				{
					WidthRequest = 113,
					Style = CreateLabelStyle(),
					Text = "Description",
					FontAttributes = FontAttributes.Bold,
				}
				.Left()
				.CenterHorizontal(),
				new ImageButton
				{
					Source = "chevron_down_svgrepo_com.png",
					WidthRequest = 12,
					HeightRequest = 12,
					Aspect = Aspect.AspectFit,
					Background = Colors.Transparent
				}
				.Right()
				.CenterHorizontal()
				.BindCommand(nameof(MapEntityListViewModel.ToggleDescriptionOrderCommand))
				.Bind(ImageButton.SourceProperty,
					getter: (MapEntityListViewModel vm) => vm.DescriptionOrderedDesc,
					converter: chevronConverter)
			}
		};
	}

	/// <summary>
	/// Single selection lets each tap produce one SelectedItem value, which the caller then resets
	/// to null.
	/// </summary>
	private static CollectionView CreateCollectionView(MapEntityListViewModel mapEntitiesListViewModel, Action<object?, PropertyChangedEventArgs> selectedItemChanged)
	{
		return new CollectionView
		{
			ItemsSource = mapEntitiesListViewModel.MapEntitiesList,
			ItemTemplate = new DataTemplate(CreateMapEntitiesTemplate),
			SelectionMode = SelectionMode.Single,
			Margin = 0,
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
			{
				ItemSpacing = 0,
			}
		}.Invoke(c =>
		{
			// The handler is attached once at creation and stays for the view's lifetime,
			// forwarding every property change unfiltered.
			c.PropertyChanged += new PropertyChangedEventHandler((s, e) =>
			{
				selectedItemChanged.Invoke(s, e);
			});
		});
	}
	/// <summary>
	/// Built once per displayed item. The string paths TypeString, DateTime and MapListDescription
	/// resolve against each item at runtime, so a missing property leaves its label empty instead
	/// of failing at compile time.
	/// </summary>
	private static Grid CreateMapEntitiesTemplate()
	{
		return new Grid
		{
			Padding = 0,
			Margin = 0,
			Style = ApplicationWrapper.TryGetStyle("gridContainedStyle"),
			RowDefinitions =
			{
				new RowDefinition { Height = 32 },
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
				new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
				new ColumnDefinition(GridLength.Star),
			}
		}
		.Children
			(
				new Label
				{
					WidthRequest = 125,
					Style = CreateLabelStyle(),
				}
					.Bind(Label.TextProperty, "TypeString")
					.Column(0),

				new Label
				{
					WidthRequest = 125,
					Style = CreateLabelStyle(),
				}
					.Bind(Label.TextProperty, "DateTime")
					.Column(1),

				new Label
				{
					Style = CreateLabelStyle(),
				}
					.Bind(Label.TextProperty, "MapListDescription")
					.Column(2)
			);
	}

	/// <summary>
	/// Returns a new Style on every call, so each label gets its own instance. Values set directly
	/// on a label, such as Text or FontAttributes, take precedence over these setters.
	/// </summary>
	private static Style CreateLabelStyle()
	{
		return new Style(typeof(Label))
		{
			Setters =
			{
				new Setter
				{
					// The labels are centred vertically in their 32-unit template row, use size 12
					// and have 5 units of padding on each side.
					Property = Label.VerticalOptionsProperty,
					Value = LayoutOptions.Center
				},
				new Setter
				{
					Property = Label.FontSizeProperty,
					Value = 12
				},
				new Setter
				{
					Property = Label.PaddingProperty,
					Value = new Thickness(5, 0, 5, 0)
				},
			}
		};
	}
}
