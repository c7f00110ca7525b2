namespace WatchfulModels.Extensions;

public static class DateTimeExtensions {
  /// <summary>
  /// Components are not zero-padded, so a time of 9:05:03 ends in "_9_5_3".
  /// </summary>
  public static string ToUnderscoreDelimitedDateTimeString(this DateTime value) {
    return $"{value.Year}_{value.Month}_{value.Day}_{value.Hour}_{value.Minute}_{value.Second}";
  }
}
