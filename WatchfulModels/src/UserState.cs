/*
 * Tracks the current user; being logged in simply means User is non-null.
 */
namespace WatchfulModels
{
    public class UserState
    {
        public bool IsLoggedIn => User != null;
        public User? User { get; set; }
    }
}
