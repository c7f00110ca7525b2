/*
 * A token request's result: a success flag, the token text (empty by default) and its expiry.
 */
namespace WatchfulModels.Api;

public class NewTokenResponse
{
    public bool IsAuthSuccessful { get; set; }
    public string Token { get; set; } = string.Empty;
    public DateTime Expiry { get; set; }
}
