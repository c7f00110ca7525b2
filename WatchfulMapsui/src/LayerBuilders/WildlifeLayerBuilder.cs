/*
 * Creates the wildlife layer. Features from the provider are reprojected to EPSG:3857, and each
 * WildlifeFeature is drawn as an SVG icon chosen by its WildlifeType. SelectedWildlifeService is
 * checked every time a feature is styled. A selected animal therefore gets a translucent ellipse
 * with its icon on the next redraw, and the ellipse goes away once it is deselected. Features of
 * any other type get an empty default style.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles.Thematics;
using Mapsui.Styles;
using Mapsui.Utilities;
using WatchfulModels.Enums;
using WatchfulModels.Wildlife;
using WatchfulMapsui.Features;
using WatchfulMapsui.Services;
using WatchfulCore.Services;

namespace WatchfulMapsui.LayerBuilders
{
    public class WildlifeLayerBuilder
    {
        public static ILayer Create(IProvider wildlifeProvider, SelectedWildlifeService selectedWildlifeService, MapEntityFiltersService mapEntityFiltersService)
        {
            return new Layer("Wildlife")
            {
                DataSource = new ProjectingProvider(wildlifeProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(selectedWildlifeService, mapEntityFiltersService),
            };
        }

        private static IStyle CreateStyle(SelectedWildlifeService selectedWildlifeService, MapEntityFiltersService mapEntityFiltersService)
        {
            return new ThemeStyle(f =>
            {
                if (f is WildlifeFeature feature)
                {
                    // The entity is cast to Wildlife without a check, so every WildlifeFeature is
                    // expected to carry one.
                    var wildlife = (Wildlife)feature.Entity;
                    var selected = selectedWildlifeService.IsSelected(feature);
                    // A selected animal gets an ellipse at 1.6 times scale and 30 percent opacity
                    // with no outline. It is combined with the same icon an unselected animal
                    // gets.
                    return selected

                        ? new StyleCollection
                        {
                            Styles = {
                                new SymbolStyle {SymbolType = SymbolType.Ellipse, Outline = null, 
                                Opacity = 0.3f, SymbolScale = 1.6 },
                                CreateSymbolStyle(wildlife.WildlifeType)
                            }
                        }
                        : CreateSymbolStyle(wildlife.WildlifeType);
                }
                return new VectorStyle();
            });
        }

        /// <summary>
        /// Maps a wildlife type to its icon and loads the SVG from an embedded resource on each
        /// call. Every icon is centred on its point with no offset. Whales are drawn at scale 0.65,
        /// larger than the 0.4 used for every other type.
        /// </summary>
        private static ImageStyle CreateSymbolStyle(WildlifeType type)
        {
            ImageStyle symbolStyle;

            switch (type)
            {
                case WildlifeType.Dolphin:
                    var dolphinSymbol = SvgHelper.LoadSvgId(typeof(WildlifeLayerBuilder), "Resources.Images.dolphin.svg");
                    symbolStyle = new ImageStyle { Image = dolphinSymbol, SymbolScale = 0.4, RelativeOffset = new RelativeOffset(0, 0) };
                    break;
                case WildlifeType.Turtle:
                    var turtleSymbol = SvgHelper.LoadSvgId(typeof(WildlifeLayerBuilder), "Resources.Images.turtle.svg");
                    symbolStyle = new ImageStyle { Image = turtleSymbol, SymbolScale = 0.4, RelativeOffset = new RelativeOffset(0, 0) };
                    break;
                case WildlifeType.Whale:
                    var whaleSymbol = SvgHelper.LoadSvgId(typeof(WildlifeLayerBuilder), "Resources.Images.whale.svg");
                    symbolStyle = new ImageStyle { Image = whaleSymbol, SymbolScale = 0.65, RelativeOffset = new RelativeOffset(0, 0) };
                    break;
                case WildlifeType.Seal:
                    var sealSymbol = SvgHelper.LoadSvgId(typeof(WildlifeLayerBuilder), "Resources.Images.seal.svg");
                    symbolStyle = new ImageStyle { Image = sealSymbol, SymbolScale = 0.4, RelativeOffset = new RelativeOffset(0, 0) };
                    break;
                // Bird, and any value not listed above such as a newly added enum member, falls
                // back to the seabird icon.
                case WildlifeType.Bird:
                default:
                    var seabirdSymbol = SvgHelper.LoadSvgId(typeof(WildlifeLayerBuilder), "Resources.Images.seabird.svg");
                    symbolStyle = new ImageStyle { Image = seabirdSymbol, SymbolScale = 0.4, RelativeOffset = new RelativeOffset(0, 0) };
                    break;
            }
            return symbolStyle;
        }
    }
}
