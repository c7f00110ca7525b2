/*
 * Model for an AIS-tracked vessel. Both constructors start an empty concurrent history queue and
 * an empty shape list. The second one also sets MMSI, name and position, with the coordinates
 * defaulting to zero.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations.Schema;

namespace WatchfulModels;

public class AISVessel : Vessel
{
	public AISVessel() : base()
	{
		VesselHistory = new ConcurrentQueue<VesselHistory>();
		VesselShape = new List<double[]>();
	}
	
	public AISVessel(uint mmsi, string name, double latitude = 0, double longitude = 0) : base()
	{
		MMSI = mmsi;
		Name = name;
		Latitude = latitude;
		Longitude = longitude;
		VesselHistory = new ConcurrentQueue<VesselHistory>();
		VesselShape = new List<double[]>();
	}
}
