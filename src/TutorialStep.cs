using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// One tutorial step's object; its button sends close.
/// </summary>
public class TutorialStep : MonoBehaviour
{
    public string prefKey;

    void close()
    {
        gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(prefKey))
        {
            ObscuredPrefs.SetBool(prefKey, true);
            ObscuredPrefs.Save();
        }
    }
}
