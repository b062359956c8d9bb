/*
 * Lets the user save a copy of an existing file through a single-file save dialog filtered to that
 * file's extension. The copy runs in the dialog's callback and overwrites any file at the chosen
 * destination.
 */
using System;
using System.IO;
using UnityEngine;

public static class DesktopShare
{
    public static void Share(string path)
    {
        if (String.IsNullOrEmpty(path))
            return;

        var fileName = Path.GetFileName(path);
        // Drops the leading dot, so "clip.mp4" gives the filter "mp4".
        var ext = Path.GetExtension(fileName).Remove(0, 1);

        Component_FileDialog.FileDialog.SaveSingleFile(
            title: "Save Recording",
            message: "Save Recording",
            inDirectory: null,
            fileName: fileName,
            filterExtensions: new[] {ext},
            buttonText: "Save",
            destination => {
                if (!String.IsNullOrEmpty(destination))
                    CopyFile(path, destination);
            });
    }

    private static void CopyFile(string source, string destination)
    {
        if(File.Exists(source))
            File.Copy(source, destination, true);
    }
}
