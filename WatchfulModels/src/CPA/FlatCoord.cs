/*
 * Holds five double values set by callers; the class has no logic and derives none of them from
 * the others.
 */
namespace WatchfulModels.CPA;

public class FlatCoord
{
    public double CentreLat
    {
        get;
        set;
    }

    public double CentreLon
    {
        get;
        set;
    }

    public double CentreCos
    {
        get;
        set;
    }

    public double CosMileLength
    {
        get;
        set;
    }

    public double LatCentreBase
    {
        get;
        set;
    }

    public FlatCoord()
    {
    }
}
