// Stand-in for the Heyzap ad service. Fetch makes an ad available ("available"); Show, when one is
// available, uses it up, reports "show" and, after adSeconds of game time, "hide" (a rewarded video
// reports "incentivized_result_complete" first).
using System.Collections;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static float adSeconds = 3;
        public static int testSuiteShown;
        internal static AdPlayer player;

        public static void Start(string publisherId, int options)
        {
            // Only logs; the real SDK starts its ad networks here, and this stub ignores the
            // publisher id.
            Debug.Log("ads started with options " + options);
        }

        public static void ShowMediationTestSuite()
        {
            // Counts instead of opening the real test suite screen.
            testSuiteShown++;
            Debug.Log("mediation test suite shown");
        }

        internal static void reset()
        {
            testSuiteShown = 0;
            player = null;
            HZInterstitialAd.clear();
            HZVideoAd.clear();
            HZIncentivizedAd.clear();
        }
    }

    internal class AdPlayer : MonoBehaviour
    {
    }

    public abstract class HZAd<T>
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            // Available at once and reported within the call; the real SDK reports after a network
            // fetch.
            available = true;
            report("available");
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            if (!available)
            {
                return;
            }
            available = false;
            if (HeyzapAds.player == null)
            {
                HeyzapAds.player = new GameObject("ad").AddComponent<AdPlayer>();
            }
            report("show");
            HeyzapAds.player.StartCoroutine(finish());
        }

        static IEnumerator finish()
        {
            yield return new WaitForSeconds(HeyzapAds.adSeconds);
            if (typeof(T) == typeof(HZIncentivizedAd))
            {
                report("incentivized_result_complete");
            }
            report("hide");
        }

        static void report(string adState)
        {
            listener?.Invoke(adState, "default");
        }

        internal static void clear()
        {
            listener = null;
            available = false;
        }
    }

    public class HZInterstitialAd : HZAd<HZInterstitialAd>
    {
    }

    public class HZVideoAd : HZAd<HZVideoAd>
    {
    }

    public class HZIncentivizedAd : HZAd<HZIncentivizedAd>
    {
    }
}
