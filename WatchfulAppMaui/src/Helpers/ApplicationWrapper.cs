/*
 * Looks up styles and colors by key in the current application's merged resource dictionaries.
 * When the key is absent or holds another type, it returns null for a style or the caller's
 * default for a color.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace WatchfulAppMaui.Helpers
{
    internal class ApplicationWrapper
    {
        public static Style TryGetStyle(string index)
        {
            ResourceDictionary? dictionary = FindDictionary(index);
            if (dictionary is not null && dictionary[index] is Style style)
            {
                return style;
            }
            return null;
        }

        public static Color TryGetColor(string index, Color defaultColor)
        {
            ResourceDictionary? dictionary = FindDictionary(index);
            if (dictionary is not null && dictionary[index] is Color color)
            {
                return color;
            }
            return defaultColor;
        }

        /// <summary>
        /// Returns the first merged dictionary that holds the key, or null when there is no current
        /// application; entries placed directly in the top-level Resources are not searched.
        /// </summary>
        private static ResourceDictionary? FindDictionary(string index)
        {
            var appInstance = Application.Current;
            if (appInstance is null)
            {
                return null;
            }

            return appInstance.Resources.MergedDictionaries
                .Where(d => d.Keys.Contains(index))
                .FirstOrDefault();
        }
    }
}
