/*
 * Loads album-art textures for http URLs, looking first in an in-memory dictionary, then in files
 * under persistentDataPath/Thumbnails, and finally downloading through DataManager. Textures read
 * from disk or downloaded are added to the memory cache, and downloaded bytes are also written to
 * disk, so a later Load can be served without the network. Downloads are capped by a shared
 * counter that Load increments and OnImageDownloadComplete decrements. Unload destroys every
 * texture in memory and empties the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using briraTix.Dalnodex.DataAccess;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public static class ThumbnailCache
    {
        /// <summary>
        /// Upper bound on downloads in flight; once 14 are running, Load reports null and false
        /// instead of starting another.
        /// </summary>
        private const int MaxSimultenousDownloads = 14;

        private static readonly Dictionary<string, Texture2D> MemoryCache = new Dictionary<string, Texture2D>();

        private static int simultaneousDonwloads = 0;

        /// <summary>
        /// load a texture from disk/memory/internet
        /// </summary>
        /// <param name="albumArtUrl"></param>
        /// <param name="callback"></param>
        /// <returns>true if more data is going to be available</returns>
        public static bool Load(string albumArtUrl, Action<Texture2D> callback)
        {
            // Null or empty URLs and non-http URLs get a null callback but still return true; the
            // return value is false only when a download could not be started.
            if (string.IsNullOrEmpty(albumArtUrl))
            {
                callback(null);
                return true;
            }

            if (!albumArtUrl.StartsWith("http"))
            {
                callback(null); // to give the flag to unload because the decision was made to avoid caching local album art locally
                return true;
            }

            var tex = LoadFromMemoryCache(albumArtUrl);
            if (tex != null)
            {
                callback(tex);
                return true;
            }

            tex = LoadFromDiskCache(albumArtUrl);
            if (tex != null)
            {
                callback(tex);
                return true;
            }

            // Without a connection, or with 14 downloads already running, nothing is requested:
            // the callback gets null right away and false signals that no texture will follow from
            // this call.
            if (DataManager.Instance.IsInternetConnected && simultaneousDonwloads < MaxSimultenousDownloads)
            {
                simultaneousDonwloads++;

                // On completion the counter slot is released, and the callback gets either the new
                // texture or null.
                DataManager.Instance.GetRawDataFromWeb(albumArtUrl, (isSuccess, url, responseData) =>
                {
                    OnImageDownloadComplete(isSuccess, url, responseData, callback);
                });

                return true;
            }
            else
            {
                callback(null);
                return false;
            }
        }

        /// <summary>
        /// Textures already handed to callers are destroyed as well; the files on disk are left in
        /// place.
        /// </summary>
        public static void Unload()
        {
            foreach (var tex in MemoryCache.Values)
            {
                GameObject.Destroy(tex);
            }

            MemoryCache.Clear();
        }

        private static string GetLocalDirectory()
        {
            var path = Application.persistentDataPath + "/Thumbnails/";
            return path;
        }

        private static string GetLocalFilePath(string url)
        {
            // Files are named by the last path segment of the URL, so two URLs ending in the same
            // file name share one cache file.
            var path = GetLocalDirectory() + Path.GetFileName(url);
            return path;
        }

        private static Texture2D LoadFromDiskCache(string url)
        {
            var path = GetLocalFilePath(url);

            if (File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                var tex = CreateTexture(bytes);

                // A texture read from disk is also added to memory, so the next Load for this URL
                // skips the file.
                SaveToMemoryCache(url, tex);
                return tex;
            }

            return null;
        }

        private static Texture2D CreateTexture(byte[] data)
        {
            Texture2D tex;
            // LoadImage resizes the texture to the decoded image's dimensions, and passing true
            // marks it non-readable, dropping the CPU-side pixel copy.
            tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Bilinear;
            tex.LoadImage(data, true);
            return tex;
        }

        private static Texture2D LoadFromMemoryCache(string url)
        {
            return MemoryCache.TryGetValue(url, out var tex) ? tex : null;
        }


        private static void OnImageDownloadComplete(bool success, string url, byte[] data, Action<Texture2D> callback)
        {
            // Decremented before the success check, so the slot is freed whether or not the
            // download succeeded.
            simultaneousDonwloads--;
            if (success)
            {
                var tex = CreateTexture(data);
                // The raw downloaded bytes are written rather than the texture, and
                // LoadFromDiskCache decodes them the same way later.
                SaveToDiskCache(url, data);
                SaveToMemoryCache(url, tex);

                callback?.Invoke(tex);
            }
            else
            {
                callback?.Invoke(null);
            }
        }

        private static void SaveToDiskCache(string url, byte[] data)
        {
            var path = GetLocalDirectory();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            path = GetLocalFilePath(url);
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key; catching it keeps the
        /// texture already stored for that URL.
        /// </summary>
        private static void SaveToMemoryCache(string url, Texture2D texture)
        {
            try
            {
                MemoryCache.Add(url, texture);
            }
            catch (ArgumentException)
            {
                // already cached
            }
        }
    }
}
