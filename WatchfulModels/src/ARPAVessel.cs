/*
 * Model for an ARPA target that extends Vessel. Its constructor sets IsARPA, and it holds the
 * target's range, bearing, speed, course, CPA and TCPA as reported, with unit and reference labels
 * kept as plain strings.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace WatchfulModels;

public class ARPAVessel : Vessel
{
	public ARPAVessel() : base() { IsARPA = true; }
	public double TargetDistance { get; set; }
	public double BearingFromOwnVessel { get; set; }
	public string TrueRelative { get; set; }
	public double TargetSpeed { get; set; }
	public double TargetCourse { get; set; }
	public string CourseUnits { get; set; }
	public double R_CPA { get; set; }
	public double R_TCPA { get; set; }
	public string Units { get; set; }
	public string? TargetName { get; set; }
	public string? TargetStatus { get; set; }
}
