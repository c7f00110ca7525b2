using WatchfulModels.Utilities;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulAppMaui.CustomContentView
{
    /// <summary>
    /// CoordinateEditor is a class which contains two instances of the DdmEditor.
    /// </summary>
    public class CoordinateEditor : ContentView
    {
        /// <summary>
        /// Kept private, so the editors can only be enabled or disabled through this control's
        /// IsEnabled.
        /// </summary>
        DdmEditor latitudeEditor;
        DdmEditor longitudeEditor;

        /// <summary>
        /// Defaults to TwoWay, so a parent binding to this property also receives the values
        /// entered in the editor.
        /// </summary>
        public static readonly BindableProperty LatitudeProperty =
                BindableProperty.Create(nameof(Latitude), typeof(double), typeof(DdmEditor), 0.0, BindingMode.TwoWay);

        public static readonly BindableProperty LongitudeProperty =
            BindableProperty.Create(nameof(Longitude), typeof(double), typeof(DdmEditor), 0.0, BindingMode.TwoWay);

        /// <summary>
        /// Gets or sets the Latitude of the editor.
        /// </summary>
        public double Latitude
        {
            get => (double)GetValue(LatitudeProperty);
            set => SetValue(LatitudeProperty, value);
        }

        /// <summary>
        /// Gets or sets the Longitude of the editor.
        /// </summary>
        public double Longitude
        {
            get => (double)GetValue(LongitudeProperty);
            set => SetValue(LongitudeProperty, value);
        }

        /// <summary>
        /// Constructor for CoordinateEditor class.
        /// </summary>
        public CoordinateEditor()
        {
            latitudeEditor = new DdmEditor(LatOrLon.Lat, 2);
            longitudeEditor = new DdmEditor(LatOrLon.Lon, 3);

            // Source is this control, not the inherited BindingContext, so each editor follows
            // this control's own Latitude and Longitude whatever context the page sets.
            latitudeEditor.SetBinding(DdmEditor.ValueProperty, new Binding(nameof(Latitude), source: this));
            longitudeEditor.SetBinding(DdmEditor.ValueProperty, new Binding(nameof(Longitude), source: this));

            VerticalStackLayout myContentView = new()
            {
                Spacing = 5,
                Children =
                {
                    latitudeEditor,
                    longitudeEditor
                }
            };

            Content = myContentView;

            // Bind the editors enabled property to the CoordinateEditor IsEnabled property
            PropertyChanged += CoordinateEditor_PropertyChanged;
        }

        /// <summary>
        /// Event handler for the PropertyChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoordinateEditor_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If the IsEnabled property is changed, update the editors enabled property
            if (e.PropertyName == "IsEnabled")
            {
                // Copied on every IsEnabled change, so both editors always share one enabled
                // state.
                latitudeEditor.IsEnabled = IsEnabled;
                longitudeEditor.IsEnabled = IsEnabled;
            }
        }
    }
}
