/*
 * Turns string-to-string dictionaries into MAUI views that show each key with its value, in the
 * dictionary's enumeration order. ToGrid places the pairs in a two-column grid of small labels,
 * with one fixed-height row per entry. ToMapPopup wraps each pair in a FormControlLayout, styles
 * the labels with resources looked up through ApplicationWrapper, and puts the stack inside a
 * ScrollView so a long list can scroll.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Graphics;
using WatchfulAppMaui.CustomContentView;
using WatchfulAppMaui.Helpers;
using Grid = Microsoft.Maui.Controls.Grid;
using Point = Microsoft.Maui.Graphics.Point;

namespace WatchfulAppMaui.Extensions
{
    internal static class DictionaryExtensions
    {
        public static Grid ToGrid(this IDictionary<string, string> dictionary)
        {
            // The two equal star columns share the width evenly between key and value; a 200-unit
            // grid, for example, gives each column 98 units once the 4-unit spacing is taken out.
            var grid = new Grid()
            {
                ColumnDefinitions =
                {
                    new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new Microsoft.Maui.Controls.ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                },
                ColumnSpacing = 4
            };

            var rowNumber = 0;
            foreach (var item in dictionary)
            {
                // Each entry adds its own 14-unit row before its labels are placed, so rowNumber
                // always points at a row that exists; an empty dictionary gives a grid with both
                // columns but no rows.
                grid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = 14 });
                grid.Children.Add(new Microsoft.Maui.Controls.Label
                {
                    Text = item.Key,
                    FontSize = 10
                }.Row(rowNumber).Column(0));
                grid.Children.Add(new Microsoft.Maui.Controls.Label
                {
                    Text = item.Value,
                    FontSize = 10
                }.Row(rowNumber).Column(1));

                rowNumber++;
            }

            return grid;
        }

        public static Microsoft.Maui.Controls.ScrollView ToMapPopup(this IDictionary<string, string> dictionary, Type type)
        {
            // Either style is null when its key is in none of the merged resource dictionaries,
            // and the labels then keep their default look.
            var boldLabelStyle = ApplicationWrapper.TryGetStyle("smBoldLabelStyle");
            var labelStyle = ApplicationWrapper.TryGetStyle("smLabelStyle");
            var verticalStackLayout = new Microsoft.Maui.Controls.VerticalStackLayout
            {
                Spacing = 15,
            }.FillVertical();

            foreach (var item in dictionary)
            {
                verticalStackLayout.Children.Add(new FormControlLayout(new Microsoft.Maui.Controls.Label { Text = item.Key, Style = boldLabelStyle },
                                                                       new Microsoft.Maui.Controls.Label { Text = item.Value, Style = labelStyle }));
            }

            return new Microsoft.Maui.Controls.ScrollView
            {
                Content = verticalStackLayout,
            };
        }
    }
}
