/*
 * Static helpers that call the account API over HTTP with RestSharp: they fetch a vessel's API
 * clients, sign in and request a new token. Each method builds a request against the shared base
 * url, awaits it and maps the response the same way. A transport failure or a missing body raises
 * a plain Exception carrying RestSharp's error. An HTTP error response with a body raises
 * ArgumentException, whose message starts with the status code and name and ends with the body's
 * errorMessage field. Success bodies are deserialized with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Text;
using System.Text.Json;
using WatchfulModels.Api;
using WatchfulModels.Exceptions;

namespace WatchfulCore.Services
{
    public static class RestApiService
    {
        /// <summary>
        /// Read once, when the class is first used. Paths are appended without a separator, so the
        /// value must end with a slash. Because the field is internal and not readonly, code in the
        /// assembly can reassign it, and that affects all later calls.
        /// </summary>
        internal static string url = Environment.GetEnvironmentVariable("WATCHFUL_API_URL") ?? "https://api.vesselaccounts.example/";

        /// <summary>
        /// The token goes in a bearer Authorization header and the MMSI as the last path segment. A
        /// success body of JSON null yields an empty list rather than null.
        /// </summary>
        public static async Task<List<ApiClient>> GetApiClientsAsync(string token, uint mmsi)
        {
            StringBuilder sb = new StringBuilder(url + "api/Account/GetKeyValuePairs");
            sb.Append($"/{mmsi}");

            using RestClient client = new();
            var req = new RestRequest(sb.ToString(), Method.Get)
                .AddHeader("Authorization", "Bearer " + token);

            RestResponse res = await client.ExecuteAsync(req);

            // Builds a prefix such as "404 NotFound\nMessage: ", which both failure paths share.
            string err = $"{(int)res.StatusCode} {res.StatusCode}\nMessage: ";
            // When RestSharp recorded an error or there is no content, control falls through to
            // the plain Exception below, which wraps ErrorException.
            if (res.ErrorMessage is null && res.Content is not null)
            {
                if (!res.IsSuccessful)
                {
                    // The error body is expected to be a JSON object. A missing errorMessage key
                    // leaves the detail empty. A body that is not a JSON object is used as the detail.
                    string error;
                    try
                    {
                        dynamic? json = JObject.Parse(res.Content)["errorMessage"];
                        error = json != null ? json.ToString() : "";
                    }
                    catch (JsonReaderException)
                    {
                        error = res.Content;
                    }
                    err += error;
                    throw new ArgumentException(err);
                }
                IEnumerable<ApiClient>? apiClients = JsonConvert
                    .DeserializeObject<IEnumerable<ApiClient>>(res.Content);
                var list = new List<ApiClient>();
                if (apiClients != null)
                {
                    list.AddRange(apiClients);
                }
                return list;
            }

            err += res.ErrorMessage;
            throw new Exception(err, res.ErrorException);
        }

        /// <summary>
        /// Posts username, password and the MMSI, as a decimal string, in one JSON object.
        /// </summary>
        public static async Task<SignInResponse> TrySignIn(string username, string password, uint mmsi)
        {
            var data = new Dictionary<string, string>() { { "username", username }, { "password", password }, { "mmsi", mmsi.ToString() } };

            using RestClient client = new();
            var req = new RestRequest(url + "api/Account/SignInWatchfulApp", Method.Post)
                .AddJsonBody(JsonConvert.SerializeObject(data), "application/json");

            var res = await client.ExecuteAsync(req);

            string err = $"{(int)res.StatusCode} {res.StatusCode}\nMessage: ";
            if (res.ErrorMessage is null && res.Content is not null)
            {
                if (!res.IsSuccessful)
                {
                    string error;
                    try
                    {
                        dynamic? json = JObject.Parse(res.Content)["errorMessage"];
                        error = json != null ? json.ToString() : "";
                    }
                    catch (JsonReaderException)
                    {
                        error = res.Content;
                    }
                    err += error;
                    throw new ArgumentException(err);
                }

                SignInResponse? signInResponse = JsonConvert.DeserializeObject<SignInResponse>(res.Content);

                // A body that deserializes to null, such as the literal null, is reported as an
                // ArgumentException with the status prefix.
                if (signInResponse is null)
                {
                    string error = "No reply from API";
                    err += error;
                    throw new ArgumentException(err);
                }

                return signInResponse;
            }

            err += res.ErrorMessage;
            throw new Exception(err, res.ErrorException);
        }

        /// <summary>
        /// The username is serialized on its own, so the body is a bare quoted JSON string, and the
        /// current token authorizes the call.
        /// </summary>
        public static async Task<NewTokenResponse> TryRequestNewToken(string username, string token)
        {
            StringBuilder sb = new StringBuilder(url + "api/Account/RequireNewToken");


            using RestClient client = new();
            var req = new RestRequest(sb.ToString(), Method.Post)
                .AddHeader("Authorization", "Bearer " + token)
                .AddJsonBody(JsonConvert.SerializeObject(username), "application/json");

            var res = await client.ExecuteAsync(req);

            string err = $"{(int)res.StatusCode} {res.StatusCode}\nMessage: ";
            if (res.ErrorMessage is null && res.Content is not null)
            {
                if (!res.IsSuccessful)
                {
                    // An empty failure body gets a fixed message instead of going through the
                    // errorMessage lookup.
                    if (res.Content.Length == 0)
                    {
                        err += "RestResponse content length is 0. Should have the error authorization message.";
                    }
                    else
                    {
                        string error;
                        try
                        {
                            dynamic? json = JObject.Parse(res.Content)["errorMessage"];
                            error = json != null ? json.ToString() : "";
                        }
                        catch (JsonReaderException)
                        {
                            error = res.Content;
                        }
                        err += error;
                    }

                    throw new ArgumentException(err);
                }

                NewTokenResponse? newTokenResponse = JsonConvert.DeserializeObject<NewTokenResponse>(res.Content);

                // An HTTP success with IsAuthSuccessful false raises UserNotAuthorizedException
                // instead of returning the response.
                if (newTokenResponse!.IsAuthSuccessful)
                {
                    return newTokenResponse;
                }

                throw new UserNotAuthorizedException();
            }

            err += res.ErrorMessage;
            throw new Exception(err, res.ErrorException);
        }
    }
}
