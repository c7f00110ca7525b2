/*
 * Reads typed values from IConfiguration by key. Overloads that take a default return it only when
 * the key is absent; those without one throw when it is absent, and every reader throws a plain
 * Exception when a present value cannot be parsed, so a bad setting is never replaced by the
 * default.
 */
using Microsoft.Extensions.Configuration;

using WatchfulModels.Utilities.Measurements;

using Mapsui;

using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace WatchfulModels.Extensions;

public static class ConfigurationExtensions {
  /// <summary>
  /// Parsing uses the current culture; an empty string is present but unparseable, so it throws
  /// rather than returning the default.
  /// </summary>
  public static int GetInt(this IConfiguration configuration, string key, int defaultValue) {
    string? s = configuration[key];
    if (s is null) {
      return defaultValue;
    }
    if(int.TryParse(s, out int ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }

  public static List<string> GetStringList(this IConfiguration configuration, string key, string delimiter = ",") {
    string? s = configuration[key];
    if(s is null) {
      throw new Exception($"No value for configuration key '{key}' was found");
    }
    // Split does not trim, so "a, b" yields "a" and " b", and an empty value yields one empty
    // string.
    return s.Split(delimiter).ToList();
  }

  public static double GetDouble(this IConfiguration configuration, string key) {
    string? s = configuration[key];
    if(s is null) {
      throw new Exception($"No value for configuration key '{key}' was found");
    }
    // Uses the current culture, so the accepted decimal separator depends on the machine's culture
    // settings.
    if(double.TryParse(s, out double ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }

  public static bool GetBool(this IConfiguration configuration, string key, bool defaultValue) {
    string? s = configuration[key];
    if (s is null) {
      return defaultValue;
    }
    // bool.TryParse accepts "true" or "false" in any letter case, with surrounding spaces allowed.
    if (bool.TryParse(s, out bool ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }

  public static bool GetBool(this IConfiguration configuration, string key) {
    string? s = configuration[key];
    if (s is null) {
      throw new Exception($"No value for configuration key '{key}' was found");
    }
    if (bool.TryParse(s, out bool ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }

  public static MRect GetMRect(this IConfiguration configuration, string key, MRect defaultValue) {
    string? s = configuration[key];
    if (s is null) {
      return defaultValue;
    }
    if (TryParseMRect(s, out MRect? ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }

  /// <summary>
  /// Expects exactly four comma-separated numbers in xmin,ymin,xmax,ymax order, e.g. "0,0,10,5";
  /// invariant culture is needed because the comma is already the field separator. Any other count
  /// or a bad number returns false with result null.
  /// </summary>
  private static bool TryParseMRect(string commaSeparatedValues, [NotNullWhen(true)] out MRect? result) {
    result = null;

    string[] splitted = commaSeparatedValues.Split(',');
    if(splitted.Length != 4) {
      return false;
    }
    if(double.TryParse(splitted[0], CultureInfo.InvariantCulture, out double xmin) &&
       double.TryParse(splitted[1], CultureInfo.InvariantCulture, out double ymin) &&
       double.TryParse(splitted[2], CultureInfo.InvariantCulture, out double xmax) &&
       double.TryParse(splitted[3], CultureInfo.InvariantCulture, out double ymax)) {
      result = new(xmin, ymin, xmax, ymax);
      return true;
    }
    return false;
  }

  public static MeasurementUnits GetMeasurementUnits(this IConfiguration configuration, string key, MeasurementUnits defaultValue) {
    string? s = configuration[key];
    if (s is null) {
      return defaultValue;
    }
    // Enum.TryParse here is case-sensitive and also accepts numeric strings, even ones that match
    // no named member.
    if (Enum.TryParse(s, out MeasurementUnits ret)) {
      return ret;
    }
    throw new Exception($"Could not parse configuration value '{s}' for key '{key}'");
  }
}
