/*
 * Builds a stream-connections page in code: a bordered list of saved connections above a bordered
 * editor for one connection's settings. The page's BindingContext is the injected view model, so
 * the string paths in the bindings below resolve against it. An exception is the item template,
 * where rows are bound to individual connections. The view model drives almost all behaviour
 * through its properties and commands; the page holds no connection state of its own.
 * IsDataBeingRead is the shared switch: while it is true, the list, pickers, entries, radio
 * buttons and the New and Save buttons are disabled, and Read and Stop swap visibility.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Markup.LeftToRight;
using Microsoft.Extensions.Configuration;
using WatchfulAppMaui.BindingConverters;
using WatchfulAppMaui.Helpers;
using WatchfulAppMaui.Services;
using WatchfulAppMaui.ViewModels;
using WatchfulModels.Connections;
using WatchfulModels.Utilities;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace WatchfulAppMaui.Views;

/// <summary>
/// A footer page whose whole content is one scroll view, built once in the constructor.
/// </summary>
public class StreamConnectionsPage : FooterPage
{
	/// <summary>
	/// Kept so the builder methods can read collections such as StreamConnections and
	/// SerialPortNames directly, as fixed ItemsSource values rather than bindings.
	/// </summary>
	readonly StreamConnectionsViewModel streamConnectionsViewModel;
    /// <summary>
    /// One injected converter instance is reused by the list and New button bindings. The editor
    /// controls below each create their own InvertedBoolConverter instead, for the same inversion.
    /// </summary>
    readonly BindingInverseBooleanConverter bindingInverseBooleanConverter;
	/// <summary>
	/// The view model and converter are assigned before the layout is built because the builder
	/// methods read both fields.
	/// </summary>
	public StreamConnectionsPage(IConfiguration configuration, StreamConnectionsViewModel streamConnectionsViewModel, BindingInverseBooleanConverter bindingInverseBooleanConverter)
	{
        this.streamConnectionsViewModel = streamConnectionsViewModel;
        this.bindingInverseBooleanConverter = bindingInverseBooleanConverter;
        // Set before any control is created, so every Bind call made below finds the view model as
        // its inherited source.
        BindingContext = streamConnectionsViewModel;

        // Stacks the list border above the details border. The always-visible horizontal scroll
        // bar lets wide rows be scrolled sideways instead of being cut off.
        var mainScrollView = new ScrollView
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
            Content = new VerticalStackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children =
                {
                    CreateConnectionsScrollView(),
                    CreateConnectionDetailsIView()
                }
            }.FillHorizontal()
        };

        Content = mainScrollView;
    }

    /// <summary>
    /// The 275 border height has to hold the title, the 175-high list and the New button together.
    /// </summary>
    Border CreateConnectionsScrollView() => new Border()
    {
        HeightRequest = 275,
        Padding = 5,
        Content = CreateConnectionsListStackLayout()
    };

    /// <summary>
    /// The list's selected item is two-way bound to SelectedStreamConnection, so picking a row
    /// changes what the editor shows. Setting that property from code moves the highlight the other
    /// way. While data is being read, the inverse converter turns IsDataBeingRead true into
    /// IsEnabled false, which locks the selection.
    /// </summary>
    VerticalStackLayout CreateConnectionsListStackLayout()
    {
        // The style is looked up by key through ApplicationWrapper.TryGetStyle when the page is
        // built.
        return new VerticalStackLayout
        {
            Style = ApplicationWrapper.TryGetStyle("themedVerticalStackLayoutStyle"),
            Spacing = 10,
            Children =
            {
                // Title
                new Label
                {
                    // Fixed heading; the details section's heading is bound instead.
                    Text = "Stream Connections",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextDecorations = TextDecorations.Underline
                },
                new ScrollView()
                {
                    HeightRequest = 175,
                    Content = new CollectionView
                    {
                        ItemsSource = streamConnectionsViewModel.StreamConnections,
                        ItemTemplate = new(CreateCollectionViewTemplate),
                        SelectionMode = SelectionMode.Single,
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                        {
                            ItemSpacing = 0
                        }
                    }.Invoke(collectionView => collectionView.SelectionChanged += HandleSelectionChangedEvent)
                    .Bind(CollectionView.SelectedItemProperty, nameof(StreamConnectionsViewModel.SelectedStreamConnection), BindingMode.TwoWay)
                    .Bind(CollectionView.IsEnabledProperty, nameof(StreamConnectionsViewModel.IsDataBeingRead), BindingMode.OneWay, converter: bindingInverseBooleanConverter)
                }.Paddings(5, 5, 5, 5),
                new Button
                {
                    Text = "New"
                }.BindCommand(nameof(StreamConnectionsViewModel.ResetCommand))
                .Start()
                .Bind(CollectionView.IsVisibleProperty, nameof(StreamConnectionsViewModel.IsNewConnection), BindingMode.OneWay, converter: bindingInverseBooleanConverter)
                .Bind(CollectionView.IsEnabledProperty, nameof(StreamConnectionsViewModel.IsDataBeingRead), BindingMode.OneWay, converter: bindingInverseBooleanConverter)
            },
        };
    }

    /// <summary>
    /// Runs on every selection change, but acts only when the selection becomes empty, for example
    /// after the view model clears SelectedStreamConnection.
    /// </summary>
    void HandleSelectionChangedEvent(object sender, SelectionChangedEventArgs e)
    {
        // Removing focus from the list when nothing is selected leaves no row looking active. A
        // change to a non-empty selection passes through untouched.
        if (e.CurrentSelection.Count == 0 && sender is CollectionView collectionView)
            collectionView.Unfocus();
    }

    /// <summary>
    /// Each row's BindingContext is an IStreamConnection, not the page's view model. The
    /// path "." in the first label shows the item's ToString() text. The Remove button passes the
    /// item itself as its command parameter. It reaches RemoveConnectionCommand through the first
    /// ancestor whose BindingContext is a StreamConnectionsViewModel, because a plain path would
    /// look on the DTO.
    /// </summary>
    Grid CreateCollectionViewTemplate()
    {
        // The two star columns split the width left after the Auto column equally. The Auto column
        // is only as wide as the Remove button. Each row is a fixed 65 units high.
        var datagrid = new Grid()
        {
            Style = ApplicationWrapper.TryGetStyle("gridContainedStyle"),
            RowDefinitions =
            {
                new RowDefinition(65)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            Children =
            {
                new Label()
                    .Bind(Label.TextProperty, path: ".")
                    .Column(0)
                    .CenterVertical()
                    .Left(),
                new Label()
                    .Bind(Label.TextProperty, nameof(IStreamConnection.Description))
                    .Column(1)
                    .CenterVertical()
                    .Left(),
                new Button
                {
                    Text = "Remove"
                }.Column(2)
                    .CenterVertical()
                    .Right()
                    .Bind(Button.CommandParameterProperty, path: ".")
                    .Bind(Button.CommandProperty, nameof(StreamConnectionsViewModel.RemoveConnectionCommand),
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StreamConnectionsViewModel), 1)),
            }
        };
        // Padding is applied after the initializer on the finished grid. It does not replace any
        // padding set by the looked-up style until this call runs.
        datagrid.Paddings(5, 5, 5, 5);

        return datagrid;
    }

    /// <summary>
    /// Wraps the editor in a border with 10 units of padding. Unlike the list border, it has no
    /// fixed height, so it grows with whichever details section is visible.
    /// </summary>
    Border CreateConnectionDetailsIView()
    {
        return new Border()
        {
            Padding = 10,
            Content = CreateConnectionDetailsStackLayout()
        };
    }

    /// <summary>
    /// The heading text comes from ConnectionDetailsTitle, so the view model decides how to title a
    /// new or existing connection. Both radio buttons share one group and two-way bind the same
    /// enum property. Each one is checked only when ConnectionTypeSelected equals its own
    /// parameter. Checking one writes that parameter back through the converter, which in turn
    /// switches which details section is shown.
    /// </summary>
    VerticalStackLayout CreateConnectionDetailsStackLayout()
    {
        return new VerticalStackLayout
        {
            Spacing = 15,
            Children =
            {
                // Title
                new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextDecorations = TextDecorations.Underline
                }.Bind(Label.TextProperty, nameof(StreamConnectionsViewModel.ConnectionDetailsTitle)),
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new RadioButton
                        {
                            // This initial check is set in the initializer, before the IsChecked
                            // binding is attached. Once attached, the view model's
                            // ConnectionTypeSelected value decides the state.
                            IsChecked = true,
                            Content = "Serial Port",
                            GroupName = "typeOfConnections",
                        }.Bind(
                            RadioButton.IsCheckedProperty,
                            nameof(StreamConnectionsViewModel.ConnectionTypeSelected),
                            BindingMode.TwoWay,
                            converter: new BindingEnumToBooleanConverter(),
                            converterParameter: ConnectionTypeSelected.SerialPortConnnectionSelected
                        ).Bind(
                            RadioButton.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()
                        ),
                        new RadioButton
                        {
                            Content = "TCP/IP",
                            GroupName = "typeOfConnections",
                        }.Bind(
                            RadioButton.IsCheckedProperty,
                            nameof(StreamConnectionsViewModel.ConnectionTypeSelected),
                            BindingMode.TwoWay,
                            converter: new BindingEnumToBooleanConverter(),
                            converterParameter: ConnectionTypeSelected.TcpSocketConnectionSelected)
                        .Bind(
                            RadioButton.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()
                        )
                    }
                },
                CreateSerialPortDetailsStackLayout(),
                CreateTcpSocketDetailsStackLayout(),
                CreateDataBeingReadStackLayout()
            }
        }.FillVertical().FillHorizontal();
    }

    /// <summary>
    /// Holds the serial port fields: port name, baud rate and description. The section is visible
    /// only while ConnectionTypeSelected equals SerialPortConnnectionSelected, because
    /// EnumToBoolConverter compares the bound value with the converter parameter. The TCP section
    /// uses a different parameter, so the two are never visible together.
    /// </summary>
    VerticalStackLayout CreateSerialPortDetailsStackLayout()
    {
        return new VerticalStackLayout
        {
            Spacing = 5,
            Children =
            {
                new HorizontalStackLayout
                {
                    // The port picker's ItemsSource is the view model's SerialPortNames
                    // collection, assigned once. SelectedIndex 0 is set before the two-way
                    // SelectedItem binding to PortName is attached. The Refresh button invokes
                    // RefreshPortNamesCommand and, unlike the pickers, has no IsEnabled binding to
                    // IsDataBeingRead.
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            Text = "Port Name:"
                        }.Center(),
                        new Picker()
                        {
                            ItemsSource = streamConnectionsViewModel.SerialPortNames,
                            SelectedIndex = 0,
                        }.Center().Bind(
                            Picker.SelectedItemProperty,
                            nameof(StreamConnectionsViewModel.PortName),
                            BindingMode.TwoWay).Bind(
                            Picker.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()),
                        new Button
                        {
                            Text = "Refresh Port Names"
                        }.BindCommand(nameof(StreamConnectionsViewModel.RefreshPortNamesCommand)
                        )
                    }
                },
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            // The baud rate choices come from the static
                            // NetworkAddresses.BaudRates list. The chosen item is written back to
                            // BaudRate through a two-way binding.
                            Text = "Baudrate:"
                        }.Center(),
                        new Picker()
                        {
                            ItemsSource = NetworkAddresses.BaudRates,
                            SelectedIndex = 0,
                        }.Center().Bind(
                            Picker.SelectedItemProperty,
                            nameof(StreamConnectionsViewModel.BaudRate),
                            BindingMode.TwoWay)
                        .Bind(
                            Picker.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()),
                    }
                },
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            // This Description entry and the one in the TCP section both two-way
                            // bind the same view model property. Text typed here therefore appears
                            // there when the connection type is switched. MaxLength caps input at
                            // 20 characters.
                            Text = "Description:"
                        }.Center(),
                        new Entry
                        {
                            MaxLength = 20,
                        }
                        .Center().
                        Bind(
                            Entry.TextProperty,
                            nameof(StreamConnectionsViewModel.Description),
                            BindingMode.TwoWay)
                        .Bind(
                            Entry.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter())
                    }
                }
            }
        }.Bind(CollectionView.IsVisibleProperty, nameof(StreamConnectionsViewModel.ConnectionTypeSelected), BindingMode.Default,
            converter: new EnumToBoolConverter(), converterParameter: ConnectionTypeSelected.SerialPortConnnectionSelected); 
    }

    /// <summary>
    /// Holds the TCP fields: IP address, port and description. It is visible only while
    /// ConnectionTypeSelected equals TcpSocketConnectionSelected. Each entry is disabled while data
    /// is being read.
    /// </summary>
    VerticalStackLayout CreateTcpSocketDetailsStackLayout()
    {
        return new VerticalStackLayout
        {
            Children =
            {
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            Text = "IP Address:"
                        }.Center(),
                        new Entry().
                        Center().
                        Bind(
                            Entry.TextProperty,
                            nameof(StreamConnectionsViewModel.IpAddress),
                            BindingMode.TwoWay).
                        Bind(
                            Entry.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter())
                    }
                },
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            // MaxLength 5 fits the largest TCP port number, 65535, which has five
                            // digits. The text is still free-form and is passed to PortNumber
                            // through a two-way binding.
                            Text = "Port:"
                        }.Center(),
                        new Entry()
                        {
                            MaxLength = 5
                        }.
                        Center().
                        Bind(
                            Entry.TextProperty,
                            nameof(StreamConnectionsViewModel.PortNumber),
                            BindingMode.TwoWay)
                        .Bind(
                            Entry.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter())
                    }
                },
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label
                        {
                            // Shares the Description property with the serial section's entry; see
                            // the note there.
                            Text = "Description:"
                        }.Center(),
                        new Entry
                        {
                            MaxLength = 20,
                        }
                        .Center().
                        Bind(
                            Entry.TextProperty,
                            nameof(StreamConnectionsViewModel.Description),
                            BindingMode.TwoWay)
                        .Bind(
                            Entry.IsEnabledProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter())
                    }
                }
            }
        }.Bind(CollectionView.IsVisibleProperty, nameof(StreamConnectionsViewModel.ConnectionTypeSelected), BindingMode.Default,
            converter: new EnumToBoolConverter(), converterParameter: ConnectionTypeSelected.TcpSocketConnectionSelected); ;
    }

    /// <summary>
    /// Holds the action buttons and a live readout. Read and Stop bind IsVisible to IsDataBeingRead
    /// in opposite senses. When reading starts, Read hides and Stop appears, and when it ends they
    /// swap back, so exactly one of the two is shown. The readout label below follows DataBeingRead
    /// one-way.
    /// </summary>
    VerticalStackLayout CreateDataBeingReadStackLayout()
    {
        return new VerticalStackLayout()
        {
            Spacing = 5,
            Children =
            {
                new HorizontalStackLayout
                {
                    // CollectionView.IsVisibleProperty and IsEnabledProperty are the inherited
                    // VisualElement properties, so binding them through that class still applies
                    // them to these buttons.
                    Spacing = 5,
                    Children =
                    {
                        new Button()
                        {
                            // Save stays visible at all times but is disabled while reading, so a
                            // connection cannot be saved mid-read.
                            BackgroundColor = Colors.Green,
                            Text = "Save",
                        }
                        .BindCommand(nameof(StreamConnectionsViewModel.SaveConnectionCommand))
                        .Start()
                        .Bind(
                            CollectionView.IsEnabledProperty, 
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()
                            ),
                        new Button
                        {
                            Text = "Read Connection Data"
                        }
                        .BindCommand(nameof(StreamConnectionsViewModel.ReadConnectionCommand))
                        .Start()
                        .Bind(
                            CollectionView.IsVisibleProperty,
                            nameof(StreamConnectionsViewModel.IsDataBeingRead),
                            BindingMode.OneWay,
                            converter: new InvertedBoolConverter()
                        ),
                        new Button
                        {
                            Text = "Stop Reading Connection Data",
                            BackgroundColor = Colors.Red,
                        }
                        .Bind(CollectionView.IsVisibleProperty, nameof(StreamConnectionsViewModel.IsDataBeingRead), BindingMode.Default)
                        .BindCommand(nameof(StreamConnectionsViewModel.StopReadingConnectionCommand))
                        .Start()
                    }
                },
                new HorizontalStackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        new Label{
                            // The label next to this one shows whatever string the view model puts
                            // in DataBeingRead and updates as that property raises change
                            // notifications.
                            Text = "Data Being Received:",
                        },
                        new Label()
                            .Bind(
                                Label.TextProperty,
                                nameof(StreamConnectionsViewModel.DataBeingRead),
                                BindingMode.OneWay)
                    }
                }
            }
        };
    }
}
