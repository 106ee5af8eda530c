using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A stamp card: each stamp is kept, and a full card gives the premium modes free plays and starts
/// a new card.
/// </summary>
public class FreeplayRewardsCard : MonoBehaviour
{
    public int stampsPerCard = 5;
    public int playsPerCard = 1;

    public void getStamp()
    {
        int stamps = ObscuredPrefs.GetInt("rewardStamps", 0) + 1;
        if (stamps >= stampsPerCard)
        {
            stamps = 0;
            ObscuredPrefs.SetInt("fiveSuitCoins", ObscuredPrefs.GetInt("fiveSuitCoins", 0) + playsPerCard);
            ObscuredPrefs.SetInt("exSingleSuitCoins", ObscuredPrefs.GetInt("exSingleSuitCoins", 0) + playsPerCard);
        }
        ObscuredPrefs.SetInt("rewardStamps", stamps);
        ObscuredPrefs.Save();
    }
}
