/*
 * A CriticalMessageEvent with a title and message, typed separately for token expiry.
 */
namespace WatchfulCore.EventHubs.AppEvents
{
    public record class TokenExpiredEvent(string Title, string Message) : CriticalMessageEvent(Title, Message);
}
