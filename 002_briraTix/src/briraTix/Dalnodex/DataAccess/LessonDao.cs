/*
 * Keeps each user's class tree in four flat tables (class_info, module_info, topic_info,
 * lesson_info), and every row is tagged with the user's profile GUID. Saving walks the tree class,
 * module, topic, lesson, and each child row carries its parent's key: the class server ID for
 * modules, the module ID for topics, and the topic ID plus class server ID for lessons. Reading
 * runs one query per table in that same order and attaches each row to the parent built by an
 * earlier query. The order of the reads therefore matters. The class also counts open assignments
 * and flags catalogue songs in tab_data as lessons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Each user's classes as the server last sent them: class, module, topic and lesson rows,
    /// rebuilt into the same tree on read for offline lessons.
    /// </summary>
    public class LessonDao : BaseDAO
    {
        /// <summary>
        /// Replaces the user's whole class tree with the given one (an empty list leaves none), then
        /// calls back.
        /// </summary>
        public void SaveUpdateClassesForCurrentUser(UserProfile profile, List<ClassInfo> classes, Action done)
        {
            // Every delete and insert below uses this GUID, so only this user's rows are replaced
            // and other users' trees stay as they are.
            string user = profile.ProfileGuid;
            PerformNonQueryTransaction(() =>
            {
                // The deletes are added before the inserts in the same callback, so a class,
                // module, topic or lesson missing from the new list does not survive the save.
                foreach (string table in new[] { "class_info", "module_info", "topic_info", "lesson_info" })
                {
                    AddStatement("DELETE FROM " + table + " WHERE user_profile_guid = @0", user);
                }
                foreach (ClassInfo c in classes)
                {
                    // A null classProducer stores null names through ?.; producer_id is stored
                    // separately and is read back into both producerId and the producer's stageId.
                    AddStatement("INSERT INTO class_info (user_profile_guid, server_id, producer_id, producer_first_name, producer_last_name, title, class_art_uri, is_active, order_sequence, completion, video_url, video_type) VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)",
                        user, c.serverID, c.producerId, c.classProducer?.firstName, c.classProducer?.lastName, c.title, c.classArtUri, c.isActive, c.orderSequence, c.completion, c.videoURL, c.videoType);
                    // The module row keeps c.serverID, and the read uses that value to find the
                    // owning class again.
                    foreach (ModuleInfo m in c.moduleList)
                    {
                        AddStatement("INSERT INTO module_info (user_profile_guid, class_server_id, id, title, order_sequence, video_url, video_type) VALUES (@0, @1, @2, @3, @4, @5, @6)",
                            user, c.serverID, m.ID, m.Title, m.OrderSequence, m.videoURL, m.videoType);
                        // The topic row keeps only m.ID as its parent key, so the read finds the
                        // parent module by module ID alone.
                        foreach (LessonTopicInfo t in m.ListTopicInfo)
                        {
                            AddStatement("INSERT INTO topic_info (user_profile_guid, module_id, id, title, description, order_sequence, enabled, completion, assignment_exists, video_url, video_type) VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10)",
                                user, m.ID, t.ID, t.Title, t.Description, t.OrderSequence, t.Enabled, t.Completion, t.AssignementExists, t.videoURL, t.videoType);
                            foreach (LessonInfo l in t.LessonList)
                            {
                                // Only the song's server GUID is stored for a lesson; the song's
                                // other details are not kept in this table.
                                AddStatement("INSERT INTO lesson_info (user_profile_guid, class_server_id, topic_id, id, song_server_guid, title, description, instructor_name, order_sequence, enabled, is_assigned, is_completed, is_reviewed, feedback) VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13)",
                                    user, c.serverID, t.ID, l.serverLessonInfoID, l.userLessonSong.SongInfo.ServerGUID, l.title, l.description, l.instructorName,
                                    l.orderSequence, l.enabled, l.isAssignedFlag, l.isCompletedFlag, l.isReviewedFlag, l.feedback);
                            }
                        }
                    }
                }
            });
            // done runs after PerformNonQueryTransaction has returned in this method, including
            // when the list is empty.
            done();
        }

        /// <summary>
        /// The user's classes with their modules, topics and lessons, each lesson also in its class's
        /// lessonsList and holding a song that has only the server GUID.
        /// </summary>
        public List<ClassInfo> GetUserLocalLessonsClass(UserProfile profile)
        {
            // This list is filled first; the module and lesson reads search it by class server ID.
            var classes = new List<ClassInfo>();
            // These two dictionaries map module ID to module and topic ID to topic. If a module or
            // topic ID repeats, the later row wins, and children attach to that row.
            var modules = new Dictionary<int, ModuleInfo>();
            var topics = new Dictionary<int, LessonTopicInfo>();
            // ORDER BY rowid gives the rows back in insertion order, which is the order of the
            // list last saved.
            ReadData("SELECT * FROM class_info WHERE user_profile_guid = @0 ORDER BY rowid", () =>
            {
                while (dbReader.Read())
                {
                    // completion goes through Convert.ToSingle, and the producer is rebuilt from
                    // its two name columns.
                    classes.Add(new ClassInfo
                    {
                        serverID = Number("server_id"),
                        producerId = Number("producer_id"),
                        classProducer = new ProducerInfo { firstName = Text("producer_first_name"), lastName = Text("producer_last_name"), stageId = Number("producer_id") },
                        title = Text("title"),
                        classArtUri = Text("class_art_uri"),
                        isActive = Flag("is_active"),
                        orderSequence = Number("order_sequence"),
                        completion = Convert.ToSingle(dbReader["completion"]),
                        videoURL = Text("video_url"),
                        videoType = Text("video_type")
                    });
                }
            }, null, profile.ProfileGuid);
            ReadData("SELECT * FROM module_info WHERE user_profile_guid = @0 ORDER BY rowid", () =>
            {
                while (dbReader.Read())
                {
                    var module = new ModuleInfo { ID = Number("id"), Title = Text("title"), OrderSequence = Number("order_sequence"), videoURL = Text("video_url"), videoType = Text("video_type") };
                    modules[module.ID] = module;
                    // First throws InvalidOperationException when no loaded class has this server
                    // ID. When two classes share an ID, the module goes to the first of them.
                    classes.First(c => c.serverID == Number("class_server_id")).moduleList.Add(module);
                }
            }, null, profile.ProfileGuid);
            ReadData("SELECT * FROM topic_info WHERE user_profile_guid = @0 ORDER BY rowid", () =>
            {
                while (dbReader.Read())
                {
                    var topic = new LessonTopicInfo
                    {
                        ID = Number("id"),
                        Title = Text("title"),
                        Description = Text("description"),
                        OrderSequence = Number("order_sequence"),
                        Enabled = Flag("enabled"),
                        Completion = Convert.ToSingle(dbReader["completion"]),
                        AssignementExists = Flag("assignment_exists"),
                        videoURL = Text("video_url"),
                        videoType = Text("video_type")
                    };
                    topics[topic.ID] = topic;
                    // The dictionary indexer throws KeyNotFoundException for a module ID the
                    // module read did not load.
                    modules[Number("module_id")].ListTopicInfo.Add(topic);
                }
            }, null, profile.ProfileGuid);
            ReadData("SELECT * FROM lesson_info WHERE user_profile_guid = @0 ORDER BY rowid", () =>
            {
                while (dbReader.Read())
                {
                    // The song holds only its server GUID; its other fields keep their defaults.
                    var lesson = new LessonInfo
                    {
                        serverLessonInfoID = Number("id"),
                        classInfoServerID = Number("class_server_id"),
                        userLessonSong = new UserSong { SongInfo = new SongInfo { ServerGUID = Text("song_server_guid") } },
                        title = Text("title"),
                        description = Text("description"),
                        instructorName = Text("instructor_name"),
                        orderSequence = Number("order_sequence"),
                        enabled = Flag("enabled"),
                        isAssignedFlag = Flag("is_assigned"),
                        isCompletedFlag = Flag("is_completed"),
                        isReviewedFlag = Flag("is_reviewed"),
                        feedback = Text("feedback")
                    };
                    // The same lesson object goes into the topic's LessonList and, on the next
                    // line, into its class's lessonsList, so a change made through one list shows
                    // in the other.
                    topics[Number("topic_id")].LessonList.Add(lesson);
                    classes.First(c => c.serverID == lesson.classInfoServerID).lessonsList.Add(lesson);
                }
            }, null, profile.ProfileGuid);
            return classes;
        }

        /// <summary>
        /// The user's lessons assigned and not yet completed.
        /// </summary>
        public int GetAssignmentCount(string profileGuid)
        {
            int count = 0;
            // COUNT(*) always yields exactly one row, so the single Read below always finds the
            // value; for a user with no matching lessons it is 0.
            ReadData("SELECT COUNT(*) AS assignments FROM lesson_info WHERE user_profile_guid = @0 AND is_assigned = 1 AND is_completed = 0", () =>
            {
                dbReader.Read();
                count = Number("assignments");
            }, null, profileGuid);
            return count;
        }

        /// <summary>
        /// Marks the songs as lessons in the catalogue, then calls back.
        /// </summary>
        public void ForceSetSongsAsLessons(UserProfile profile, List<UserSong> songs, Action done)
        {
            // An empty list starts no transaction, but done is still called.
            if (songs.Count > 0)
            {
                // Each song is matched by server GUID in tab_data; a song not in the catalogue
                // updates no row.
                PerformNonQueryTransaction(() => songs.ForEach(song => AddStatement("UPDATE tab_data SET is_lesson = 1 WHERE server_guid = @0", song.SongInfo.ServerGUID)));
            }
            done();
        }
    }
}
