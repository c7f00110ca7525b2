/*
 * Vessel status enum that JSON serializes and reads by member name through
 * JsonStringEnumConverter. The extension methods map each value to a display label with a "Vessel
 * Status - " prefix and list those labels.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace WatchfulModels;

[Description("Vessel Status Types")]
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum VesselStatusType
{
	Transit,
	Operation,
	Mobilisation,
	Production,
	Repositioning,
	Demobilisation,
	Breakdown,
	WeatherStandby,
	StandbyOther,
	Loading
}

public static class VesselStatusTypeExtensions
{
	public static string GetDescription(this VesselStatusType vesselStatusType)
	{
        // Any value outside the ten named members, such as (VesselStatusType)42, returns the error
        // string instead of throwing.
        return vesselStatusType switch
		{
			VesselStatusType.Transit => "Vessel Status - Transit",
			VesselStatusType.Operation => "Vessel Status - Operation",
			VesselStatusType.Mobilisation => "Vessel Status - Mobilisation",
			VesselStatusType.Production => "Vessel Status - Production",
			VesselStatusType.Repositioning => "Vessel Status - Repositioning",
			VesselStatusType.Demobilisation => "Vessel Status - Demobilisation",
			VesselStatusType.Breakdown => "Vessel Status - Breakdown",
			VesselStatusType.WeatherStandby => "Vessel Status - Weather Standby",
			VesselStatusType.StandbyOther => "Vessel Status - Standby Other",
			VesselStatusType.Loading => "Vessel Status - Loading",
            _ =>  "Error: Incorrect VesselStatusType value",
		};
	}

	/// <summary>
	/// Enum.GetValues returns the values sorted by underlying number, which here matches
	/// declaration order because none is assigned explicitly. The first label is therefore "Vessel
	/// Status - Transit".
	/// </summary>
	public static List<string> GetDescriptionList()
	{
		List<VesselStatusType> vesselStatusTypes = Enum.GetValues(typeof(VesselStatusType))
			.Cast<VesselStatusType>().ToList();
		return vesselStatusTypes.Select(w => w.GetDescription()).ToList();
	}
}
