/*
 * Builds a login screen: a 300-wide rounded border centered in a grid, holding a credentials form
 * and a logged-in summary. Both views bind their visibility to IsLoggedIn. The form's binding goes
 * through the injected converter, while the summary binds directly. Login, Logout and "Go to
 * Project Page" each invoke the matching view model command.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;

using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.ViewModels;
using WatchfulModels;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;
using static WatchfulAppMaui.Helpers.ApplicatonResourceDictionaryNames;

namespace WatchfulAppMaui.Views;

public class LoginPage : FooterPage
{
	private readonly LoginViewModel loginViewModel;
	private readonly UserState userState;
	private readonly BindingInverseBooleanConverter bindingInverseBooleanConverter;

	public LoginPage(LoginViewModel loginViewModel, UserState userState, BindingInverseBooleanConverter bindingInverseBooleanConverter)
	{
		this.loginViewModel = loginViewModel;
		this.userState = userState;
		this.bindingInverseBooleanConverter = bindingInverseBooleanConverter;
		// Every binding below uses a bare property name and resolves against this view model.
		this.BindingContext = loginViewModel;

		var outerVerticalStackLayout = new VerticalStackLayout
		{
			Style = ApplicationWrapper.TryGetStyle("loginLayout"),
			Spacing = 10,
			Padding = 20,
			Children =
			{
				CreateLoginStackLayout(),
				CreateLoggedInStackLayout()
			}
		}
		.Center();

		var border = new Border
		{
			WidthRequest = 300,
			StrokeShape = new RoundRectangle
			{
				CornerRadius = 5
			},
			Content = outerVerticalStackLayout

		}.Center();

		// The grid fills the page, so Center on the border places it in the middle in both
		// directions.
		var grid = new Grid()
		.FillHorizontal().FillVertical();

		grid.Children.Add(border);

		Content = grid;
	}

	VerticalStackLayout CreateLoginStackLayout()
	{
		// Entry.Text binds two-way by default, so typed username, password and MMSI reach the view
		// model without an explicit mode. MaxLength limits the MMSI to 9 characters but does not
		// restrict them to digits.
		return new VerticalStackLayout
		{
			Spacing = 10,
			Children =
			{
				new Label
				{
					Text = "Username:",
				},
				new Entry
				{
					WidthRequest = 280,
					Placeholder ="Username"
				}
				.Bind(Entry.TextProperty, nameof(LoginViewModel.Username)),

				new Label
				{
					Text = "Password:",

				},
				new Entry
				{
					WidthRequest = 280,
					IsPassword = true,
					Placeholder ="Password"
				}
				.Bind(Entry.TextProperty, nameof(LoginViewModel.Password)),

				new Label
				{
					Text = "Vessel MMSI:",

				},
				new Entry
				{
					WidthRequest = 280,
					MaxLength = 9,
					Placeholder = "MMSI"
				}
				.Bind(Entry.TextProperty, nameof(LoginViewModel.Mmsi)),

				new Button
				{
					WidthRequest = 280,
					Text = "Login",
					BackgroundColor = Colors.Green

				}
				.BindCommand(nameof(LoginViewModel.LoginCommand))
			}
		}.Bind(VerticalStackLayout.IsVisibleProperty, nameof(loginViewModel.IsLoggedIn), BindingMode.OneWay, converter: bindingInverseBooleanConverter);
	}

	/// <summary>
	/// Shows read-only labels bound to the same Username and Mmsi properties the form edits, with
	/// buttons for LogoutCommand and GoToProjectPageCommand. It is visible when IsLoggedIn is true.
	/// </summary>
	VerticalStackLayout CreateLoggedInStackLayout()
	{
		return new VerticalStackLayout
		{
			Spacing = 10,
			WidthRequest = 280,
			Children =
			{
				new VerticalStackLayout
				{
					Spacing = 10,
					Children =
					{
						new Label
						{
							Text = "Username:",
							FontAttributes = FontAttributes.Bold
						},

						new Label()
							.Bind(Label.TextProperty, nameof(LoginViewModel.Username)),

						new Label
						{
							Text = "Vessel MMSI:",
							FontAttributes = FontAttributes.Bold
						},

						new Label ()
							.Bind(Label.TextProperty, nameof(LoginViewModel.Mmsi))
					}
				}.Paddings(10, 5, 10, 5),

				new Button
				{
					WidthRequest = 280,
					Text= "Logout",
					BackgroundColor= Colors.Red,
				}
				.BindCommand(nameof(LoginViewModel.LogoutCommand)),

				new Button
				{
					Text = "Go to Project Page",

				}
				.BindCommand(nameof(LoginViewModel.GoToProjectPageCommand))
			}
		}.Bind(VerticalStackLayout.IsVisibleProperty, nameof(LoginViewModel.IsLoggedIn));
	}
}
