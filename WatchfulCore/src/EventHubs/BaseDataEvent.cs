/*
 * Positional record that carries the name of the source an event came from.
 */
using WatchfulModels.Utilities;

namespace WatchfulCore.EventHubs;

 
        public record BaseDataEvent(string SourceName);
