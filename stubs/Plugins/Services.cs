// Stand-ins for the services that the game's own classes reach: the cloud key-value store (kept in
// memory) and the system share sheet (keeps what was last handed to it).
using System.Collections.Generic;
using UnityEngine;

public static class CloudKeyValueStore
{
    public static Dictionary<string, string> values = new Dictionary<string, string>();

    public static void SetString(string key, string value)
    {
        values[key] = value;
    }

    public static void Synchronize()
    {
        Debug.Log("cloud store synchronized, " + values.Count + " keys");
    }
}

public static class ShareSheet
{
    public static string lastImage;
    public static string lastCaption;

    public static void Share(string imagePath, string caption)
    {
        lastImage = imagePath;
        lastCaption = caption;
        Debug.Log("share sheet: " + caption);
    }
}
