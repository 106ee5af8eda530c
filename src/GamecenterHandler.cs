/*
 * Each public method reads one statistic, saved under its prefix and the numeric save code (0 when
 * never saved), and passes it to report, which submits it to the leaderboard named by the same
 * prefix and the mode name; a caller must pass the modeName and saveCode of the same mode, since
 * the two are used for different keys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Sends a mode's stored statistics to its leaderboards, named statistic and mode ("bestScore_5").
/// </summary>
public class GamecenterHandler : MonoBehaviour
{
    public void reportBestScore(string modeName, int saveCode)
    {
        report("bestScore_", modeName, ObscuredPrefs.GetInt("bestScore_" + saveCode, 0));
    }

    public void reportLeastMoves(string modeName, int saveCode)
    {
        report("bestMoves_", modeName, ObscuredPrefs.GetInt("bestMoves_" + saveCode, 0));
    }

    public void reportLeastUndos(string modeName, int saveCode)
    {
        report("bestUndos_", modeName, ObscuredPrefs.GetInt("bestUndos_" + saveCode, 0));
    }

    public void reportTotalPlays(string modeName, int saveCode)
    {
        report("totalPlays_", modeName, ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0));
    }

    public void reportTotalWins(string modeName, int saveCode)
    {
        report("totalWins_", modeName, ObscuredPrefs.GetInt("totalWins_" + saveCode, 0));
    }

    // In hundredths of a second.
    public void reportBestTime(string modeName, int saveCode)
    {
        // A best time of 83.456 seconds gives 8345.6, which the cast truncates to 8345.
        report("bestTime_", modeName, (long)(ObscuredPrefs.GetFloat("bestTime_" + saveCode, 0) * 100));
    }

    void report(string statistic, string modeName, long value)
    {
        Social.ReportScore(value, statistic + modeName, null);
    }
}
