// Stand-in for the app's backend API (EnvironmentVariables.URLBase) and the site pages it opens
// (URLbaseSite). Every API call must carry the X-Authorization header that ExternalDataManager
// computes with the key in BRIRATIX_API_KEY; answers are {"response":{"type","data","dateTime"}},
// failures a non-2xx status. State lives in memory, seeded from the data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public static class ServerApp
    {
        /// <summary>
        /// Paths the browser opens (site pages) and file links handed out by the API: these carry no header.
        /// </summary>
        private static readonly string[] OpenPaths = { "/SubscriptionFaq", "/facebook/login", "/password/reset", "/account/verify", "/song/package", "/instruments/files", "/videos", "/images" };

        /// <summary>
        /// Builds the server: --urls (default http://127.0.0.1:5055) and --data (default the data folder beside the program).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5055");
            }

            // Recordings arrive as Base64 in one JSON body.
            builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = 256L * 1024 * 1024);

            var store = new Store(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var key = Environment.GetEnvironmentVariable("BRIRATIX_API_KEY") ?? "YOUR_API_HASH_KEY";
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                if (!OpenPaths.Any(p => context.Request.Path.StartsWithSegments(p)) && !Authorized(context.Request.Headers["X-Authorization"], key))
                {
                    await Fail(401, "missing or wrong X-Authorization").ExecuteAsync(context);
                    return;
                }

                // One request at a time: the state is plain collections.
                await gate.WaitAsync();
                try
                {
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });
            AccountApi.Map(app, store);
            SongApi.Map(app, store);
            RequestApi.Map(app, store);
            LessonApi.Map(app, store);
            return app;
        }

        /// <summary>
        /// The header is Base64 of "hex(SHA-256(seconds + key)):seconds", as ExternalDataManager.CalculateHashPassword builds it.
        /// </summary>
        private static bool Authorized(string header, string key)
        {
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header ?? "")).Split(':');
                return parts.Length == 2 && parts[0] == Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(parts[1] + key)));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static IResult Ok(JsonNode data, string type = "success")
        {
            var response = new JsonObject { ["type"] = type, ["data"] = data, ["dateTime"] = Now() };
            return Results.Text(new JsonObject { ["response"] = response }.ToJsonString(), "application/json");
        }

        public static IResult Fail(int status, string message)
        {
            var response = new JsonObject { ["type"] = "error", ["message"] = message, ["dateTime"] = Now() };
            return Results.Text(new JsonObject { ["response"] = response }.ToJsonString(), "application/json", null, status);
        }

        /// <summary>
        /// A site page; body is HTML whose outside values the caller has encoded.
        /// </summary>
        public static IResult Page(string title, string body, int status = 200)
        {
            var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
            return Results.Content(html, "text/html", Encoding.UTF8, status);
        }

        /// <summary>
        /// The app sends its JSON bodies with no Content-Type; anything unreadable reads as an empty object.
        /// </summary>
        public static async Task<JsonObject> Body(HttpRequest request)
        {
            try
            {
                return await JsonNode.ParseAsync(request.Body) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        public static string BaseUrl(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host;
        }

        /// <summary>
        /// A copy of the node in which the media kept on this server, listed by their path, carry the full address the
        /// app fetches them from.
        /// </summary>
        public static JsonNode Addressed(JsonNode node, HttpRequest request)
        {
            return JsonNode.Parse(node.ToJsonString().Replace("\"/videos/", "\"" + BaseUrl(request) + "/videos/").Replace("\"/images/", "\"" + BaseUrl(request) + "/images/"));
        }

        /// <summary>
        /// A file of the data folder's media folder (videos, images), as the app's players and image downloads fetch it.
        /// </summary>
        public static IResult Media(Store store, string folder, string name, string type)
        {
            var path = Path.Combine(store.DataPath, folder, Path.GetFileName(name));
            return File.Exists(path) ? Results.File(File.ReadAllBytes(path), type, name) : Fail(404, "no file " + name);
        }

        /// <summary>
        /// A value as text, whether it was sent as a string or a number; "" when absent.
        /// </summary>
        public static string Str(JsonNode node, string key)
        {
            return node?[key] is JsonValue value ? value.ToString() : "";
        }

        public static int Int(JsonNode node, string key)
        {
            return int.TryParse(Str(node, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public static DateTime Date(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : DateTime.MinValue;
        }

        public static bool Same(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
