/*
 * Extends CPA with an Id and a second nullable X/Y pair; the two-argument constructor forwards to
 * the base one, so Valid starts false.
 */
namespace WatchfulModels.CPA;

public class GuardAreaCPA: CPA
{
    public GuardAreaCPA() {}

    public GuardAreaCPA(double time,
                        double distance) : base(time,
                                                distance)
    {
    }
    
    public int Id
    {
        get;
        set;
    }
    
    public double? GuardAreaCPAX
    {
        get;
        set;
    }
    
    public double? GuardAreaCPAY
    {
        get;
        set;
    }
}
