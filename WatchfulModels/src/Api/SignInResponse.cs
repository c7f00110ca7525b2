namespace WatchfulModels.Api;

/// <summary>
/// The REST API's answer to a sign-in.
/// </summary>
public class SignInResponse
{
    public string Token { get; set; } = string.Empty;
    public SignInUser UserDTO { get; set; } = new();
}

public class SignInUser
{
    public string Username { get; set; } = string.Empty;
    public long MMSI { get; set; }
    public DateTime ExpiryDate { get; set; }
    public string VesselName { get; set; } = string.Empty;
}
