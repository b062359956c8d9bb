// Part of the stand-in for the app's backend API: the song catalogue (search, genres, languages,
// albums and their tracks, top downloaded, recently added), each user's library, favourites and play
// history, song download links and packages (downloads counted) and the instrument files the player downloads.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    public static class SongApi
    {
        public static void Map(WebApplication app, Store store)
        {
            var songs = store.List("songs");
            IResult ForUser(string email, Func<JsonNode, IResult> answer)
            {
                var user = store.User(email);
                return user == null ? Fail(404, "no account with this e-mail") : answer(user);
            }

            IResult Listed(JsonNode data)
            {
                return Ok(new JsonObject { ["results"] = data });
            }

            app.MapGet("/genres", () => Ok(store.List("genres").DeepClone()));
            app.MapGet("/languages/listAll", () => Ok(store.List("languages").DeepClone()));
            app.MapGet("/albums/getAll/{count:int?}", (int? count) =>
                Ok(new JsonArray(store.List("albums").OrderByDescending(a => Str(a, "datAdded")).Take(count ?? int.MaxValue).Select(a => a.DeepClone()).ToArray())));
            app.MapGet("/tracks/getByAlbum/{albumId}/{email}", (string albumId, string email) => ForUser(email, user =>
                Ok(new JsonArray(songs.Where(s => Str(s, "albumId") == albumId).Select((s, i) => (JsonNode)new JsonObject { ["positionOrder"] = i + 1, ["songInfo"] = store.SongFor(user, s) }).ToArray()))));
            app.MapGet("/song/getSong/{email}/{songId}", (string email, string songId) => ForUser(email, user =>
            {
                var song = store.Song(songId);
                return song == null ? Fail(404, "no song " + songId) : Ok(store.SongFor(user, song));
            }));
            app.MapGet("/song/categorizedSearch/{search}/{email}", (string search, string email) => ForUser(email, user =>
            {
                bool Has(JsonNode node, string key) => Str(node, key).Contains(search.Trim(), StringComparison.OrdinalIgnoreCase);
                var data = new JsonObject();
                foreach (var key in new[] { "songName", "movieName", "musicDirector", "artist" })
                {
                    data[key] = store.Songs(user, songs.Where(s => Has(s, key)));
                }

                data["albums"] = new JsonArray(store.List("albums").Where(a => Has(a, "albumName") || Has(a, "artist")).Select(a => a.DeepClone()).ToArray());
                return Ok(data);
            }));
            app.MapGet("/song/recentlyAdded/{email}/{count:int}", (string email, int count) =>
                ForUser(email, user => Listed(store.Songs(user, songs.OrderByDescending(s => Date(Str(s, "dat_added"))).Take(count)))));
            app.MapGet("/song/topDownloaded/{email}/{count:int}", (string email, int count) =>
                ForUser(email, user => Listed(store.Songs(user, songs.OrderByDescending(s => Int(s, "downloads")).Take(count)))));
            app.MapPost("/song/searchTags", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var tags = (body["search"] as JsonArray)?.Select(t => t?.ToString()).ToArray() ?? Array.Empty<string>();
                return ForUser(Str(body, "email"), user => Ok(store.Songs(user, songs.Where(s => s["tags"].AsArray().Any(t => tags.Any(x => Same(x, t.ToString())))))));
            });
            app.MapGet("/song/searchByGenre/{email}/{genre}", (string email, string genre) => ForUser(email, user =>
                store.List("genres").Any(g => Same(Str(g, "genre"), genre)) ? Ok(store.Songs(user, songs.Where(s => Same(Str(s, "genre"), genre)))) : Fail(404, "no genre " + genre)));
            app.MapGet("/usersong/getLibrary/{email}", (string email) => ForUser(email, user =>
                Ok(store.Songs(user, songs.Where(s => user["library"][Str(s, "songId")] != null).OrderByDescending(s => Date(Str(user["library"][Str(s, "songId")], "transactionDate")))))));
            app.MapGet("/usersong/getAllUserAlbums/{email}", (string email) => ForUser(email, user =>
            {
                var albumIds = songs.Where(s => user["library"][Str(s, "songId")] != null).Select(s => Str(s, "albumId")).ToHashSet();
                return Ok(new JsonArray(store.List("albums").Where(a => albumIds.Contains(Str(a, "id"))).Select(a => a.DeepClone()).ToArray()));
            }));
            app.MapGet("/usersong/list/{email}", (string email) => ForUser(email, user =>
                Listed(store.Songs(user, songs.Where(s => Int(user["library"][Str(s, "songId")], "favoriteFlag") == 1)))));
            foreach (var (path, favorite) in new[] { ("/usersong/addFavorite", 1), ("/usersong/removeFavorite", 0) })
            {
                app.MapPost(path, async (HttpRequest request) =>
                {
                    var body = await Body(request);
                    return ForUser(Str(body, "email"), user =>
                    {
                        var song = store.Song(Str(body, "songId"));
                        if (song == null)
                        {
                            return Fail(404, "no song " + Str(body, "songId"));
                        }

                        store.LibraryEntry(user, Str(song, "songId"))["favoriteFlag"] = favorite;
                        return Ok(store.SongFor(user, song));
                    });
                });
            }

            app.MapGet("/userHistory/get/{email}/{count:int}", (string email, int count) => ForUser(email, user =>
            {
                var played = user["history"].AsArray().OrderByDescending(h => Date(Str(h, "date"))).Select(h => Str(h, "songId")).Distinct();
                return Ok(store.Songs(user, played.Select(store.Song).Where(s => s != null).Take(count)));
            }));
            app.MapPost("/userHistory/add", async (HttpRequest request) =>
            {
                var body = await Body(request);
                return ForUser(Str(body, "email"), user =>
                {
                    if (store.Song(Str(body, "songId")) == null)
                    {
                        return Fail(404, "no song " + Str(body, "songId"));
                    }

                    user["history"].AsArray().Add(new JsonObject { ["songId"] = Int(body, "songId"), ["date"] = Now() });
                    return Ok(null);
                });
            });
            app.MapGet("/song/link/{email}/{songId}/preview", (string email, string songId, HttpRequest request) => ForUser(email, user =>
            {
                var song = store.Song(songId);
                if (song == null || !File.Exists(store.SongPackagePath(songId)))
                {
                    return Fail(404, "no package for song " + songId);
                }

                if (Int(song, "flg_premium") == 1 && !store.HasPremium(user))
                {
                    return Fail(403, "this song needs a premium subscription");
                }

                // The app names the downloaded file after the last 32 characters of the link: the token.
                var token = Guid.NewGuid().ToString("N");
                store.Packages[token] = Int(song, "songId");
                store.LibraryEntry(user, songId);
                return Ok(BaseUrl(request) + "/song/package/" + token);
            }));
            app.MapGet("/song/package/{token}", (string token) =>
            {
                if (!store.Packages.TryGetValue(token, out var songId))
                {
                    return Fail(404, "unknown link");
                }

                var song = store.Song(songId.ToString());
                song["downloads"] = Int(song, "downloads") + 1;
                return Results.File(File.ReadAllBytes(store.SongPackagePath(songId.ToString())), "application/zip", songId + ".mnk");
            });
            app.MapPost("/instruments/getPrograms", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (Str(body, "platform") == "" || body["programs"] is not JsonArray programs)
                {
                    return Fail(400, "a platform and programs are needed");
                }

                var entries = programs.Select(p => p?.ToString()).Where(p => p != null && File.Exists(InstrumentPath(store, p + ".wav"))).Distinct()
                    .Select(p => (JsonNode)new JsonObject
                    {
                        ["fileName"] = p + ".wav", ["fileSize"] = new FileInfo(InstrumentPath(store, p + ".wav")).Length.ToString(),
                        ["program"] = p, ["url"] = BaseUrl(request) + "/instruments/files/" + Uri.EscapeDataString(p + ".wav")
                    });
                return Ok(new JsonArray(new JsonArray(entries.ToArray())));
            });
            app.MapGet("/instruments/files/{name}", (string name) =>
            {
                var path = InstrumentPath(store, name);
                return path != null && File.Exists(path) ? Results.File(File.ReadAllBytes(path), "audio/wav", name) : Fail(404, "no instrument " + name);
            });
        }

        /// <summary>
        /// The instrument file of that name, or null for a name that would leave the folder.
        /// </summary>
        private static string InstrumentPath(Store store, string name)
        {
            return Path.GetFileName(name) == name ? Path.Combine(store.DataPath, "instruments", name) : null;
        }
    }
}
