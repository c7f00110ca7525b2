using Microsoft.Extensions.Logging;
using RestSharp;
using WatchfulCore.Services;

namespace WatchfulCore.Reports.Logos
{
    /// <summary>
    /// Fetches the client's logo from the REST API with the signed-in user's token.
    /// </summary>
    public static class LogoFetcher
    {
        /// <summary>
        /// A failed fetch is logged and gives null, so the report is made without a logo.
        /// </summary>
        public static async Task<byte[]> GetLogo(ILogger logger, int clientId, string token, uint loggedByMMSI)
        {
            using RestClient client = new();
            var req = new RestRequest($"{RestApiService.url}api/Clients/{clientId}/Logo/{loggedByMMSI}", Method.Get)
                .AddHeader("Authorization", "Bearer " + token);

            RestResponse res = await client.ExecuteAsync(req);
            if (res.IsSuccessful && res.RawBytes is { Length: > 0 })
            {
                return res.RawBytes;
            }

            logger.LogError($"Unable to fetch the logo of client {clientId}: {(int)res.StatusCode} {res.StatusCode} {res.Content ?? res.ErrorMessage}");
            return null;
        }
    }
}
