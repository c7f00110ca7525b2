/*
 * Edits one latitude or longitude as a hemisphere toggle plus three integer fields for degrees,
 * whole minutes and minute decimals, and exposes the combined position as a two-way bindable
 * decimal-degree Value. Data flows two ways. A Value set from outside is split by Geographic into
 * parts and written into the controls. Any user edit rebuilds a number from all four controls and
 * assigns it to Value. The updatingFromCode flag is shared by both paths so that writing the
 * controls from Value does not loop back into recomputing Value.
 */
using System.ComponentModel;

using CommunityToolkit.Maui.Markup;

using Mapsui.Extensions;


using WatchfulModels.Enums;
using WatchfulModels.Utilities;

namespace WatchfulAppMaui.CustomContentView
{
    public class DdmEditor : ContentView
    {
        private Button hemisphere;
        private IntNumericOnlyEntry degrees;
        private IntNumericOnlyEntry minutes;
        private IntNumericOnlyEntry decimalMinutes;
        /// <summary>
        /// Fixed at construction; it picks N/S or E/W labels, the 90 or 180 degree cap, and how
        /// Value is split into parts.
        /// </summary>
        private LatOrLon latOrLon;
        /// <summary>
        /// True only while ValuePropertyChanged is writing control text; the TextChanged and
        /// Clicked handlers return early while it is set.
        /// </summary>
        private bool updatingFromCode;

        /// <summary>
        /// Two-way by default, so values rebuilt from the controls flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(DdmEditor), default(double), propertyChanged: ValuePropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Splits the new decimal-degree value into hemisphere, degrees, minutes and decimal
        /// minutes using this editor's latOrLon, then pushes each part into its control.
        /// </summary>
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((double)oldValue == (double)newValue)
            {
                return;
            }

            var control = (DdmEditor)bindable;
            var result = Geographic.DecimalDegreesToDegreesDecimalMinutes((double)newValue, control.latOrLon);

            // Set before the writes so each entry's TextChanged handler does not rebuild Value
            // from half-updated fields; cleared afterwards so user edits take effect again.
            control.updatingFromCode = true;

            // Text is written only when it differs, which avoids raising TextChanged for fields
            // that already show the right part.
            if (control.hemisphere.Text != result.hemisphere.ToString())
            {
                control.hemisphere.Text = result.hemisphere.ToString();
            }

            if (control.degrees.Text != result.degrees.ToString())
            {
                control.degrees.Text = result.degrees.ToString();
            }

            if (control.minutes.Text != result.minutes.ToString())
            {
                control.minutes.Text = result.minutes.ToString();
            }

            if (control.decimalMinutes.Text != result.decimalMinutes.ToString())
            {
                control.decimalMinutes.Text = result.decimalMinutes.ToString();
            }

            control.updatingFromCode = false;
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// degreesMaxLength limits typed characters, while the numeric cap is 90 for latitude and
        /// 180 for longitude. Value starts at its default without firing ValuePropertyChanged, so
        /// the entries start empty with placeholders and the button shows N or E.
        /// </summary>
        public DdmEditor(LatOrLon latOrLon, int degreesMaxLength)
        {
            this.latOrLon = latOrLon;

            hemisphere = CreateHemisphereButton(latOrLon);
            degrees = CreateNumericOnlyEntry(degreesMaxLength, latOrLon == LatOrLon.Lat ? 90 : 180);
            // Minutes take two digits and decimal minutes three, e.g. 51 and 250 for 51.250
            // minutes.
            minutes = CreateNumericOnlyEntry(2);
            decimalMinutes = CreateNumericOnlyEntry(3);
            PropertyChanged += DdmEditor_PropertyChanged;

            Content = new HorizontalStackLayout()
            {
                Spacing = 3,
                Children =
                {
                    hemisphere,
                    degrees,
                    new Label() { Style = CreateLabelStyle() }.Text("º"),
                    minutes,
                    new Label() { Style = CreateLabelStyle() }.Text("."),
                    decimalMinutes,
                    new Label() { Style = CreateLabelStyle() }.Text("'")
                }
            };
        }

