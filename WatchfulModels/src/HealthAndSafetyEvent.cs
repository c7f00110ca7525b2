/*
 * Class with no members beyond a parameterless constructor.
 */
namespace WatchfulModels;

public class HealthAndSafetyEvent
{
	public HealthAndSafetyEvent() { }
}
