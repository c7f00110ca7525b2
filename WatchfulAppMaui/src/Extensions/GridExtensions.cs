namespace WatchfulAppMaui;

/// <summary>
/// Lets a grid's collection initializer take its row and column definitions beside its children.
/// </summary>
public static class GridExtensions
{
    public static void Add(this Grid grid, RowDefinition row) => grid.RowDefinitions.Add(row);

    public static void Add(this Grid grid, ColumnDefinition column) => grid.ColumnDefinitions.Add(column);
}
