/*
 * Geographic point with an attached meters value. The constructor takes longitude before latitude.
 */
namespace WatchfulModels;

public class Position
{
	public Position(double meters, double lon, double lat)
	{
		Meters = meters;
		Longitude = lon;
		Latitude = lat;
	}

	public double Meters { get; set; }
	public double Longitude { get; set; }
	public double Latitude { get; set; }
}
