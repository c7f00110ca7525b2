/*
 * Process-wide concurrent dictionaries of vessels, restricted areas and string pairs, reached
 * statically; ClientProjectService reads RestrictedAreas when it sizes the project extent.
 */
using System.Collections.Concurrent;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulCore
{
    public class StaticState
    {
        public static ConcurrentDictionary<uint, Vessel> Vessels = new ConcurrentDictionary<uint, Vessel>();
        public static ConcurrentDictionary<int, RestrictedArea> RestrictedAreas = new ConcurrentDictionary<int, RestrictedArea>();
        public static ConcurrentDictionary<string, string> slotsArray = new ConcurrentDictionary<string, string>();
    }
}
