/*
 * Holds a given distance to the closest point of an active area and the bearing to that point. The
 * bearing is computed once, at construction, from the supplied position. The getters round both
 * values, and the string forms append "nm" or "°".
 */
using Mapsui;
using WatchfulModels.Utilities;

namespace WatchfulModels;

public class ActiveAreaDistanceBearing
{
	public double Distance { get; }
	public double Bearing { get; }
	public MPoint Point { get; }



	/// <summary>
	/// Takes distance in nm
	/// </summary>
	public ActiveAreaDistanceBearing(double distance, MPoint closestSegmentPoint, double latitude, double longitude)
	{
		Distance = distance;
		Point = closestSegmentPoint;
		// MPoint keeps longitude in X and latitude in Y, so they are swapped into the
		// latitude-then-longitude argument order.
		Bearing = Geographic.Bearing(latitude, longitude, closestSegmentPoint.Y, closestSegmentPoint.X); //lat lng
	}

	public double GetDistance(int rounding = 2)
	{
		return Math.Round(Distance, rounding); 
	}

	public string DistanceToString(int rounding = 2)
	{
		return $"{GetDistance(rounding)}nm"; 
	}
	public double GetBearing(int rounding = 2)
	{
		return Math.Round(Bearing, rounding); 
	}

	public string BearingToString(int rounding = 2)
	{
		return $"{GetBearing(rounding)}°"; 
	}
}
