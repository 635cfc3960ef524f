// Stand-in for Google Play's expansion-file downloader (GooglePlayDownloader): the expansion folder and the main .obb live in the data folder.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    private const string MainObbName = "main.1.obb";

    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (string.IsNullOrEmpty(expansionFilePath))
        {
            return null;
        }
        string main = Path.Combine(expansionFilePath, MainObbName);
        return File.Exists(main) ? main : null;
    }

    public static void FetchOBB()
    {
        string main = Path.Combine(GetExpansionFilePath(), MainObbName);
        File.WriteAllBytes(main, new byte[0]);
        Debug.Log("[GooglePlayDownloader] fetched " + main);
    }
}
