// Part of the stand-in for the app's backend API: accounts (register, log in, passwords, details,
// versions), app settings, subscriptions, the Facebook sign-in token flow and the site pages the app
// opens. Mails are written to the server's log.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using static Server.ServerApp;

namespace Server
{
    public static class AccountApi
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/users/login/email", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                var password = Str(user, "password");
                return password == "" || password != Str(body, "password") ? Fail(401, "wrong password") : Ok(LoggedIn(store, user, Str(body, "version"), request));
            });
            app.MapPost("/users/login/social", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = Str(body, "userID") == "" ? null : store.Users.FirstOrDefault(u => Str(u["social"], Str(body, "type")) == Str(body, "userID"));
                return user == null ? Fail(404, "no account for this sign-in") : Ok(LoggedIn(store, user, Str(body, "version"), request));
            });
            app.MapPost("/users/register", async (HttpRequest request) =>
            {
                var body = await Body(request);
                string email = Str(body, "email"), type = Str(body, "type"), socialId = Str(body, "socialID");
                if (!email.Contains('@') || (type == "email" ? Str(body, "password") == "" : socialId == ""))
                {
                    return Fail(400, type == "email" ? "an e-mail and a password are needed" : "an e-mail and a sign-in id are needed");
                }

                var user = store.User(email);
                if (user != null)
                {
                    // A social sign-in with the e-mail of an existing account joins that account.
                    if (type == "email")
                    {
                        return Fail(409, "an account with this e-mail exists");
                    }

                    user["social"][type] = socialId;
                    return Ok(Profile(user));
                }

                var id = store.Users.Select(u => Int(u["profile"], "id")).DefaultIfEmpty(0).Max() + 1;
                var version = Str(body, "version");
                user = new JsonObject
                {
                    ["password"] = type == "email" ? Str(body, "password") : "",
                    ["social"] = type == "email" ? new JsonObject() : new JsonObject { [type] = socialId },
                    ["profile"] = new JsonObject
                    {
                        ["id"] = id, ["email"] = email, ["firstName"] = Str(body, "firstName"), ["lastName"] = Str(body, "lastName"),
                        ["userName"] = email.Split('@')[0], ["location"] = Str(body, "location"), ["photoURI"] = "",
                        ["preferredLanguage"] = Str(body, "preferredLanguage"), ["active"] = type == "email" ? 0 : 1, ["testUser"] = 0,
                        ["update_version"] = 0, ["flg_fraud"] = 0, ["newest_version"] = version, ["last_newest_version"] = version,
                        ["hasAccessToLessons"] = 0, ["subscriptions"] = new JsonArray()
                    }
                };
                store.AddUser(user);
                if (type == "email")
                {
                    Mail(app, store, request, email, "verify", "Confirm your briraTix account", "/account/verify/");
                }

                return Ok(Profile(user));
            });
            app.MapGet("/users/getUserDetails/{email}", (string email) =>
            {
                var user = store.User(email);
                return user == null ? Fail(404, "no account with this e-mail") : Ok(Profile(user));
            });
            app.MapPost("/users/changePassword", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null || Str(user, "password") == "" || Str(user, "password") != Str(body, "currentPassword"))
                {
                    return user == null ? Fail(404, "no account with this e-mail") : Fail(401, "the current password does not match");
                }

                if (Str(body, "newPassword") == "")
                {
                    return Fail(400, "the new password is empty");
                }

                user["password"] = Str(body, "newPassword");
                return Ok(Profile(user));
            });
            app.MapGet("/users/forgot/{email}", (string email, HttpRequest request) =>
            {
                return store.User(email) == null ? Fail(404, "no account with this e-mail")
                    : Ok(Mail(app, store, request, email, "reset", "Reset your briraTix password", "/password/reset/"));
            });
            app.MapGet("/users/resendAuth/{email}", (string email, HttpRequest request) =>
            {
                var user = store.User(email);
                if (user == null || Int(user["profile"], "active") == 1)
                {
                    return user == null ? Fail(404, "no account with this e-mail") : Fail(409, "this account is already confirmed");
                }

                return Ok(Mail(app, store, request, email, "verify", "Confirm your briraTix account", "/account/verify/"));
            });
            app.MapPost("/users/checkVersion", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (!Version.TryParse(Str(body, "version"), out var running))
                {
                    return Fail(400, "no version");
                }

                var latest = store.Config("LatestVersion");
                return Ok(new JsonObject { ["update"] = running < Version.Parse(latest), ["current_version"] = latest, ["text"] = store.Config("LatestVersionText") });
            });
            app.MapPost("/users/updateUserLog", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                body["received"] = Now();
                user["engagement"].AsArray().Add(body);
                return Ok(body.DeepClone());
            });
            app.MapPost("/notifications", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null || Str(body, "playerID") == "")
                {
                    return user == null ? Fail(404, "no account with this e-mail") : Fail(400, "no player id");
                }

                var ids = user["notifications"].AsArray();
                if (!ids.Any(i => i.ToString() == Str(body, "playerID")))
                {
                    ids.Add(Str(body, "playerID"));
                }

                return Ok(ids.DeepClone());
            });
            app.MapGet("/images/{name}", (string name) => Media(store, "images", name, "image/png"));
            app.MapGet("/users/getUserLocationDetails", (HttpContext context) =>
            {
                var region = Str(store.Catalog["regions"], context.Connection.RemoteIpAddress?.ToString());
                return region == "" ? Fail(404, "no region known for this address") : Ok(new JsonObject { ["region"] = region });
            });
            app.MapGet("/terms/latest", () => Ok(store.List("terms").OrderByDescending(t => Int(t, "version")).First().DeepClone()));
            app.MapGet("/siteConfig/getByType/{type}", (string type) =>
            {
                var value = store.Config(type);
                return value == "" ? Fail(404, "no setting " + type) : Ok(new JsonArray(new JsonObject { ["type"] = type, ["value"] = value }));
            });
            app.MapGet("/subscriptions", () => Ok(store.List("subscriptions").DeepClone()));
            app.MapPost("/subscriptions/subscribeUser", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (store.UserById(Str(body, "id_user")) == null || !store.List("subscriptions").Any(s => Str(s, "id") == Str(body, "id_subscription")))
                {
                    return Fail(404, "no such user or subscription");
                }

                // A subscription starts only on a store receipt of a payment; the billing stand-in never has one.
                return Fail(402, "the store did not confirm a payment for this receipt");
            });
            MapFacebook(app, store);
            MapSite(app, store);
        }

        /// <summary>
        /// After a log-in with the app's version: the newest version the user ran and the one before it,
        /// and whether a newer version is out; the profile goes out with its photo's full address.
        /// </summary>
        private static JsonNode LoggedIn(Store store, JsonNode user, string version, HttpRequest request)
        {
            var profile = user["profile"];
            var newest = Str(profile, "newest_version");
            if (Version.TryParse(version, out var running))
            {
                profile["last_newest_version"] = newest;
                profile["newest_version"] = Version.TryParse(newest, out var known) && known > running ? newest : version;
                profile["update_version"] = running < Version.Parse(store.Config("LatestVersion")) ? 1 : 0;
            }

            return Addressed(profile, request);
        }

        private static JsonNode Profile(JsonNode user)
        {
            return user["profile"].DeepClone();
        }

        /// <summary>
        /// Sends a mail holding a one-time site link (written to the log) and returns where it went.
        /// </summary>
        private static JsonNode Mail(WebApplication app, Store store, HttpRequest request, string email, string kind, string subject, string page)
        {
            var token = Guid.NewGuid().ToString("N");
            store.MailTokens[token] = (email, kind);
            app.Logger.LogInformation("Mail to {Email}: {Subject}: {Link}", email, subject, BaseUrl(request) + page + token);
            return new JsonObject { ["email"] = email, ["subject"] = subject };
        }

        /// <summary>
        /// The app posts a token, opens the site's Facebook login page with it and polls until that page
        /// has signed someone in.
        /// </summary>
        private static void MapFacebook(WebApplication app, Store store)
        {
            app.MapPost("/facebookAuth", async (HttpRequest request) =>
            {
                var token = Str(await Body(request), "token");
                if (token == "" || store.FacebookTokens.ContainsKey(token))
                {
                    return Fail(400, "a new token is needed");
                }

                var entry = new JsonObject { ["id"] = (store.FacebookTokens.Count + 1).ToString(), ["token"] = token, ["dat_created"] = Now(), ["flg_authenticated"] = false, ["flg_registered"] = false };
                store.FacebookTokens[token] = entry;
                return Ok(entry.DeepClone());
            });
            app.MapGet("/facebookAuth/{token}", (string token) =>
            {
                if (!store.FacebookTokens.TryGetValue(token, out var entry))
                {
                    return Fail(404, "unknown token");
                }

                var user = store.Users.FirstOrDefault(u => Str(u["social"], "facebook") == Str(entry, "facebook_id") && Str(entry, "facebook_id") != "");
                entry["user_id"] = user == null ? null : Str(user["profile"], "id");
                entry["flg_registered"] = user != null;
                return Ok(entry.DeepClone(), (bool)entry["flg_authenticated"] ? "success" : "pending");
            });
            app.MapGet("/facebook/login/{token}", (string token, HttpRequest request) =>
            {
                string name = request.Query["name"], email = request.Query["email"];
                if (!store.FacebookTokens.TryGetValue(token, out var entry))
                {
                    return Page("Facebook sign-in", "<p>This sign-in link is unknown or has expired.</p>", 404);
                }

                if (string.IsNullOrWhiteSpace(name) || email == null || !email.Contains('@'))
                {
                    return Page("Facebook sign-in", "<form method=\"get\"><p>Sign in to briraTix with the Facebook identity:</p>"
                        + "<p>Name <input name=\"name\"></p><p>E-mail <input name=\"email\"></p><p><button>Sign in</button></p></form>");
                }

                // The same e-mail always gets the same Facebook id; the account's e-mail is made from that id, which the
                // app's automatic login sends back as the id.
                var facebookId = (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant()))) % 1000000000000000UL).ToString();
                entry["name"] = name.Trim();
                entry["email"] = facebookId + "@facebook.com";
                entry["facebook_id"] = facebookId;
                entry["flg_authenticated"] = true;
                return Page("Facebook sign-in", "<p>Signed in as " + WebUtility.HtmlEncode(name.Trim()) + ". You can go back to the app.</p>");
            });
        }

        private static void MapSite(WebApplication app, Store store)
        {
            app.MapGet("/SubscriptionFaq", () =>
            {
                var products = string.Concat(store.List("subscriptions").Select(s => "<li>" + WebUtility.HtmlEncode(Str(s, "productName")) + ": " + Int(s, "period") + " month(s)</li>"));
                var faq = string.Concat(store.List("subscriptionFaq").Select(f => "<h2>" + WebUtility.HtmlEncode(Str(f, "q")) + "</h2><p>" + WebUtility.HtmlEncode(Str(f, "a")) + "</p>"));
                return Page("Subscription FAQ", "<ul>" + products + "</ul>" + faq);
            });
            app.MapGet("/account/verify/{token}", (string token) =>
            {
                if (!store.MailTokens.TryGetValue(token, out var mail) || mail.Kind != "verify" || store.User(mail.Email) == null)
                {
                    return Page("Confirm your account", "<p>This link is unknown or was already used.</p>", 404);
                }

                store.MailTokens.Remove(token);
                store.User(mail.Email)["profile"]["active"] = 1;
                return Page("Confirm your account", "<p>Your account " + WebUtility.HtmlEncode(mail.Email) + " is confirmed.</p>");
            });
            app.MapMethods("/password/reset/{token}", new[] { "GET", "POST" }, async (string token, HttpRequest request) =>
            {
                if (!store.MailTokens.TryGetValue(token, out var mail) || mail.Kind != "reset" || store.User(mail.Email) == null)
                {
                    return Page("Reset your password", "<p>This link is unknown or was already used.</p>", 404);
                }

                var password = request.HasFormContentType ? (string)(await request.ReadFormAsync())["password"] : null;
                if (string.IsNullOrEmpty(password))
                {
                    return Page("Reset your password", "<form method=\"post\"><p>New password <input type=\"password\" name=\"password\"></p><p><button>Save</button></p></form>");
                }

                store.MailTokens.Remove(token);
                store.User(mail.Email)["password"] = password;
                return Page("Reset your password", "<p>The password of " + WebUtility.HtmlEncode(mail.Email) + " is changed.</p>");
            });
        }
    }
}
