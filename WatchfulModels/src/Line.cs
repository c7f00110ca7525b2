/*
 * Mutable line segment from (X1,Y1) to (X2,Y2) that defaults to the segment from (0,0) to (1,1).
 */
namespace WatchfulModels;

public class Line
{
	public double X1 { get; set; }
	public double Y1 { get; set; }
	public double X2 { get; set; }
	public double Y2 { get; set; }
	public Line(double _x1 = 0, double _y1 = 0, double _x2 = 1, double _y2 = 1)
	{
		X1 = _x1;
		Y1 = _y1;
		X2 = _x2;
		Y2 = _y2;
	}
}
