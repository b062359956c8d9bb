/*
 * Writes the bytes into the temporary cache folder, or takes a ready path, and passes only the
 * path on to DesktopShare.
 */
using System.IO;
using UnityEngine;

public static class ShareFile
{
    public static void Share(string fileName, byte[] data)
    {
        var path = Path.Combine(Application.temporaryCachePath, fileName);
        File.WriteAllBytes(path, data);
        Share(path, null, null);
    }

    public static void Share(string path, string subject, string text)
    {
        DesktopShare.Share(path);
    }
}
