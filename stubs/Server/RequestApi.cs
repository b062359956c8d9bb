// Part of the stand-in for the app's backend API: song requests. A request for a song someone already
// asked for counts as an upvote; trending orders open requests by their count; a fulfilled request
// names the catalogue song that answers it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    public static class RequestApi
    {
        public static void Map(WebApplication app, Store store)
        {
            IEnumerable<JsonNode> Open()
            {
                return store.Requests.Where(r => Str(r, "dat_fulfilled") == "");
            }

            IResult ForUser(string email, Func<JsonNode, IEnumerable<JsonNode>> requests)
            {
                return store.User(email) == null ? Fail(404, "no account with this e-mail")
                    : Ok(new JsonArray(requests(store.User(email)).Select(r => (JsonNode)Describe(store, r, email)).ToArray()));
            }

            app.MapGet("/requestedSongs/myRequests/{email}", (string email) => ForUser(email, user => store.Requests.Where(r => Lists(r["requesters"], email))));
            app.MapGet("/requestedSongs/getTrending/{email}/{count:int}", (string email, int count) =>
                ForUser(email, user => Open().OrderByDescending(r => r["requesters"].AsArray().Count).ThenBy(r => Str(r, "dat_added")).Take(count)));
            app.MapGet("/requestedSongs/searchSources/{email}/{search}/{max:int}", (string email, string search, int max) => ForUser(email, user =>
            {
                var found = Open().Where(r => new[] { "songName", "movieName", "musicDirector", "album", "songArtist" }
                    .Any(k => Str(r, k).Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(r => r["requesters"].AsArray().Count);
                return max > 0 ? found.Take(max) : found;
            }));
            app.MapPost("/requestedSongs/add", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var email = Str(body, "email");
                if (store.User(email) == null || Str(body, "songName").Trim() == "")
                {
                    return store.User(email) == null ? Fail(404, "no account with this e-mail") : Fail(400, "a song name is needed");
                }

                var keys = new[] { "songName", "musicDirector", "album", "movieName" };
                var found = Open().FirstOrDefault(r => keys.All(k => Same(Str(r, k), Str(body, k))));
                if (found == null)
                {
                    found = new JsonObject
                    {
                        ["id"] = store.Requests.Select(r => Int(r, "id")).DefaultIfEmpty(0).Max() + 1, ["dat_added"] = Now(),
                        ["requesters"] = new JsonArray(), ["songId"] = null, ["dat_fulfilled"] = null, ["fastTrack"] = 0, ["email"] = null, ["notified"] = new JsonArray()
                    };
                    foreach (var key in keys.Concat(new[] { "songArtist", "lyricist", "year" }))
                    {
                        found[key] = Str(body, key).Trim();
                    }

                    store.Requests.Add(found);
                }

                if (!Lists(found["requesters"], email))
                {
                    found["requesters"].AsArray().Add(email);
                }

                return Ok(Describe(store, found, email));
            });
            app.MapGet("/requestedSongs/fulfilledUserSongs/{email}", (string email) =>
            {
                var user = store.User(email);
                if (user == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                var songs = store.Requests.Where(r => Lists(r["requesters"], email) && Str(r, "dat_fulfilled") != "" && store.Song(Str(r, "songId")) != null).Select(r =>
                {
                    var song = store.SongFor(user, store.Song(Str(r, "songId")));
                    song["notified"] = Lists(r["notified"], email) ? 1 : 0;
                    return (JsonNode)song;
                });
                return Ok(new JsonArray(songs.ToArray()));
            });
            app.MapGet("/requestedSongs/fulfillCheckNotification/{email}", (string email) =>
            {
                if (store.User(email) == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                var seen = store.Requests.Where(r => Lists(r["requesters"], email) && Str(r, "dat_fulfilled") != "" && !Lists(r["notified"], email)).ToList();
                seen.ForEach(r => r["notified"].AsArray().Add(email));
                return Ok(seen.Count);
            });
        }

        /// <summary>
        /// Whether the e-mail is in a request's list of requesters or of those notified.
        /// </summary>
        private static bool Lists(JsonNode emails, string email)
        {
            return emails.AsArray().Any(e => Same(e.ToString(), email));
        }

        /// <summary>
        /// A request as the app reads it: the search list and the request lists read the date and the count
        /// under different keys, so both are given.
        /// </summary>
        private static JsonObject Describe(Store store, JsonNode request, string email)
        {
            var count = request["requesters"].AsArray().Count;
            return new JsonObject
            {
                ["id"] = Int(request, "id"), ["songId"] = request["songId"]?.DeepClone(), ["songName"] = Str(request, "songName"),
                ["musicDirector"] = Str(request, "musicDirector"), ["album"] = Str(request, "album"), ["movieName"] = Str(request, "movieName"),
                ["songArtist"] = Str(request, "songArtist"), ["lyricist"] = Str(request, "lyricist"), ["year"] = Str(request, "year"), ["albumArtURI"] = Str(store.Song(Str(request, "songId")), "albumArtURI"),
                ["dat_added"] = Str(request, "dat_added"), ["date_requested"] = Str(request, "dat_added"), ["requestsCounter"] = count,
                ["numberOfRequests"] = count, ["requested"] = Lists(request["requesters"], email) ? 1 : 0,
                ["fastTrack"] = Int(request, "fastTrack"), ["email"] = request["email"]?.DeepClone(), ["dat_fulfilled"] = request["dat_fulfilled"]?.DeepClone()
            };
        }
    }
}
