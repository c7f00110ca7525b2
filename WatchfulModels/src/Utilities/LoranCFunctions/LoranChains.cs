/*
 * Fixed station data for two Loran-C chains. Each has a designator and one master plus four
 * secondaries, with coordinates in decimal degrees and emission delays.
 * LoranStation.GetTimeToLatLon adds the delay, in seconds, for secondaries only.
 * LoranC.LatLongtoLoranC writes each secondary's TimeInSeconds onto the station objects it
 * receives.
 */
using Silk.NET.Maths;

namespace WatchfulModels.Utilities.LoranCFunctions;

public static class LoranChains
{

    /// <summary>
    /// The field is public, static and settable, so every caller in the process shares this
    /// instance.
    /// </summary>
    public static GroupRepetitionInterval SouthEastUsChain = new GroupRepetitionInterval(new GroupRepetitionInterval()
    {
        Designator = 7980,
        Stations = new List<LoranStation>()
        {
            new LoranStation()
            {
                // The master, marked by IsMaster and a zero delay. LatLongtoLoranC takes the first
                // station with IsMaster set, so every chain needs one.
                _designation = "M",
                _name = "Malone",
                _latitude = 30.9941305556, 
                _longitude = -85.1690861111,
                _emissionDelay = 0.0, 
                IsMaster = true
            }, 
            new LoranStation()
            {
                _designation = "W",
                _name = "Grangeville",
                _latitude = 30.7259, 
                _longitude = -90.8286138889,
                _emissionDelay = 0.01280954
            }, 
            new LoranStation()
            {
                _designation = "X",
                _name = "Raymondville",
                _latitude = 26.5319836111, 
                _longitude = -97.8332052778,
                _emissionDelay = 0.02744338
            }, 
            new LoranStation()
            {
                _designation = "Y",
                _name = "Jupiter",
                _latitude = 27.0329138889, 
                _longitude = -80.114675,
                _emissionDelay = 0.04520188
            }, 
            new LoranStation()
            {
                _designation = "Z",
                _name = "Carolina Beach",
                _latitude = 34.0628355556, 
                _longitude = -77.9128055556,
                _emissionDelay = 0.06154272
            }
        }
    });

    /// <summary>
    /// Same layout as SouthEastUsChain. The Carolina Beach entry repeats the coordinates used there
    /// but carries its own delay, because each delay belongs to its chain entry.
    /// </summary>
    public static GroupRepetitionInterval NorthEastUsChain = new GroupRepetitionInterval(new GroupRepetitionInterval()
    {
        Designator = 9960,
        Stations = new List<LoranStation>()
        {
            new LoranStation()
            {
                // Master of this chain; as in the other chain, the secondaries' delays grow from W
                // to Z.
                _designation = "M",
                _name = "Seneca",
                _latitude = 42.71409, 
                _longitude = -76.82592,
                _emissionDelay = 0.0, 
                IsMaster = true
            }, 
            new LoranStation()
            {
                _designation = "W",
                _name = "Caribou",
                _latitude = 46.80758, 
                _longitude = -67.92699,
                _emissionDelay = 0.0137972
            }, 
            new LoranStation()
            {
                _designation = "X",
                _name = "Nantucket",
                _latitude = 41.25335, 
                _longitude = -69.97737,
                _emissionDelay = 0.02696993
            }, 
            new LoranStation()
            {
                _designation = "Y",
                _name = "Carolina Beach",
                _latitude = 34.0628355556, 
                _longitude = -77.9128055556,
                _emissionDelay = 0.04222164
            }, 
            new LoranStation()
            {
                _designation = "Z",
                _name = "Dana",
                _latitude = 39.85213, 
                _longitude = -87.48655,
                _emissionDelay = 0.05716202
            }
        }
    });

}
