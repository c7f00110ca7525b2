namespace WatchfulModels.Extensions;

public static class TimeSpanExtensions {
  public static string ToHoursMinutesSecondsString(this TimeSpan value) {
    // Hours is the 0-23 component, so a span of 26 hours prints "02h:00m:00s".
    return string.Format("{0:00}h:{1:00}m:{2:00}s", value.Hours, value.Minutes, value.Seconds);
  }
}
