/*
 * Builds the survey line layer, reprojecting the provider's lines to EPSG:3857 through
 * ProjectingProvider and drawing them as blue dashes.
 */
using Mapsui.Layers;
using Mapsui.Providers;
using Mapsui.Styles;
using WatchfulMapsui.Providers.ProjectAreas;

namespace WatchfulMapsui.LayerBuilders.ProjectAreas
{
    public class SurveyLineBuilder
    {
        public static ILayer Create(SurveyLineProvider surveyLineProvider)
        {
            return new Layer("Survey Lines")
            {
                DataSource = new ProjectingProvider(surveyLineProvider) { CRS = "EPSG:3857" },
                Style = CreateStyle(),
            };
        }

        /// <summary>
        /// Only Line is set, so the dashed pen styles line geometry; its 1.5 width sits between the
        /// zone outlines' 1 and the cables' 2.
        /// </summary>
        private static IStyle CreateStyle()
        {
            // Survey lines are blue dashes.
            return new VectorStyle
            {
                Line = new Pen { Color = Color.Blue, Width = 1.5, PenStyle = PenStyle.Dash },
                Fill = null
            };
        }
    }
}
