/*
 * Holds the single SQLite connection object for a database file kept under
 * Application.persistentDataPath. Initialize copies the bundled database from streaming assets
 * only when no local copy exists. UpdateDataBaseFile always deletes and replaces the local copy.
 * Both then build a new SqliteConnection over that file, and GetConnection returns null until one
 * of them has run.
 */
using System;
using System.Data;
using System.IO;
using UnityEngine;
using Mono.Data.Sqlite;

namespace briraTix.Dalnodex.DataAccess
{
    public class LocalConnector
    {
        private static LocalConnector instance;

        public static LocalConnector Instance { get { return instance ?? (instance = new LocalConnector()); } }

        private const string FileName = "Tabs3.sqdb";
        private IDbConnection connection;

        public IDbConnection GetConnection()
        {
            return connection;
        }

        public void Initialize()
        {
            string dbPath = Path.Combine(Application.persistentDataPath, FileName);
            if (!File.Exists(dbPath))
            {
                string filePath = Path.Combine(Application.streamingAssetsPath, FileName);
                CreateDatabaseFile(filePath, dbPath);
               
            }
            try
            {
                connection = new SqliteConnection("URI=file:" + dbPath + ";PRAGMA journal_mode=WAL;");
            }
            catch (SqliteException e)
            {
                Debug.Log("Sql exception " + e);
            }
        }

        public void UpdateDataBaseFile()
        {

            string dbPath = Path.Combine(Application.persistentDataPath, FileName);
            string filePath = Path.Combine(Application.streamingAssetsPath, FileName);
            File.Delete(dbPath);
            Debug.Log("Reinit: Create new db ");
            CreateDatabaseFile(filePath, dbPath);
            // open db
            try
            {
                // Only constructs the connection object, and nothing in this class calls Open.
                // Unlike Initialize, this connection string sets no journal_mode.
                connection = new SqliteConnection("URI=file:" + dbPath);
            }
            catch (SqliteException e)
            {
                Debug.Log("Sql exception " + e);
            }
        }

        private static void CreateDatabaseFile(string sourcePath, string destinationPath)
        {
            byte[] bytes;
            if (sourcePath.Contains("://"))
            {
                WWW www = new WWW(sourcePath);
                while (!www.isDone)
                {}
                bytes = www.bytes;
            }
            else
            {
                bytes = File.ReadAllBytes(sourcePath);
            }
            File.WriteAllBytes(destinationPath, bytes);
        }

    }
}
