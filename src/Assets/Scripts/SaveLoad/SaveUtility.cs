/*
 * Finds a folder the save file can be written to. IsDirectoryWritable creates the folder, then
 * writes and deletes an empty file with a random name, and reports false with a log line if any of
 * that throws. BestPath tries a folder under local application data, then one under the temp path,
 * and returns the first that passes, or null.
 */
using System;
using System.IO;
using UnityEngine;

public static class SaveUtility
{
    public static bool IsDirectoryWritable(string path)
    {
        try
        {
            Directory.CreateDirectory(path);
            // A random file name keeps the test from touching any existing file.
            string testFile = Path.Combine(path, Path.GetRandomFileName());
            File.WriteAllText(testFile, string.Empty);
            File.Delete(testFile);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("SaveUtility: " + path + " is not writable: " + e.Message);
            return false;
        }
    }

    // The next best place for the save file when the persistent data path can't be used
    public static string BestPath()
    {
        string[] paths = {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UndeadTycoon"),
            Path.Combine(Path.GetTempPath(), "UndeadTycoon")
        };
        foreach (string path in paths)
        {
            if (IsDirectoryWritable(path))
            {
                return path;
            }
        }
        // Null means neither folder could be written.
        return null;
    }
}
