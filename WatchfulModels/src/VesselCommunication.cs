/*
 * Declares a class with no members in the WatchfulModels namespace.
 */
namespace WatchfulModels;

public class VesselCommunication
{
}
