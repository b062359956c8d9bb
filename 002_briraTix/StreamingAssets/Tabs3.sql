-- Schema of StreamingAssets/Tabs3.sqdb, the database the app ships and LocalConnector copies to the
-- persistent data folder on first run. The DAOs of briraTix.Dalnodex.DataAccess read and write these tables;
-- db_version must hold EnvironmentVariables.DbVersion, or the copy is replaced at start.
-- Made in this folder with python3's sqlite3 module:
--   rm -f Tabs3.sqdb && python3 -c "import sqlite3; sqlite3.connect('Tabs3.sqdb').executescript(open('Tabs3.sql').read())"

CREATE TABLE db_version (version TEXT);
INSERT INTO db_version VALUES ('3.5');

CREATE TABLE user_profile (email TEXT PRIMARY KEY COLLATE NOCASE, profile_guid TEXT, user_name TEXT, first_name TEXT,
  last_name TEXT, location TEXT, photo_url TEXT, preferred_language TEXT, active_flag INT, test_user_flag INT,
  enrolled_private_classes INT);

CREATE TABLE user_subscription (user_profile_guid TEXT, id_subscription INT, store TEXT, reference TEXT, status INT,
  effective_date TEXT, expiration_date TEXT);

CREATE TABLE tab_data (server_guid TEXT PRIMARY KEY, song_name TEXT, artist TEXT, movie_name TEXT, music_director TEXT,
  year INT, album_art_url TEXT, album_art_thumbnail_uri TEXT, lyricist TEXT, language TEXT, tags TEXT, is_lesson INT,
  is_in_album INT, is_premium INT);

CREATE TABLE user_song (user_profile_guid TEXT, server_guid TEXT, favorite INT DEFAULT 0, transaction_date TEXT,
  local_file_path TEXT, is_completed INT DEFAULT 0, PRIMARY KEY (user_profile_guid, server_guid));

CREATE TABLE class_info (user_profile_guid TEXT, server_id INT, producer_id INT, producer_first_name TEXT,
  producer_last_name TEXT, title TEXT, class_art_uri TEXT, is_active INT, order_sequence INT, completion REAL,
  video_url TEXT, video_type TEXT);

CREATE TABLE module_info (user_profile_guid TEXT, class_server_id INT, id INT, title TEXT, order_sequence INT,
  video_url TEXT, video_type TEXT);

CREATE TABLE topic_info (user_profile_guid TEXT, module_id INT, id INT, title TEXT, description TEXT,
  order_sequence INT, enabled INT, completion REAL, assignment_exists INT, video_url TEXT, video_type TEXT);

CREATE TABLE lesson_info (user_profile_guid TEXT, class_server_id INT, topic_id INT, id INT, song_server_guid TEXT,
  title TEXT, description TEXT, instructor_name TEXT, order_sequence INT, enabled INT, is_assigned INT,
  is_completed INT, is_reviewed INT, feedback TEXT);