        /// <summary>
        /// Copies this view's IsEnabled onto the button and the three entries whenever it changes;
        /// other property changes are ignored.
        /// </summary>
        private void DdmEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
            {
                hemisphere.IsEnabled = IsEnabled;
                degrees.IsEnabled = IsEnabled;
                minutes.IsEnabled = IsEnabled;
                decimalMinutes.IsEnabled = IsEnabled;
            }
        }

        /// <summary>
        /// Builds a button that toggles between the axis's two hemispheres: N/S for latitude, E/W
        /// for longitude, starting on N or E.
        /// </summary>
        private Button CreateHemisphereButton(LatOrLon latOrLon)
        {
            var hemisphere1 = latOrLon == LatOrLon.Lat ? CardinalDirection.N : CardinalDirection.E;
            var hemisphere2 = latOrLon == LatOrLon.Lat ? CardinalDirection.S : CardinalDirection.W;

            var button = new Button()
            {
                Style = CreateHemisphereButtonStyle(),
                Text = hemisphere1.ToString()
            };

            button.Clicked += (s, e) =>
            {
                if (updatingFromCode)
                {
                    return;
                }

                // Flips the label, so N becomes S and any other text becomes N. It then rebuilds
                // Value from all fields so the hemisphere change reaches the bound value.
                hemisphere.Text = (hemisphere.Text == hemisphere1.ToString() ? hemisphere2 : hemisphere1).ToString();
                Value = GetCoordinateValue();
            };

            return button;
        }

        private Style CreateHemisphereButtonStyle() => new Style(typeof(Button)) 
        { 
            Setters =
            {
                new Setter { Property = Button.FontSizeProperty, Value = 12},
                new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Button.TextProperty, Value = TextAlignment.Center }
            }
        };

        private Style CreateLabelStyle() => new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 12 },
                new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
            }
        };

        /// <summary>
        /// Creates a non-negative integer entry; a null maxValue leaves the top open. The
        /// placeholder is one zero per allowed character, e.g. a length of 3 gives 000.
        /// </summary>
        private IntNumericOnlyEntry CreateNumericOnlyEntry(int entryMaxLength, int? maxValue = null)
        {
            var entry = new IntNumericOnlyEntry(minValue: 0, maxValue: maxValue)
            {
                FontSize = 12,
                Placeholder = "".PadLeft(entryMaxLength, '0'),
                MaxLength = entryMaxLength
            };

            // A dynamic resource, so the entry restyles if the CoordinatesEntry resource is
            // replaced while running.
            entry.SetDynamicResource(VisualElement.StyleProperty, "CoordinatesEntry");
            // Every user edit rebuilds Value from all four controls, not just from this one.
            entry.TextChanged += (s, e) =>
            {
                if (updatingFromCode)
                {
                    return;
                }

                Value = GetCoordinateValue();
            };

            return entry;
        }

        /// <summary>
        /// Rebuilds decimal degrees from the controls. Minutes and decimal minutes are joined with
        /// a separator and parsed as one number, e.g. 51 and 250 give 51.250 minutes. Empty or
        /// non-integer fields count as 0.
        /// </summary>
        private double GetCoordinateValue()
        {
            var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Joining with the current culture's separator keeps double.Parse, which also reads
            // with the current culture, from misreading the string where that separator is a
            // comma.
            var mins = double.Parse(ToInt(minutes.Text) + separator + ToInt(decimalMinutes.Text));
            // The button text is only ever set to one of the two direction names, by the toggle or
            // by ValuePropertyChanged, so it maps back to a CardinalDirection.
            var hemi = Enum.Parse<CardinalDirection>(hemisphere.Text);
            var deg = int.Parse(ToInt(degrees.Text));

            return Geographic.DegreesDecimalMinutesToDecimalDegrees(hemi, deg, mins, 5);
        }

        /// <summary>
        /// Returns the text unchanged when it parses as an int, so leading zeros survive. As
        /// decimal minutes, 05 stays 05 and yields 0.05 rather than 0.5. Blank or unparsable text
        /// becomes 0.
        /// </summary>
        private string ToInt(string value)
        { 
            if (string.IsNullOrWhiteSpace(value))
            {
                return "0";
            }

            return int.TryParse(value, out var result) ? value : "0";
        }
    }
}
