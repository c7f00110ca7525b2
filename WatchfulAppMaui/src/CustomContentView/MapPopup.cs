/*
 * Base for map popups: the constructor binds the popup to its view model, and derived popups call
 * CreateMapPopupLayout to wrap their content in a shared frame. The frame is a rounded,
 * primary-colored border around a three-row grid: a header whose title and Close button bind to
 * HeaderTitle and ClosePopupCommand, the derived content, and a footer with up to four action
 * buttons. Styles and colors are read from application resources when the layout is built.
 */
using WatchfulAppMaui.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;
using Microsoft.Maui.Controls.Shapes;
using WatchfulAppMaui.Helpers;

namespace WatchfulAppMaui.CustomContentView
{
    /// <summary>
    /// Abstract, so it is only created through a derived popup.
    /// </summary>
    public abstract class MapPopup : ContentView
    {
        /// <summary>
        /// Protected so derived popups can share one description length range of 2 to 400
        /// characters.
        /// </summary>
        protected const int minDescriptionChars = 2;
        protected const int maxDescriptionChars = 400;

        protected MapPopup(ViewModels.MapPopups.MapPopupViewModel viewModel)
        {            
            // The bindings in the layout built below resolve against this view model once that
            // layout sits inside the popup.
            BindingContext = viewModel;
        }

        /// <summary>
        /// Nothing in this class sets it, so it stays false unless a derived popup sets it.
        /// </summary>
        public bool HasUnsavedChanges { get; protected set; }

        /// <summary>
        /// Sets the buttons style to make them appear at equal widths with no spacing between them. 
        /// Null buttons are skipped.
        /// <para></para>
        /// Usage: ApplyMapPopupActionButtonStyle(mapPopupActionButton1, mapPopupActionButton2, mapPopupActionButton3, mapPopupActionButton4)
        /// </summary>
        private void ApplyMapPopupActionButtonStyle(params Button?[] buttons)
        {
            // Looked up once and shared by every non-null button.
            Style? mapPopupActionButtonStyle = ApplicationWrapper.TryGetStyle("smMapPopupActionButtonStyle");

            foreach (var button in buttons)
            {
                if (button is null)
                    continue;

                button.Style = mapPopupActionButtonStyle;
            }
        }


        /// <summary>
        /// Builds the frame but does not assign it to Content; the caller places the returned
        /// border. Each null button leaves an empty footer slot.
        /// </summary>
        protected Border CreateMapPopupLayout(ContentView mainContentView,
            Button? mapPopupActionButton1 = null, Button? mapPopupActionButton2 = null,
            Button? mapPopupActionButton3 = null, Button? mapPopupActionButton4 = null)
        {
            ApplyMapPopupActionButtonStyle(mapPopupActionButton1, mapPopupActionButton2, mapPopupActionButton3, mapPopupActionButton4);

            // Red is passed as the fallback stroke color for the Primary lookup.
            Color primaryColor = ApplicationWrapper.TryGetColor("Primary", Colors.Red);
            Style? primaryGridStyle = ApplicationWrapper.TryGetStyle("primaryGridStyle");
            Style? themedGridStyles = ApplicationWrapper.TryGetStyle("themedGridStyle");
            Style? transparentButtonStyle = ApplicationWrapper.TryGetStyle("transparentButtonStyle");
            Style? themedBorderStyle = ApplicationWrapper.TryGetStyle("themedBorderStyle");

            // Rows are 50 high for the header, the remaining height for the content and 50 for the
            // footer, in one star-width column.
            Border border = new Border()
            {
                Stroke = primaryColor,
                StrokeShape = new RoundRectangle()
                {
                    Style = themedBorderStyle,
                    CornerRadius = new CornerRadius(5),
                },
                Content = new Grid()
                {
                    Style = themedGridStyles,
                    RowDefinitions =
                    {
                        new RowDefinition(50),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(50),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                    },
                    Children =
                    {
                        new Grid()
                        {
                            // The header splits into a stretching title column and a 60-wide
                            // column for the Close button.
                            Style = primaryGridStyle,
                            Padding = 5,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(60)
                            },
                            Children =
                            {
                                new Label()
                                {
                                    Padding = 5,
                                    FontSize = 12,
                                    TextColor = Colors.White,
                                }.Bind(Label.TextProperty, nameof(ViewModels.MapPopups.MapPopupViewModel.HeaderTitle)).Column(0).Start().CenterVertical(),

                                new Button()
                                {
                                    Style = transparentButtonStyle,
                                    Padding = 5,
                                    TextColor = Colors.White,
                                    Text = "Close",
                                }.BindCommand(nameof(ViewModels.MapPopups.MapPopupViewModel.ClosePopupCommand)).Column(1).End().CenterVertical()
                            }
                        }.Row(0).Column(0).FillHorizontal(),

                        new ContentView()
                        {
                           Padding = 10,
                           Content = mainContentView
                        }.Row(1).Column(0),

                        new Grid() 
                        { 
                            Style = primaryGridStyle,
                            RowDefinitions =
                            {
                                new RowDefinition(50)
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition(83),
                                new ColumnDefinition(83),
                                new ColumnDefinition(83),
                                new ColumnDefinition(83),
                            },
                            Children =
                            {
                                new ContentView()
                                {
                                    // Each button sits in its own ContentView in a fixed 83-wide
                                    // column, so the footer is 4 times 83 = 332 units wide and a
                                    // null button leaves its column blank.
                                    Content = mapPopupActionButton1
                                }.Column(0),

                                new ContentView()
                                {
                                    Content = mapPopupActionButton2
                                }.Column(1),

                                new ContentView()
                                {
                                    Content = mapPopupActionButton3
                                }.Column(2),

                                new ContentView()
                                {
                                    Content = mapPopupActionButton4
                                }.Column(3),
                            }
                        }.Row(2)
                    }
                }
            };

            // The border sets no BindingContext of its own, so it inherits one from wherever it is
            // placed.
            return border;
        }
    }
}
