/*
 * The length units MeasurementUnit.ConvertValue converts between by way of metres.
 */
namespace WatchfulModels.Utilities.Measurements;

public enum MeasurementUnits
{
    Meters,
    Feet,
    Yards,
    Cables
}
