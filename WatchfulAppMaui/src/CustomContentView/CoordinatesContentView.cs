/*
 * Keeps a vessel position, a target position, and the distance and bearing between them consistent
 * as any of them is edited. Changing either position recomputes Distance and Bearing from the
 * vessel to the target and raises PositionChanged. Changing Distance, Bearing or MeasurementUnit
 * instead recomputes the target point from the vessel position. The shared updatingInCode flag
 * makes each handler ignore the property changes it causes itself, so the two handlers never set
 * each other off. The child editors are bound to these properties, so edits made in them arrive
 * through the same handlers.
 */
using CommunityToolkit.Mvvm.Input;
using WatchfulAppMaui.Helpers;
using WatchfulModels.Utilities;
using Measurements = WatchfulModels.Utilities.Measurements;

namespace WatchfulAppMaui.CustomContentView
{
    public class CoordinatesContentView : ContentView
    {
        /// <summary>
        /// Set while a handler writes derived properties, and the other handler returns at once
        /// when it sees it. This breaks the loop in which a new Distance would recompute Latitude,
        /// which would then recompute Distance again.
        /// </summary>
        private bool updatingInCode = false;

        public double VesselLatitude
        {
            get => (double)GetValue(VesselLatitudeProperty);
            set => SetValue(VesselLatitudeProperty, value);
        }

        /// <summary>
        /// All four position properties share HandlePositionChanged. Moving the vessel therefore
        /// keeps the target fixed and updates Distance and Bearing instead.
        /// </summary>
        public static readonly BindableProperty VesselLatitudeProperty =
            BindableProperty.Create(nameof(VesselLatitude), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandlePositionChanged);

        public double VesselLongitude
        {
            get => (double)GetValue(VesselLongitudeProperty);
            set => SetValue(VesselLongitudeProperty, value);
        }

        public static readonly BindableProperty VesselLongitudeProperty =
            BindableProperty.Create(nameof(VesselLongitude), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandlePositionChanged);

        public double Latitude
        {
            get => (double)GetValue(LatitudeProperty);
            set => SetValue(LatitudeProperty, value);
        }

        public static readonly BindableProperty LatitudeProperty =
            BindableProperty.Create(nameof(Latitude), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandlePositionChanged);

        public double Longitude
        {
            get => (double)GetValue(LongitudeProperty);
            set => SetValue(LongitudeProperty, value);
        }

        public static readonly BindableProperty LongitudeProperty =
            BindableProperty.Create(nameof(Longitude), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandlePositionChanged);

        /// <summary>
        /// Raised only from HandlePositionChanged, after Distance and Bearing are refreshed. A
        /// target moved by HandleBearingDistanceChanged does not raise it, because those Latitude
        /// and Longitude writes reach HandlePositionChanged while the flag is set.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Derives Distance, in MeasurementUnit, and Bearing from the vessel point to the target
        /// point. Writing Distance and Bearing calls HandleBearingDistanceChanged, which returns at
        /// once because the flag is already set.
        /// </summary>
        private static void HandlePositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CoordinatesContentView)bindable;

            if (view.updatingInCode)
            {
                return;
            }

            // Must be set before the writes below. Otherwise the Distance write would recompute
            // the target from a Bearing that has not been updated yet.
            view.updatingInCode = true;

            view.Distance = Geographic.Distance(
                view.VesselLatitude,
                view.VesselLongitude,
                view.Latitude,
                view.Longitude,
                view.MeasurementUnit);

            view.Bearing = Geographic.Bearing(
                view.VesselLatitude,
                view.VesselLongitude,
                view.Latitude,
                view.Longitude);

            view.PositionChanged?.Invoke(view, EventArgs.Empty);

