/*
 * Builds, in code, a page that lists the view model's email addresses with a Remove button on each
 * row, above a form for entering one. Selecting a row copies its four values into the view model
 * properties that the form's entries and check boxes bind to two-way, so the form fills with that
 * entry. Save runs the view model's AddCommand. Each row's Remove runs RemoveCommand, taken from
 * the page's view model, with that row's item as its parameter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Markup.LeftToRight;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;
using WatchfulModels;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;

using static WatchfulAppMaui.Helpers.ApplicatonResourceDictionaryNames;

namespace WatchfulAppMaui.Views;

public class EmailListPage : FooterPage
{
	/// <summary>
	/// Kept as a field because the selection handler writes to it directly. The list's ItemsSource
	/// is also read from it once, while the page is built, not bound. If EmailAddressCollection is
	/// later replaced with a new instance, the list keeps showing the old one.
	/// </summary>
	private readonly EmailListViewModel emailListViewModel;

	public EmailListPage(EmailListViewModel emailListViewModel)
	{
		this.emailListViewModel = emailListViewModel;
		// Child views inherit this context, so the form's bindings by bare property name resolve
		// against the view model. Row templates get their own item as context instead.
		BindingContext = emailListViewModel;

		ScrollView scrollView = new ScrollView
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
			Content = new VerticalStackLayout
			{
				Padding = 20,
				Spacing = 10,
				Children = { CreateCollectionViewBorder(), CreateEmailFormLayout() }
			}.FillHorizontal()
		};

		Content = scrollView;
	}

	Border CreateCollectionViewBorder()
	{
		// The 275 height fixes the list section's size: the title plus a 175-high inner scroll
		// view. A long list therefore scrolls inside it rather than pushing the form down.
		return new Border
		{
			HeightRequest = 275,
			Padding = 5,
			Content = CreateCollectionViewComponents()
		};
	}

	VerticalStackLayout CreateCollectionViewComponents()
	{
		return new VerticalStackLayout
		{
			Style = ApplicationWrapper.TryGetStyle("themedVerticalStackLayoutStyle"),
			Spacing = 10,
			Children =
			{
				new Label
				{
					FontSize = 18,
					TextDecorations = TextDecorations.Underline,
					FontAttributes = FontAttributes.Bold,
					Text = "Email List"
				},

				new ScrollView
				{
					HeightRequest = 175,
					HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
					Content = new CollectionView
					{
						ItemsSource = emailListViewModel.EmailAddressCollection,
						ItemTemplate = new DataTemplate(CreateCollectionViewTemplate),
						SelectionMode = SelectionMode.Single
					}
					.Invoke(c => c.PropertyChanged += (s, e) => HandleSelectedItemChanged(s, e))
				}.Paddings(5, 5, 5, 5)
			}
		};
	}

	/// <summary>
	/// Hooked to every property change of the CollectionView, so it filters on the name
	/// "SelectedItem" and ignores the rest.
	/// </summary>
	void HandleSelectedItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
	{
		if (args.PropertyName == "SelectedItem")
		{
			// This is null when the selection is cleared or the sender is not a CollectionView.
			// The early return then leaves the form's current values as they are.
			var emailAddress = (sender as CollectionView)?.SelectedItem as EmailAddress;
			if (emailAddress is null)
				return;

			// Values are copied, not bound to the item, so later edits in the form change the view
			// model's properties and not the listed EmailAddress.
			emailListViewModel.Address = emailAddress.Address;
			emailListViewModel.Description = emailAddress.Description;
			emailListViewModel.MainEmailList = emailAddress.MainEmailList;
			emailListViewModel.SecondaryEmailList = emailAddress.SecondaryEmailList;
		}
	}

	/// <summary>
	/// Row template with one 65-high row, five equal star columns and a final Auto column. Columns
	/// 0–3 show the item's fields, column 4 stays empty as a spacer, and Remove sits in the Auto
	/// column. The row's context is the EmailAddress, so the command comes from the first ancestor
	/// whose BindingContext is an EmailListViewModel. The "." paths pass the row item itself as the
	/// command parameter.
	/// </summary>
	Grid CreateCollectionViewTemplate()
	{

		return new Grid
				{
					Style = ApplicationWrapper.TryGetStyle("themedGridStyle"),
					RowDefinitions = new RowDefinitionCollection
							{
								new RowDefinition(65),
							},
					ColumnDefinitions = new ColumnDefinitionCollection
					{
								new ColumnDefinition(GridLength.Star),
								new ColumnDefinition(GridLength.Star),
								new ColumnDefinition(GridLength.Star),
								new ColumnDefinition(GridLength.Star),
								new ColumnDefinition(GridLength.Star),
								new ColumnDefinition(GridLength.Auto)

					},
					Children =
					{
						new Label()
								.Bind(Label.TextProperty, nameof(EmailAddress.Address))
								.Column(0)
								.CenterVertical()
								.Left(),

						new Label()
								.Bind(Label.TextProperty, nameof(EmailAddress.Description))
								.Column(1)
								.CenterVertical()
								.Left(),

						new Label()
								.Bind(Label.TextProperty, nameof(EmailAddress.MainEmailList))
								.Column(2)
								.CenterVertical()
								.Left(),

						new Label()
								.Bind(Label.TextProperty, nameof(EmailAddress.SecondaryEmailList))
								.Column(3)
								.CenterVertical()
								.Left(),

						new Button
								{
									Text = "Remove",
								}
								.Column(5)
								.CenterVertical()
								.Right()
								.Bind(Button.CommandParameterProperty, ".")
								.BindCommand("RemoveCommand", source:new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(EmailListViewModel), 1), parameterPath: "."),


					},

				}
				.Paddings(5,5,5,5);
		
	}

	/// <summary>
	/// Each label and input pair sits in its own horizontal stack. The outer horizontal stack
	/// places all four pairs and Save in one row.
	/// </summary>
	VerticalStackLayout CreateEmailFormLayout()
	{
		return new VerticalStackLayout
		{
			Spacing = 15,
			Children =
			{
				new Label
				{
					FontSize = 18,
					TextDecorations = TextDecorations.Underline,
					FontAttributes = FontAttributes.Bold,
					Text = "Add new Email Address"
				},

				new HorizontalStackLayout
				{
					Spacing = 10,
					Children =
					{
						new HorizontalStackLayout
						{
							Children =
							{
								new Label
								{
									Text = "Email Address:"
								}.CenterVertical(),

								new Entry
								{
									Placeholder = "Email Address"
								}
								.Bind(Entry.TextProperty, nameof(EmailListViewModel.Address), BindingMode.TwoWay)
								.CenterVertical()
							}
						},

						new HorizontalStackLayout
						{
							Children =
							{
								new Label
								{
									Text = "Description:"
								}.CenterVertical(),

								new Entry
								{
									Placeholder = "Description"
								}
								.Bind(Entry.TextProperty, nameof(EmailListViewModel.Description), BindingMode.TwoWay)
								.CenterVertical()
							}
						},

						new HorizontalStackLayout
						{
							Children =
							{
								new Label
								{
									// The check boxes write their state straight back to the view
									// model's list flags.
									Text = "Main List:"
								}.CenterVertical(),

								new CheckBox
								{
								}
								.Bind(CheckBox.IsCheckedProperty, nameof(EmailListViewModel.MainEmailList), BindingMode.TwoWay)
								.CenterVertical()
							}
						},

						new HorizontalStackLayout
						{
							Children =
							{
								new Label
								{
									Text = "Secondary List:"
								}.CenterVertical(),

								new CheckBox
								{
								}
								.Bind(CheckBox.IsCheckedProperty, nameof(EmailListViewModel.SecondaryEmailList), BindingMode.TwoWay)
								.CenterVertical()
							}
						},

						new Button
						{
							BackgroundColor = Colors.Green,
							Text= "Save",
						}
						.BindCommand(nameof(EmailListViewModel.AddCommand))
					}
				}
			}
		}.FillHorizontal().FillVertical();
	}
}
