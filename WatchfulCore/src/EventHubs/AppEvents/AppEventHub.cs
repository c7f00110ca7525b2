/*
 * Event hub typed on BaseAppEvent records, with all of its behaviour inherited from BaseEventHub.
 * Its only member hands the injected logger to the base constructor.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace WatchfulCore.EventHubs.AppEvents
{
    public class AppEventHub : BaseEventHub<BaseAppEvent>
    {
        
        public AppEventHub(ILogger<AppEventHub> logger) : base(logger) { }
        
    }
}
