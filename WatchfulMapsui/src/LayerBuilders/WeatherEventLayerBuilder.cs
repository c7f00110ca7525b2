/*
 * Creates the weather event layer. Features from the provider are reprojected to EPSG:3857, and
 * each IWatchfulFeature is drawn as a transparent filled shape with an embedded SVG weather icon.
 * Other features get an empty default style.
 */
using Mapsui;
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.Styles.Thematics;
using Mapsui.Utilities;
using System;
using WatchfulCore.Services;
using WatchfulMapsui.Resources;
using WatchfulMapsui.Features;
using WatchfulMapsui.Providers;
using WatchfulModels;
using LinearColor = Mapsui.
Styles.Color;


namespace WatchfulMapsui.LayerBuilders
{
    public class WeatherEventLayerBuilder
    {
        public static ILayer Create(WeatherEventProvider weatherEventProvider, MapEntityFiltersService mapEntityFiltersService)
        {
            return new Layer("Weather Events")
            {
                DataSource = new ProjectingProvider(weatherEventProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(mapEntityFiltersService),
            };
        }

        private static IStyle CreateStyle(MapEntityFiltersService mapEntityFiltersService)
        {
            return new ThemeStyle(f =>
            {
                if (f is IWatchfulFeature)
                {
                    // The icon is loaded from an embedded resource inside the style callback, so
                    // the load runs each time the theme styles a feature.
                    var weatherEventSymbol = SvgHelper.LoadSvgId(typeof(WeatherEventLayerBuilder), "Resources.Images.weatherEvent.svg");
                    // RelativeOffset(0, 0.1) moves the icon vertically by a tenth of its size and
                    // leaves it horizontally unchanged.
                    var result = new StyleCollection
                    {
                        Styles = {
                            new VectorStyle() {
                                // No outline is drawn, so only the fill from
                                // RgbaString.TransparentSolidBackground and the icon show.
                                Outline = null,
                                Fill = new Brush {Color = Color.FromString(RgbaString.TransparentSolidBackground)}
                                },
                            new ImageStyle {Image = weatherEventSymbol, SymbolScale = 0.6, RelativeOffset = new RelativeOffset(0  , 0.1)}
            }};

                    return result;
                }
                return new VectorStyle();
            });
        }
    }
}
