/*
 * Shows the bundled update notes once per notes version, saving that version in obscured prefs and
 * hiding the object when it was already seen.
 */
using Prime31;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class closeMessage : MonoBehaviour
{
    public TextMeshPro updateNotesText;
    public TextAsset updateNotes_txt;
    void Start()
    {
        int version = 1;
        // Expects "version~notes", e.g. "3~Bug fixes" gives version 3; text after a second ~ is
        // dropped.
        string[] stringParts = updateNotes_txt.text.Split('~');
        version = int.Parse(stringParts[0]);
        updateNotesText.text = stringParts[1];

        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("update_latest",0) != version)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("update_latest",version);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }
        else
        {
            close();
        }
    }
    void review()
    {
        EtceteraAndroid.openReviewPageInPlayStore(false);
    }
    void close()
    {
        gameObject.SetActive(false);
    }


}
