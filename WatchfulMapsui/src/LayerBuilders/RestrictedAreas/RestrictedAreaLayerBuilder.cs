/*
 * Creates the layer that draws restricted areas from the provider, reprojected to EPSG:3857. Every
 * feature shares one style: dashed black edges over a translucent teal fill.
 */
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.RestrictedAreas;
using LinearColor = Mapsui.Styles.Color;


namespace WatchfulMapsui.LayerBuilders.RestrictedAreas
{
    public class RestrictedAreaLayerBuilder
    {
        public static ILayer Create(RestrictedAreaLayerProvider restrictedAreaLayerProvider)
        {
            return new Layer("Wildlife Protection Layer")
            {
                DataSource = new ProjectingProvider(restrictedAreaLayerProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        private static IStyle CreateStyle()
        {
            // FromArgb takes alpha first, so 100 of 255 gives about 39 percent opacity and the
            // chart beneath stays visible.
            return new VectorStyle
            {
                Line = new Pen { Color = LinearColor.Black, Width = 1, PenStyle = PenStyle.Dash },
                Fill = new Brush()
                {
                    Color = LinearColor.FromArgb(100, 0, 128, 128)
                }
            };
        }
    }
}
