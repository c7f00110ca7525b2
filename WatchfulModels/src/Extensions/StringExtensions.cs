using System.Text.RegularExpressions;

namespace WatchfulModels.Extensions;

public static class StringExtensions {
  /// <summary>
  /// Replaces every comma, e.g. "1,5" becomes "1.5".
  /// </summary>
  public static string CommaToDot(this string value) {
    return Regex.Replace(value, @"[,]", ".");
  }
}
