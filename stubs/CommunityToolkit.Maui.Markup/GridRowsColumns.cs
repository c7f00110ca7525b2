// Stand-in for CommunityToolkit.Maui.Markup's GridRowsColumns (imported with using static):
// Rows.Define and Columns.Define build a Grid's definitions from lengths, Star is one star.
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Markup;

public static class GridRowsColumns
{
    public static GridLength Star => GridLength.Star;

    public static class Rows
    {
        public static RowDefinitionCollection Define(params GridLength[] heights) =>
            new(heights.Select(height => new RowDefinition(height)).ToArray());
    }

    public static class Columns
    {
        public static ColumnDefinitionCollection Define(params GridLength[] widths) =>
            new(widths.Select(width => new ColumnDefinition(width)).ToArray());
    }
}
