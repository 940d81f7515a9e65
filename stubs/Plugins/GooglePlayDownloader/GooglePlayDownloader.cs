// Stands in for the Google Play expansion file (OBB) downloader: this machine is not an Android
// device, so there is no external storage and no expansion file.
using System;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        Console.WriteLine("[OBB] fetch: no expansion file on this machine");
    }
}
