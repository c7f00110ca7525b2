/*
 * Critical message event for a failed API request, passing the status code's enum name first and
 * the message second to CriticalMessageEvent.
 */
using System.Net;

namespace WatchfulCore.EventHubs.AppEvents
{
    public record ApiRequestErrorEvent(string Message, HttpStatusCode HttpStatusCode) : CriticalMessageEvent(HttpStatusCode.ToString(), Message) { }
}
