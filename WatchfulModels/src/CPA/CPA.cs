/*
 * Carries a time, a distance, a Valid flag and optional X and Y, and formats them as text. Time is
 * read as minutes, and negative times act as markers rather than durations, so both formatters
 * check for them before using the numbers.
 */
namespace WatchfulModels.CPA;

public class CPA
{
    public double Time
    {
        get;
        set;
    }

    public double Distance
    {
        get;
        set;
    }

    public bool Valid
    {
        get;
        set;
    }

    public double? X
    {
        get;
        set;
    }

    public double? Y
    {
        get;
        set;
    }

    public CPA() { }

    /// <summary>
    /// Valid always starts false here; derived constructors can overwrite it afterwards.
    /// </summary>
    public CPA(double time,
               double distance)
    {
        Time = time;
        Distance = distance;
        Valid = false;
    }

    public string TCPAToString()
    {
        return TCPAToString(Time);
    }

    public static string TCPAToString(double time)
    {
        if (time < 0 ||
            double.IsNaN(time))
        {
            return "-";
        }

        // The time is taken as minutes, e.g. 90.5 gives 01:30:30.
        return TimeSpan.FromMinutes(time)
                       .ToString("hh\\:mm\\:ss");

    }

    public string DCPAToString()
    {
        return DCPAToString(Time,
                            Distance);
    }

    public static string DCPAToString(double time,
                                      double distance)
    {
        // Only -1, -2 and -3 get marker text; any other time, even another negative, falls through
        // to the distance, e.g. 1.237 gives 1.24nm.
        if (time == -1)
        {
            return "Moving Away";
        }

        if (time == -2)
        {
            return "Not Calculated due to lack of moviment";
        }

        if (time == -3)
        {
            return "Inside Area";
        }

        return $"{Math.Round(distance, 2)}nm";
    }
}
