// Stands in for the sign-in REST API that WatchfulCore.Services.RestApiService calls (sign in,
// token renewal, client list) and for the client logo that
// WatchfulCore.Reports.Logos.LogoFetcher fetches. Users and clients come from SignInSettings;
// tokens are kept in memory.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;

namespace SignInServer;

public class SignInSettings
{
    public double TokenHours { get; set; } = 24;
    public List<UserSetting> Users { get; set; } = new();
    public List<ClientSetting> Clients { get; set; } = new();

    public static SignInSettings Load(string path) =>
        JsonSerializer.Deserialize<SignInSettings>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
}

public class UserSetting
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public uint MMSI { get; set; }
    public string VesselName { get; set; } = "";
}

public class ClientSetting
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
}

public record SignInRequest(string Username, string Password, string Mmsi);

public static class SignInStandIn
{
    /// <summary>Builds and starts the server on url (e.g. http://127.0.0.1:0); app.Urls gives the bound address.</summary>
    public static async Task<WebApplication> StartAsync(string url, SignInSettings settings)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var tokens = new ConcurrentDictionary<string, (UserSetting User, DateTime Expiry)>();

        IResult Error(int status, string message) => Results.Json(new { errorMessage = message }, statusCode: status);

        UserSetting? TokenUser(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            string token = header.StartsWith("Bearer ") ? header["Bearer ".Length..].Trim() : "";
            return tokens.TryGetValue(token, out var entry) && entry.Expiry > DateTime.UtcNow ? entry.User : null;
        }

        (string Token, DateTime Expiry) Issue(UserSetting user)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            DateTime expiry = DateTime.UtcNow.AddHours(settings.TokenHours);
            tokens[token] = (user, expiry);
            return (token, expiry);
        }

        app.MapPost("/api/Account/SignInWatchfulApp", (SignInRequest request) =>
        {
            var user = settings.Users.FirstOrDefault(u =>
                string.Equals(u.Username, request.Username, StringComparison.OrdinalIgnoreCase)
                && u.Password == request.Password && u.MMSI.ToString() == request.Mmsi);
            if (user == null)
                return Error(StatusCodes.Status401Unauthorized, "Wrong username, password or MMSI.");

            var (token, expiry) = Issue(user);
            return Results.Json(new
            {
                Token = token,
                UserDTO = new { user.Username, user.MMSI, ExpiryDate = expiry, user.VesselName }
            });
        });

        // An unknown or expired token, or another user's name, is a refusal: 200 with
        // IsAuthSuccessful false, which the app counts towards signing out.
        app.MapPost("/api/Account/RequireNewToken", (HttpRequest request, [Microsoft.AspNetCore.Mvc.FromBody] string username) =>
        {
            var user = TokenUser(request);
            if (user == null || !string.Equals(user.Username, username, StringComparison.OrdinalIgnoreCase))
                return Results.Json(new { IsAuthSuccessful = false, Token = "", Expiry = default(DateTime) });

            var (token, expiry) = Issue(user);
            return Results.Json(new { IsAuthSuccessful = true, Token = token, Expiry = expiry });
        });

        app.MapGet("/api/Account/GetKeyValuePairs/{mmsi}", (HttpRequest request, uint mmsi) =>
        {
            var user = TokenUser(request);
            if (user == null)
                return Error(StatusCodes.Status401Unauthorized, "The token is unknown or expired.");
            if (user.MMSI != mmsi)
                return Error(StatusCodes.Status403Forbidden, "The token does not belong to this MMSI.");
            return Results.Json(settings.Clients.Select(c => new { c.Id, c.Name }));
        });

        app.MapGet("/api/Clients/{clientId}/Logo/{mmsi}", (HttpRequest request, int clientId, uint mmsi) =>
        {
            var user = TokenUser(request);
            if (user == null)
                return Error(StatusCodes.Status401Unauthorized, "The token is unknown or expired.");
            if (user.MMSI != mmsi)
                return Error(StatusCodes.Status403Forbidden, "The token does not belong to this MMSI.");
            if (settings.Clients.All(c => c.Id != clientId))
                return Error(StatusCodes.Status404NotFound, $"No client with id {clientId}.");
            return Results.Bytes(Logo(clientId), "image/png");
        });

        await app.StartAsync();
        return app;
    }

    /// <summary>A 64 x 32 PNG in a colour taken from the client id, with a dark frame.</summary>
    public static byte[] Logo(int clientId)
    {
        const int width = 64, height = 32;
        byte[] colour = { (byte)(40 + clientId * 67 % 200), (byte)(40 + clientId * 131 % 200), (byte)(40 + clientId * 29 % 200) };

        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
        {
            for (int y = 0; y < height; y++)
            {
                zlib.WriteByte(0); // filter: none
                for (int x = 0; x < width; x++)
                {
                    bool frame = x < 2 || y < 2 || x >= width - 2 || y >= height - 2;
                    zlib.Write(frame ? new byte[] { 20, 30, 50 } : colour);
                }
            }
        }

        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bit depth
        header[9] = 2; // colour type: RGB
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", pixels.ToArray());
        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static void WriteChunk(Stream png, string type, byte[] data)
    {
        byte[] typeAndData = [.. System.Text.Encoding.ASCII.GetBytes(type), .. data];
        var number = new byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(typeAndData);

        uint crc = 0xFFFFFFFF;
        foreach (byte b in typeAndData)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}