            // Cleared only after subscribers have run, so any position changes they make are also
            // ignored by both handlers.
            view.updatingInCode = false;
        }

        public double Bearing
        {
            get => (double)GetValue(BearingProperty);
            set => SetValue(BearingProperty, value);
        }

        public static readonly BindableProperty BearingProperty =
            BindableProperty.Create(nameof(Bearing), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandleBearingDistanceChanged);

        public double Distance
        {
            get => (double)GetValue(DistanceProperty);
            set => SetValue(DistanceProperty, value);
        }

        public static readonly BindableProperty DistanceProperty =
            BindableProperty.Create(nameof(Distance), typeof(double), typeof(CoordinatesContentView), 0.0, BindingMode.TwoWay, propertyChanged: HandleBearingDistanceChanged);

        public Measurements.MeasurementUnits MeasurementUnit
        {
            get => (Measurements.MeasurementUnits)GetValue(MeasurementUnitProperty);
            set => SetValue(MeasurementUnitProperty, value);
        }

        public static readonly BindableProperty MeasurementUnitProperty =
            BindableProperty.Create(nameof(MeasurementUnit), typeof(Measurements.MeasurementUnits), typeof(CoordinatesContentView), Measurements.MeasurementUnits.Meters, BindingMode.TwoWay, propertyChanged: HandleBearingDistanceChanged);

        /// <summary>
        /// Moves the target to the point at Bearing and Distance from the vessel. A MeasurementUnit
        /// change keeps the numeric Distance and reads it in the new unit. For example, a Distance
        /// of 5 becomes 5 of the new unit, so the target point moves rather than the distance being
        /// converted.
        /// </summary>
        private static void HandleBearingDistanceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CoordinatesContentView)bindable;
            if (view.updatingInCode)
            {
                return;
            }
            view.updatingInCode = true;
            var p = Geographic.FindPointAtDistanceFrom(
                view.VesselLatitude,
                view.VesselLongitude,
                view.Bearing,
                view.Distance,
                view.MeasurementUnit);
            // The returned array holds latitude at index 0 and longitude at index 1. These writes
            // reach HandlePositionChanged, which is skipped while the flag is set, so
            // PositionChanged is not raised here.
            view.Latitude = p[0];
            view.Longitude = p[1];
            view.updatingInCode = false;
        }

        public Button SetVesselPositionButton;
        public RelayCommand SetVesselPosition
        {
            get => (RelayCommand)GetValue(SetVesselPositionProperty);
            set => SetValue(SetVesselPositionProperty, value);
        }
        public static readonly BindableProperty SetVesselPositionProperty =
            BindableProperty.Create(nameof(SetVesselPosition), typeof(RelayCommand), typeof(CoordinatesContentView), null, BindingMode.OneWay);

        /// <summary>
        /// Looked up once per instance during field initialization, which runs before the
        /// constructor body builds the layout that applies them. Either may be null.
        /// </summary>
        readonly Style? smBoldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
        readonly Style? smButtonStyle = ApplicationWrapper.TryGetStyle("smButtonStyle");

        public VerticalStackLayout ContentLayout;
        public CoordinateEditor VesselPosition = new();
        public DistanceBearingEditor DistanceBearing;
        public CoordinateEditor Position = new();

        /// <summary>
        /// Binds each child editor to this view's properties, using this view as the source.
        /// CoordinateEditor declares its latitude and longitude as two-way, so edits in either
        /// position editor write back here and go through the change handlers. The layout is built
        /// only after DistanceBearing and the button exist, because it places those same instances.
        /// </summary>
        public CoordinatesContentView(string entityName)
        {
            SetVesselPositionButton = new()
            {
                Text = "Set Current\nVessel Position",
                Style = smButtonStyle
            };

            DistanceBearing = new DistanceBearingEditor();

            VesselPosition.SetBinding(CoordinateEditor.LatitudeProperty, new Binding(nameof(VesselLatitude), source: this));
            VesselPosition.SetBinding(CoordinateEditor.LongitudeProperty, new Binding(nameof(VesselLongitude), source: this));

            Position.SetBinding(CoordinateEditor.LatitudeProperty, new Binding(nameof(Latitude), source: this));
            Position.SetBinding(CoordinateEditor.LongitudeProperty, new Binding(nameof(Longitude), source: this));

            DistanceBearing.SetBinding(DistanceBearingEditor.DistanceProperty, new Binding(nameof(Distance), source: this));
            DistanceBearing.SetBinding(DistanceBearingEditor.BearingProperty, new Binding(nameof(Bearing), source: this));
            DistanceBearing.SetBinding(DistanceBearingEditor.UnitProperty, new Binding(nameof(MeasurementUnit), source: this));

            ContentLayout = CreateCoordinatesContentViewLayout(entityName);

            Content = ContentLayout;
        }

        /// <summary>
        /// Stacks four sections 15 apart: the vessel editor, the button, the distance and bearing
        /// editor, and the target editor. entityName is used only in the text of two section
        /// labels.
        /// </summary>
        private VerticalStackLayout CreateCoordinatesContentViewLayout(string entityName)
        {
            var containerLayout = new VerticalStackLayout
            {
                Spacing = 15,
                Children =
                    {
                        new VerticalStackLayout
                        {
                            Spacing = 5,
                            Children =
                            {
                                new Label { Text = "My Position:",  Style = smBoldLabelStyle},
                                VesselPosition
                            }
                        },
                        new VerticalStackLayout
                        {
                            Children =
                            {
                                SetVesselPositionButton
                            }
                        },
                        new VerticalStackLayout
                        {
                            Spacing = 5,
                            Children =
                            {
                                new Label { Text = $"Distance and Bearing to {entityName} from my Position:",  Style = smBoldLabelStyle},
                                DistanceBearing
                            }
                        },
                        new VerticalStackLayout
                        {
                            Spacing = 5,
                            Children =
                            {
                                new Label { Text = $"{entityName} Position:",  Style = smBoldLabelStyle},
                                Position
                            }
                        }
                    }
            };

            return containerLayout;
        }
    }

}
