using System.Collections;

using CommunityToolkit.Maui.Markup;

using WatchfulAppMaui.Helpers;

using WatchfulModels.Utilities.Measurements;

namespace WatchfulAppMaui.CustomContentView
{
    /// <summary>
    /// Edits bearing (0 to 360), distance (0 or more) and its unit. Distance is expressed in the
    /// unit shown by the picker.
    /// </summary>
    public class DistanceBearingEditor : ContentView
    {
        public static readonly BindableProperty BearingProperty =
            BindableProperty.Create(nameof(Bearing), typeof(double), typeof(DistanceBearingEditor), default(double), propertyChanged: BearingPropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty DistanceProperty =
            BindableProperty.Create(nameof(Distance), typeof(double), typeof(DistanceBearingEditor), default(double), propertyChanged: DistancePropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create(nameof(Unit), typeof(MeasurementUnits), typeof(DistanceBearingEditor), null, propertyChanged: UnitSelectedIndexPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        private IntNumericOnlyEntry bearingEntry;
        private DecimalNumericOnlyEntry distanceEntry;
        private Picker measurementUnitPicker;
        /// <summary>
        /// Raised while property callbacks write the inputs, so their change handlers do not set
        /// the properties again.
        /// </summary>
        private bool updatingFromCode;

        private static void BearingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DistanceBearingEditor)bindable;
            control.updatingFromCode = true;
            control.bearingEntry.Text = ((double)newValue).ToString("0");
            control.updatingFromCode = false;
        }

        private static void DistancePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DistanceBearingEditor)bindable;
            control.updatingFromCode = true;
            control.distanceEntry.Text = ((double)newValue).ToString();
            control.updatingFromCode = false;
        }

        private static void UnitSelectedIndexPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DistanceBearingEditor)bindable;
            control.updatingFromCode = true;
            // Unit is used directly as a picker index. That matches the Enum.GetNames order only
            // while the enum values run 0, 1, 2… in declaration order.
            control.measurementUnitPicker.SelectedIndex = (int)newValue;
            control.updatingFromCode = false;
        }

        public double Bearing
        {
            get => (double)GetValue(BearingProperty);
            set => SetValue(BearingProperty, value);
        }

        public double Distance
        {
            get => (double)GetValue(DistanceProperty);
            set => SetValue(DistanceProperty, value);
        }

        public MeasurementUnits Unit
        {
            get => (MeasurementUnits)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public DistanceBearingEditor()
        {
            var labelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
            var entryStyle = ApplicationWrapper.TryGetStyle("smEntryStyle");
            var pickerStyle = ApplicationWrapper.TryGetStyle("smPickerStyle");

            var bearingLabel = new Label() { Text = "Bearing", Style = labelStyle, HorizontalOptions = LayoutOptions.Fill }
                .Row(0).Column(0);

            bearingEntry = new IntNumericOnlyEntry(minValue: 0, maxValue: 360) { Style = entryStyle, HorizontalOptions = LayoutOptions.Fill }
                .Row(1).Column(0);
            bearingEntry.TextChanged += (s, e) =>
            {
                if (updatingFromCode)
                {
                    return;
                }

                // Unparsable or empty text sets Bearing to 0.
                Bearing = ToDouble(bearingEntry.Text);
            };

            var distanceLabel = new Label() { Text = "Distance", Style = labelStyle, HorizontalOptions = LayoutOptions.Fill }
                .Row(0).Column(1);

            distanceEntry = CreateDistanceEntry(entryStyle)
                .Row(1).Column(1);
            distanceEntry.TextChanged += (s, e) =>
            {
                if (updatingFromCode)
                {
                    return;
                }

                Distance = ToDouble(distanceEntry.Text);
            };

            var unitLabel = new Label() { Text = "Unit", Style = labelStyle, HorizontalOptions = LayoutOptions.Fill }
                .Row(0).Column(2);

            measurementUnitPicker = CreateMeasurementUnitPicker(pickerStyle)
                .Row(1).Column(2);

            Content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                Children =
                {
                    bearingLabel,
                    bearingEntry,

                    distanceLabel,
                    distanceEntry,

                    unitLabel,
                    measurementUnitPicker
                },
                ColumnSpacing = 5
            };
        }

        /// <summary>
        /// Parses with the current culture. Empty or invalid text yields 0 rather than an
        /// exception.
        /// </summary>
        private double ToDouble(string text)
        {
            if (double.TryParse(text, out var value))
            {
                return value;
            }

            return 0d;
        }

        private DecimalNumericOnlyEntry CreateDistanceEntry(Style style)
        {
            var extendedEntry = CreateNumericOnlyEntry(style);
            extendedEntry.TextChanged += (s, e) =>
            {
                double.TryParse(e.NewTextValue, out double distance);
            };
            return extendedEntry;
        }

        private DecimalNumericOnlyEntry CreateNumericOnlyEntry(Style style)
        {
            return new DecimalNumericOnlyEntry(minValue: 0, maxValue: null)
            {
                Style = style,
                Text = Distance.ToString(),
                HorizontalOptions = LayoutOptions.Fill,
            };
        }

        private Picker CreateMeasurementUnitPicker(Style style)
        {
            var picker = new Picker()
            {
                Style = style,
                HorizontalOptions = LayoutOptions.Fill,
                ItemsSource = ((IEnumerable<string>)Enum.GetNames(typeof(MeasurementUnits))).ToList(),
                SelectedIndex = (int)Unit,
            };

            picker.SelectedIndexChanged += (s, e) =>
            {
                if (updatingFromCode)
                {
                    return;
                }

                // The unit is read back from the selected item's name. If TryParse fails, result
                // is the enum's default value.
                _ = Enum.TryParse(measurementUnitPicker.SelectedItem.ToString(), out MeasurementUnits result);
                // Convert before Unit is overwritten, since the old Unit is the source unit.
                // Switching from Feet converts the existing Distance out of feet.
                Distance = MeasurementUnit.ConvertValue(Unit, result, Distance);
                // Written with the flag down, so the entry's handler re-parses this text into
                // Distance. Because it is Distance's own string, the round trip keeps the value.
                distanceEntry.Text = Distance.ToString();
                // Setting Unit moves the picker to the same index with the flag up, so this
                // handler does not run again.
                Unit = result;
            };
            return picker;
        }
    }
}
