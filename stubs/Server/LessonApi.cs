// Part of the stand-in for the app's backend API: classes with their producers, modules, topics and
// lessons and each user's progress through them, submitted recordings, practice sessions and the
// weekly statistics (and their CSV) made from them; the videos of classes, modules and topics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    public static class LessonApi
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/classes/userClasses/{email}", (string email, HttpRequest request) =>
            {
                var user = store.User(email);
                if (user == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                var completed = user["completed"].AsArray().Select(id => id.ToString()).ToHashSet();
                var classes = Classes(store, request);
                foreach (var node in classes)
                {
                    var progress = Progress(node.AsObject(), completed);
                    node["isCompleted"] = progress.Done == progress.All ? 1 : 0;
                }

                // The app counts the classes under "classes" but reads them as the first value of data.
                return Ok(new JsonObject { ["classes"] = classes });
            });
            app.MapGet("/classes/getClassProducer/{id}", (string id, HttpRequest request) =>
                Ok(new JsonArray(Classes(store, request).Where(c => Str(c, "producer_id") == id).Select(c => c.DeepClone()).ToArray())));
            app.MapGet("/videos/{name}", (string name) => Media(store, "videos", name, "video/mp4"));
            app.MapGet("/producer/getStudioProducerInfo/{id}", (string id) =>
            {
                var producer = store.List("producers").FirstOrDefault(p => Str(p, "id") == id);
                return producer == null ? Fail(404, "no producer " + id) : Ok(producer.DeepClone());
            });
            app.MapPost("/lessons/complete", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null || !store.Lessons().Any(l => Str(l.Lesson, "id") == Str(body, "id")))
                {
                    return user == null ? Fail(404, "no account with this e-mail") : Fail(404, "no lesson " + Str(body, "id"));
                }

                var completed = user["completed"].AsArray();
                if (!completed.Any(id => id.ToString() == Str(body, "id")))
                {
                    completed.Add(Int(body, "id"));
                }

                return Ok(completed.DeepClone());
            });
            app.MapPost("/recordings", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.UserById(Str(body, "id_student"));
                if (user == null || store.Song(Str(body, "id_song")) == null)
                {
                    return Fail(404, "no such student or song");
                }

                try
                {
                    var size = Convert.FromBase64String(Str(body, "file")).Length;
                    if (size == 0)
                    {
                        return Fail(400, "the recording is empty");
                    }

                    var recording = new JsonObject
                    {
                        ["id"] = store.Users.Sum(u => u["recordings"].AsArray().Count) + 1, ["id_lesson"] = Int(body, "id_lesson"), ["id_song"] = Str(body, "id_song"),
                        ["duration"] = Int(body, "duration"), ["reverb"] = Str(body, "reverb"), ["size"] = size, ["file"] = Str(body, "file"), ["received"] = Now()
                    };
                    user["recordings"].AsArray().Add(recording);
                    return Ok(new JsonObject { ["id"] = Int(recording, "id"), ["size"] = size });
                }
                catch (FormatException)
                {
                    return Fail(400, "the recording is not Base64");
                }
            });
            app.MapPost("/classAnalytics", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var user = store.User(Str(body, "email"));
                if (user == null || store.Song(Str(body, "song_id")) == null || Date(Str(body, "date_hour")) == DateTime.MinValue)
                {
                    return user == null ? Fail(404, "no account with this e-mail") : Fail(400, "a song and a date are needed");
                }

                user["sessions"].AsArray().Add(body);
                return Ok(body.DeepClone());
            });
            app.MapGet("/classAnalytics/user/{email}/{weeks:int}", (string email, int weeks) =>
            {
                var user = store.User(email);
                return user == null ? Fail(404, "no account with this e-mail") : Ok(Statistics(store, user, weeks));
            });
            app.MapGet("/classAnalytics/csv/{email}", (string email) =>
            {
                var user = store.User(email);
                if (user == null)
                {
                    return Fail(404, "no account with this e-mail");
                }

                var csv = new StringBuilder("date,song_id,song_name,lesson_id,practice_seconds,play_along_seconds,played_full_song\n");
                foreach (var session in user["sessions"].AsArray().OrderBy(s => Date(Str(s, "date_hour"))))
                {
                    var analytics = session["songAnalytics"];
                    csv.AppendLine(string.Join(",", Str(session, "date_hour"), Str(session, "song_id"), "\"" + Str(store.Song(Str(session, "song_id")), "songName").Replace("\"", "\"\"") + "\"",
                        Int(session, "lesson_id"), Int(analytics, "session_time"), Int(analytics, "timeOnPlayScreen"), Str(analytics, "playedFullSong")));
                }

                return Results.File(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv", "stats.csv");
            });
        }

        /// <summary>
        /// The classes of the catalogue, their videos with full addresses.
        /// </summary>
        private static JsonArray Classes(Store store, HttpRequest request)
        {
            return Addressed(store.List("classes"), request).AsArray();
        }

        /// <summary>
        /// Sets "completion" (percent of lessons done) on a class, module or topic and everything under it,
        /// and "assignment_completed" on each lesson.
        /// </summary>
        private static (int Done, int All) Progress(JsonObject node, ISet<string> completed)
        {
            var children = new[] { "modules", "topics", "lessons" }.Select(k => node[k]).FirstOrDefault(c => c != null);
            var progress = (Done: 0, All: 1);
            if (children == null)
            {
                progress.Done = completed.Contains(Str(node, "id")) ? 1 : 0;
                node["assignment_completed"] = progress.Done;
            }
            else
            {
                progress = children.AsArray().Select(c => Progress(c.AsObject(), completed)).Aggregate((Done: 0, All: 0), (a, b) => (a.Done + b.Done, a.All + b.All));
            }

            node["completion"] = progress.All == 0 ? 0 : 100 * progress.Done / progress.All;
            return progress;
        }

        /// <summary>
        /// The last weeks' practice, newest week first, weeks from Sunday, days listed from Saturday back to
        /// Sunday, in whole minutes; a week earns the badge when it beats every earlier week.
        /// </summary>
        private static JsonObject Statistics(Store store, JsonNode user, int weeks)
        {
            DateTime WeekOf(DateTime day) => day.Date.AddDays(-(int)day.DayOfWeek);
            var topics = store.Lessons().ToDictionary(l => Str(l.Lesson, "id"), l => l.Topic);
            var sessions = user["sessions"].AsArray().Select(s => (At: Date(Str(s, "date_hour")), Minutes: (Int(s["songAnalytics"], "session_time") + 30) / 60,
                Topic: topics.GetValueOrDefault(Str(s, "lesson_id")))).ToList();
            var totals = sessions.GroupBy(s => WeekOf(s.At)).ToDictionary(g => g.Key, g => g.Sum(s => s.Minutes));
            int BestBefore(DateTime week) => totals.Where(t => t.Key < week).Select(t => t.Value).DefaultIfEmpty(0).Max();
            var current = WeekOf(DateTime.Now);
            var list = new JsonArray();
            for (var index = 0; index < weeks; index++)
            {
                var start = current.AddDays(-7 * index);
                var inWeek = sessions.Where(s => WeekOf(s.At) == start).ToList();
                var days = Enumerable.Range(0, 7).Reverse().Select(d => (JsonNode)new JsonObject
                {
                    ["day"] = start.AddDays(d).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["sessions"] = new JsonArray(inWeek.Where(s => s.At.Date == start.AddDays(d)).Select(s => (JsonNode)new JsonObject { ["duration"] = s.Minutes }).ToArray())
                });
                var topicTimes = inWeek.Where(s => s.Topic != null).GroupBy(s => s.Topic).Select(g => (JsonNode)new JsonObject
                {
                    ["topic_id"] = Int(g.Key, "id"), ["topic_name"] = Str(g.Key, "title"), ["topic_time"] = g.Sum(s => s.Minutes)
                });
                var total = inWeek.Sum(s => s.Minutes);
                list.Add(new JsonObject
                {
                    ["dat_start"] = start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ["dat_end"] = start.AddDays(6).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["badge"] = total > 0 && total > BestBefore(start) ? 1 : 0, ["days"] = new JsonArray(days.ToArray()), ["topics"] = new JsonArray(topicTimes.ToArray())
                });
            }

            return new JsonObject { ["previous_best"] = BestBefore(current), ["week"] = list };
        }
    }
}
