namespace WatchfulModels.Utilities.Measurements;

public static class MeasurementUnit
{
    /// <summary>
    /// Metres in one of each unit. A cable is 600 feet, the length Geographic's cable radius uses.
    /// </summary>
    private static double MetersPer(MeasurementUnits unit) => unit switch
    {
        MeasurementUnits.Meters => 1,
        MeasurementUnits.Feet => 0.3048,
        MeasurementUnits.Yards => 0.9144,
        MeasurementUnits.Cables => 182.88,
        _ => throw new ArgumentException("Incorrect type of Measurement Units")
    };

    public static double ConvertValue(MeasurementUnits from, MeasurementUnits to, double value) =>
        value * MetersPer(from) / MetersPer(to);
}
