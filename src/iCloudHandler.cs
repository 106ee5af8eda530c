/*
 * saveMode writes each statistic of one mode that exists in the local prefs to the cloud store as
 * text, then synchronises; saveAchievements writes 1 for each achieved achievement and
 * synchronises.
 */
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Copies a mode's statistics and the achievements to the cloud key-value store.
/// </summary>
public class iCloudHandler : MonoBehaviour
{
    public AchievementHandler achievements;

    static readonly string[] statistics = { "bestMoves_", "bestUndos_", "bestScore_", "totalPlays_", "totalWins_" };

    public void saveMode(string modeName)
    {
        // The save code is the mode name, except that "1ex" is saved under -1: "5" reads
        // bestScore_5, "1ex" reads bestScore_-1.
        string saveCode = modeName == "1ex" ? "-1" : modeName;
        foreach (string statistic in statistics)
        {
            if (ObscuredPrefs.HasKey(statistic + saveCode))
            {
                CloudKeyValueStore.SetString(statistic + saveCode, ObscuredPrefs.GetInt(statistic + saveCode, 0).ToString());
            }
        }
        if (ObscuredPrefs.HasKey("bestTime_" + saveCode))
        {
            // Invariant culture writes 83.5 as "83.5" whatever the device's decimal separator.
            CloudKeyValueStore.SetString("bestTime_" + saveCode, ObscuredPrefs.GetFloat("bestTime_" + saveCode, 0).ToString(CultureInfo.InvariantCulture));
        }
        CloudKeyValueStore.Synchronize();
    }

    public void saveAchievements()
    {
        foreach (Achievement achievement in achievements.achievements)
        {
            if (achievement.achieved)
            {
                // Unachieved ones write nothing, so no cloud key is ever set back.
                CloudKeyValueStore.SetString("achievement_" + achievement.id, "1");
            }
        }
        CloudKeyValueStore.Synchronize();
    }
}
