// Part of the stand-in for the app's backend API: the in-memory state, seeded at start from the data
// folder (catalog.json, users.json, requests.json, songs/<songId>.mnk, instruments/<Code>.wav).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using static Server.ServerApp;

namespace Server
{
    public class Store
    {
        /// <summary>
        /// Per-user lists, empty until used.
        /// </summary>
        private static readonly string[] UserLists = { "history", "completed", "sessions", "recordings", "engagement", "notifications" };

        public readonly string DataPath;

        public readonly JsonObject Catalog;

        /// <summary>
        /// Each user: profile (the keys the app reads), password, social {type: id}, library {songId: {transactionDate,
        /// favoriteFlag}} and the lists above.
        /// </summary>
        public readonly JsonArray Users;

        public readonly JsonArray Requests;

        /// <summary>
        /// Download links handed out by /song/link: token → song id.
        /// </summary>
        public readonly Dictionary<string, int> Packages = new Dictionary<string, int>();

        /// <summary>
        /// Password-reset and verification links sent by mail: token → (email, kind).
        /// </summary>
        public readonly Dictionary<string, (string Email, string Kind)> MailTokens = new Dictionary<string, (string, string)>();

        /// <summary>
        /// Facebook sign-in requests of the app, by the token it posted.
        /// </summary>
        public readonly Dictionary<string, JsonObject> FacebookTokens = new Dictionary<string, JsonObject>();

        public Store(string dataPath)
        {
            this.DataPath = dataPath;
            this.Catalog = this.Load("catalog.json").AsObject();
            this.Users = this.Load("users.json").AsArray();
            this.Requests = this.Load("requests.json").AsArray();
            foreach (var user in this.Users)
            {
                WithLists(user);
            }
        }

        /// <summary>
        /// Adds a user of a password and a profile, with empty lists.
        /// </summary>
        public void AddUser(JsonNode user)
        {
            this.Users.Add(WithLists(user));
        }

        private static JsonNode WithLists(JsonNode user)
        {
            user["social"] ??= new JsonObject();
            user["library"] ??= new JsonObject();
            foreach (var list in UserLists)
            {
                user[list] ??= new JsonArray();
            }

            return user;
        }

        private JsonNode Load(string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(this.DataPath, file)));
        }

        public JsonArray List(string name)
        {
            return this.Catalog[name].AsArray();
        }

        public string Config(string type)
        {
            return Str(this.Catalog["siteConfig"], type);
        }

        public JsonNode User(string email)
        {
            return this.Users.FirstOrDefault(u => Same(Str(u["profile"], "email"), email));
        }

        public JsonNode UserById(string id)
        {
            return this.Users.FirstOrDefault(u => Str(u["profile"], "id") == id);
        }

        public JsonNode Song(string id)
        {
            return this.List("songs").FirstOrDefault(s => Str(s, "songId") == id);
        }

        /// <summary>
        /// Every lesson of every class with the topic it belongs to.
        /// </summary>
        public IEnumerable<(JsonNode Lesson, JsonNode Topic)> Lessons()
        {
            return this.List("classes").SelectMany(c => c["modules"].AsArray()).SelectMany(m => m["topics"].AsArray())
                .SelectMany(t => t["lessons"].AsArray().Select(l => (l, t)));
        }

        /// <summary>
        /// A catalogue song as one user sees it: with the favourite flag and date of their library entry.
        /// </summary>
        public JsonObject SongFor(JsonNode user, JsonNode song)
        {
            var result = song.DeepClone().AsObject();
            var entry = user["library"][Str(song, "songId")];
            result["favoriteFlag"] = Int(entry, "favoriteFlag");
            result["transactionDate"] = entry == null ? null : Str(entry, "transactionDate");
            return result;
        }

        public JsonArray Songs(JsonNode user, IEnumerable<JsonNode> songs)
        {
            return new JsonArray(songs.Select(s => (JsonNode)this.SongFor(user, s)).ToArray());
        }

        /// <summary>
        /// The user's library entry for a song, made on first use.
        /// </summary>
        public JsonNode LibraryEntry(JsonNode user, string songId)
        {
            return user["library"][songId] ??= new JsonObject { ["transactionDate"] = Now(), ["favoriteFlag"] = 0 };
        }

        /// <summary>
        /// Premium songs need the free period still running or an active premium subscription.
        /// </summary>
        public bool HasPremium(JsonNode user)
        {
            var now = DateTime.Now;
            return now <= Date(this.Config("freeSubscriptionPeriodEnd")) || user["profile"]["subscriptions"].AsArray().Any(s => Int(s, "status") == 1
                && Same(Str(s, "reference"), "premium") && Date(Str(s, "effective_date")) <= now && now <= Date(Str(s, "expiration_date")));
        }

        public string SongPackagePath(string songId)
        {
            return Path.Combine(this.DataPath, "songs", songId + ".mnk");
        }
    }
}
