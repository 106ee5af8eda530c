using UnityEngine;

public class ServerSettingsManager : MonoBehaviour
{
    /// <summary>
    /// The value the settings server sent for key, else defaultValue.
    /// </summary>
    public int getInt(string key, int defaultValue)
    {
        return RemoteSettings.GetInt(key, defaultValue);
    }
}
