using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class AchievementHandler : MonoBehaviour
{
    // 16 for each mode (1, 2, 3, 4, 5, 1ex), then the table wins of those modes at 96-101.
    public List<Achievement> achievements;

    void Awake()
    {
        foreach (Achievement achievement in achievements)
        {
            achievement.achieved = ObscuredPrefs.GetBool("achievement_" + achievement.id, false);
        }
    }

    /// <summary>
    /// Marks the achievement achieved when value meets its goal, keeps it and reports it.
    /// </summary>
    public void checkAchievement(string id, float value)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.id == id && !achievement.achieved &&
                (achievement.lowerIsBetter ? value <= achievement.goal : value >= achievement.goal))
            {
                achievement.achieved = true;
                ObscuredPrefs.SetBool("achievement_" + id, true);
                ObscuredPrefs.Save();
                Social.ReportProgress(id, 100, null);
            }
        }
    }
}
