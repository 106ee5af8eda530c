/*
 * Paces and shows interstitial, video and rewarded ads through the Heyzap SDK for players who have
 * not purchased, and logs shows and clicks to Flurry. Init reads the purchase state and the stored
 * level counter, starts the SDK and, on the ad path, registers one display listener per ad type.
 * Those listeners then drive showingAd, game pausing and the rewards stamp as ads open and close.
 * ShowInterstitial and ShowVideoInterstitial share levelsSinceLastAd, kept in ObscuredPrefs, while
 * Update feeds a seconds counter in PlayerPrefs that only the video path reads. The object
 * survives scene loads, so its counters and listeners stay alive.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class AdManager : MonoBehaviour 
{
    public PurchaseManager manager;
    public ServerSettingsManager settings;
    public UpDownManager game;
    public FreeplayRewardsCard rewardsCard;

    /// <summary>
    /// False once the purchase manager reports a purchase; ShowInterstitial, ShowVideoInterstitial
    /// and showRewardedVideo return at once while it is false.
    /// </summary>
    ObscuredBool showAds;
    /// <summary>
    /// Counts pacing calls that showed nothing since the last ad, mirrored to the
    /// "levelsSinceLastAd" ObscuredPrefs key so it survives restarts.
    /// </summary>
    ObscuredInt levelsSinceLastAd;
    /// <summary>
    /// True while an ad is open or about to open; the show methods and the listener callbacks set
    /// and clear it.
    /// </summary>
    public bool showingAd;

    public bool autoFetchVideos;

    /// <summary>
    /// Holds the fraction of a second not yet added to secondsSinceLastAd.
    /// </summary>
    float secondsCounted;

    void Awake()
    {
        // Keeps the manager, and so its counters and SDK listeners, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    // Runs after every Awake, once the purchase manager can answer.
    void Start()
    {
        Init();
    }

    // Counts the seconds since the last ad into secondsSinceLastAd.
    void Update()
    {
        secondsCounted += Time.deltaTime;
        if (secondsCounted >= 1)
        {
            // Subtracting rather than zeroing keeps the leftover fraction, e.g. 0.98 + 0.05 = 1.03
            // leaves 0.03 toward the next second.
            secondsCounted -= 1;
            // ShowVideoInterstitial reads this for its 120-second rule, and endedVideo resets it
            // to 0.
            PlayerPrefs.SetInt("secondsSinceLastAd", PlayerPrefs.GetInt("secondsSinceLastAd", 0) + 1);
        }
    }

    void startedInterstitial()
    {
        showingAd = true;
    }

    void endedInterstitial(bool complete = true)
    {
        showingAd = false;
    }

    void startedVideo()
    {
        // Freezes gameplay while the video plays; endedVideo clears the flag.
        game.paused = true;
        showingAd = true;
    }

    /// <summary>
    /// Resets both pacing counters so the next interstitial or video waits a full minLevels or 120
    /// seconds again, then unpauses, lets the waiting deal go on and grants a rewards stamp.
    /// </summary>
    void endedVideo(bool complete = true)
    {
        levelsSinceLastAd = 0;
        ObscuredPrefs.SetInt("levelsSinceLastAd", 0);
        PlayerPrefs.SetInt("secondsSinceLastAd", 0);

        game.paused = false;
        showingAd = false;
        rewardsCard.getStamp();
    }

    void startedRewardedVideo()
    {
        showingAd = true;
    }
    void finishedRewardedVideo(bool complete)
    {
        showingAd = false;
    }

    public void Init()
    {
        // A purchase turns all ad display off.
        showAds = !manager.isPurchased();

        // Restores the pacing counter saved by the show methods, starting at 0 on first run.
        levelsSinceLastAd = ObscuredPrefs.GetInt("levelsSinceLastAd", 0);

        // Only the ad-supported path attaches the listeners and prefetches a video, so
        // startedVideo and endedVideo are reached only there.
        if (showAds)
        {
            Heyzap.HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 16);
            setupInterstitialListener ();
            setupVideoListener ();
            setupIncentivizedListener ();
            Heyzap.HZVideoAd.Fetch ();
        }
        else
        {
            Heyzap.HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", 17);
        }
        if (autoFetchVideos) {
            Debug.Log ("ad autofetched");
        }
    }

    public void reInitShowAds()
    {
        Debug.Log ("reInitShowAds");
        // Only refreshes the flag; the SDK start and the listeners set up in Init are left as they
        // were.
        showAds = !manager.isPurchased();
    }

    int tapCount;
    public void showTestSuite() 
    {
        tapCount++;
        // Opens the test suite on every tenth call, e.g. calls 10, 20 and 30; other calls only
        // count.
        if (tapCount % 10 == 0) {
            Heyzap.HeyzapAds.ShowMediationTestSuite ();
        }
    }
    public void showHypr()
    {
    }
        
    public void ShowInterstitial()
    {
        if (!showAds)
            return;
        
        Debug.Log("ShowInterstitial");
        // Set before the availability check and cleared on every path that shows nothing.
        showingAd = true;
        // With the server's minLevels, default 2, and the counter at 0, two calls only count up to
        // 2, and the third call tries to show.
        if (levelsSinceLastAd >= settings.getInt("minLevels", 2))
        {
            bool success = false;
            if (!success)
            {
                if (Heyzap.HZInterstitialAd.IsAvailable()) 
                {
                    Heyzap.HZInterstitialAd.Show();
                    success = true;
                } 
                else if (!Heyzap.HZInterstitialAd.IsAvailable())
                {
                    // Starts loading so a later call can find an ad; the counter still rises, so
                    // the next call tries again.
                    Heyzap.HZInterstitialAd.Fetch ();
                }
            }
            if (!success)
            {
                levelsSinceLastAd++;
                showingAd = false;
            }
            else
            {
                // A shown interstitial restarts the level count here, since its listener does not
                // reset counters.
                levelsSinceLastAd = 0;
            }
        }
        else
        {
            levelsSinceLastAd++;
            showingAd = false;
        }
        // Saved on every call that gets past the showAds check, whether an ad was shown or not.
        ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
        ObscuredPrefs.Save();
    }

    public void ShowVideoInterstitial()
    {
        if (!showAds)
            return;
        
        Debug.Log("ShowVideoInterstitial");
        showingAd = true;

        // Either rule opens the gate: enough levels, or more than 120 seconds, so 121 qualifies
        // but 120 does not. A shown video resets both counters later, in endedVideo, when its
        // listener reports "hide".
        if (levelsSinceLastAd >= settings.getInt("minLevels", 2) || PlayerPrefs.GetInt("secondsSinceLastAd", 0) > 120)
        {
            bool success = false;
            if (!success)
            {
                if (Heyzap.HZVideoAd.IsAvailable()) 
                {
                    Heyzap.HZVideoAd.Show();
                    success = true;
                } 
                else if (!Heyzap.HZVideoAd.IsAvailable())
                {
                    Heyzap.HZVideoAd.Fetch ();
                }
            }
            // Clears showingAd on every path that shows nothing, as ShowInterstitial does.
            if (!success)
            {
                levelsSinceLastAd++;
                showingAd = false;
            }
        }
        else
        {
            levelsSinceLastAd++;
            showingAd = false;
        }
        ObscuredPrefs.SetInt("levelsSinceLastAd", levelsSinceLastAd);
        ObscuredPrefs.Save();
    }
        
    /// <summary>
    /// Also starts a fetch when nothing is ready, so polling this method keeps an ad loading.
    /// </summary>
    public bool isRewardedVideoAvailable()
    {
        if (Heyzap.HZIncentivizedAd.IsAvailable()) {
            return true;
        }
        Heyzap.HZIncentivizedAd.Fetch ();
        return false;
    }

    /// <summary>
    /// No level or time pacing applies here; showingAd is set by the incentivized listener on
    /// "show".
    /// </summary>
    public void showRewardedVideo()
    {
        if (!showAds)
            return;

        bool success = false;
        if (!success && Heyzap.HZIncentivizedAd.IsAvailable ()) 
        {
            Heyzap.HZIncentivizedAd.Show ();
            success = true;
        } 
    }

    void setupInterstitialListener() {
        // On "show" marks the ad as open and logs it; on "hide" clears showingAd and fetches the
        // next interstitial.
        Heyzap.HZInterstitialAd.AdDisplayListener adListener = delegate(string adState, string adTag){

            if(adState.Equals("show")){
                Debug.Log("interstitial Ad SHOW");
                startedInterstitial();
                Prime31.FlurryAnalytics.logEvent("Ad Shown",new Dictionary<string,string>(){
                    {"type","interstitial"}
                });
            }
            if(adState.Equals("hide")){
                Debug.Log("interstitial Ad HIDE");
                endedInterstitial();
                Heyzap.HZInterstitialAd.Fetch ();
            }
            if(adState.Equals("failed")){
                Debug.Log("interstitial Ad HIDE");
            }
            if(adState.Equals("available")){
                Debug.Log("static ad loaded");
            }
            if(adState.Equals("fetch_failed")){
            }
            if(adState.Equals("audio_starting")){
            }
            if(adState.Equals("audio_finished")){
            }
            if(adState.Equals("click")){
                Prime31.FlurryAnalytics.logEvent("Ad Clicked",new Dictionary<string,string>(){
                    {"type","interstitial"}
                });
            }

        };
        Heyzap.HZInterstitialAd.SetDisplayListener(adListener);
    }

    void setupVideoListener() {
        // "show" pauses the game through startedVideo; "hide" runs endedVideo to reset pacing,
        // unpause and stamp, then prefetches the next video.
        Heyzap.HZVideoAd.AdDisplayListener adListener = delegate(string adState, string adTag){

            if(adState.Equals("show")){
                Debug.Log("video Ad SHOW");
                startedVideo();
                Prime31.FlurryAnalytics.logEvent("Ad Shown",new Dictionary<string,string>(){
                    {"type","video"}
                });
            }
            if(adState.Equals("hide")){
                Debug.Log("video Ad HIDE");
                endedVideo();
                Heyzap.HZVideoAd.Fetch ();
            }
            if(adState.Equals("failed")){
                Debug.Log("video Ad FAILED");
            }
            if(adState.Equals("available")){
                Debug.Log("video ad loaded");
            }
            if(adState.Equals("fetch_failed")){
            }
            if(adState.Equals("audio_starting")){
            }
            if(adState.Equals("audio_finished")){
            }
            if(adState.Equals("click")){
                Prime31.FlurryAnalytics.logEvent("Ad Clicked",new Dictionary<string,string>(){
                    {"type","video"}
                });
            }

        };
        Heyzap.HZVideoAd.SetDisplayListener(adListener);
    }

    void setupIncentivizedListener() {
        // "failed" clears showingAd directly, and both result states clear it through
        // finishedRewardedVideo; only the complete result fetches the next rewarded ad.
        Heyzap.HZIncentivizedAd.AdDisplayListener adListener = delegate(string adState, string adTag){
            if(adState.Equals("show")){
                startedRewardedVideo();
                Prime31.FlurryAnalytics.logEvent("Ad Shown",new Dictionary<string,string>(){
                    {"type","rewarded"}
                });
            }
            if(adState.Equals("hide")){
            }
            if(adState.Equals("failed")){
                showingAd = false;
            }
            if(adState.Equals("available")){
            }
            if(adState.Equals("fetch_failed")){
            }
            if(adState.Equals("audio_starting")){
            }
            if(adState.Equals("audio_finished")){
            }
            if(adState.Equals("incentivized_result_complete")){
                finishedRewardedVideo(true);
                Heyzap.HZIncentivizedAd.Fetch ();
            }
            if(adState.Equals("incentivized_result_incomplete")){
                finishedRewardedVideo(false);
            }
            if(adState.Equals("click")){
                Prime31.FlurryAnalytics.logEvent("Ad Clicked",new Dictionary<string,string>(){
                    {"type","rewarded"}
                });
            }
        };
        Heyzap.HZIncentivizedAd.SetDisplayListener(adListener);
    }
}
