/*
 * Runs a generic publish/subscribe hub. Producers write events into the unbounded Events channel,
 * and Start launches a background loop that hands each event to every subscribed action whose
 * registered type matches it. Subscriptions sit in a concurrent bag, so they can be added while
 * the loop runs, and an exception in one action is logged without stopping the rest.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Threading.Channels;

namespace WatchfulCore.EventHubs
{
    public abstract class BaseEventHub<TB> {

        private readonly ILogger _logger;

        public Channel<TB> Events { get; } = Channel.CreateUnbounded<TB>();

        private ConcurrentBag<(Type type, Action<TB> action)> subscriptions = new ConcurrentBag<( Type type, Action<TB> action)>();


        public BaseEventHub(ILogger logger) {
            _logger = logger;
        }

        public void Subscribe<T>(Action<TB> action) where T : TB
        {
            subscriptions.Add((typeof(T), action));
        }

        public void Start() {
            Task.Run(async () => {
                await foreach(var data in Events.Reader.ReadAllAsync())
                {

                    foreach(var (type, action) in subscriptions)
                    {
                        try
                        {
                            // Matching uses the runtime type, so a subscriber registered for a
                            // base record, such as ArpaDataReceivedEvent, also receives derived
                            // TTM and TLL events.
                            if (type.IsAssignableFrom(data.GetType()))
                            {
                                action.Invoke(data);
                            }

                        }
                        catch(Exception e)
                        {
                            _logger.LogError(e, e.Message);
                        }
                    }
                }
               
            });
        }
    }
}
