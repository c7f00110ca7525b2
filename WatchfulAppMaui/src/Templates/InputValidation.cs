/*
 * TextChanged helpers that keep an Entry to integer or decimal text, with an optional lower and
 * upper bound. Null or empty text is replaced with "0". A value that parses but falls outside the
 * bounds is reverted to the previous text. Text that does not parse has its disallowed characters
 * stripped, and the cursor is moved to the end. Each assignment to entry.Text raises TextChanged
 * again, so the handler runs a second time on its own corrected text.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Layouts;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace WatchfulAppMaui.Templates;
public static class InputValidation
{
    public static void ForceIntNumericOnlyEntry(object sender, TextChangedEventArgs e, int? minValue, int? maxValue)
    {
        if (sender is Entry entry)
        {
            if (e.NewTextValue is null)
            {
                entry.Text = "0";
                return;
            }
            else if (e.NewTextValue == "")
            {
                entry.Text = "0";
                return;
            }
            else
            {
                if (int.TryParse(e.NewTextValue, out int result))
                {
                    // A null bound is not checked. Example: with min 1 and max 100, typing "150"
                    // after "15" parses to 150, which is above the maximum, so the text goes back
                    // to "15". With min null, "-5" parses and is kept.
                    if ((maxValue != null && result > (int)maxValue) || (minValue != null && result < (int)minValue))
                    {
                        entry.Text = e.OldTextValue;
                        return;
                    }
                }
                else
                {
                    // Every non-digit, including a minus sign, is removed. For example "12a3"
                    // becomes "123", and "-" becomes "", which the re-raised event then turns into
                    // "0".
                    entry.Text = Regex.Replace(e.NewTextValue, "[^\\d]", "");

                    // The cursor is moved to just after the last character of the cleaned text.
                    entry.IsReadOnly = true;
                    entry.CursorPosition = entry.Text.Length;
                    entry.IsReadOnly = false;
                }
            }
        }
    }
    public static void ForceDecimalNumericOnlyEntry(object sender, TextChangedEventArgs e, decimal? minValue, decimal? maxValue)
    {
        if (sender is Entry entry)
        {
            if (e.NewTextValue is null)
            {
                entry.Text = "0";
                return;
            }
            else if (e.NewTextValue == "")
            {
                entry.Text = "0";
                return;
            }
            else
            {
                // Commas become dots, so with the invariant culture "3,5" parses as 3.5 whatever
                // the device locale is.
                string normalized = Regex.Replace(e.NewTextValue, "[,]", ".");
                if (decimal.TryParse(normalized, CultureInfo.InvariantCulture, out decimal result))
                {
                    if ((maxValue != null && result > (decimal)maxValue) || (minValue != null && result < (decimal)minValue))
                    {
                        entry.Text = e.OldTextValue;
                        return;
                    }
                }
                else
                {
                    // Only digits and dots are kept. "1.2x" becomes "1.2", which parses and is
                    // kept. "1.2.3" still fails to parse, so the old text is restored.
                    string cleaned = Regex.Replace(normalized, "[^0-9.]", "");

                    if (decimal.TryParse(cleaned, CultureInfo.InvariantCulture, out decimal result3))
                    {
                        entry.Text = cleaned;
                    }
                    else
                    {
                        entry.Text = e.OldTextValue;
                        return;
                    }
                    entry.IsReadOnly = true;
                    entry.CursorPosition = entry.Text.Length;
                    entry.IsReadOnly = false;
                }
            }
        }
    }
}
