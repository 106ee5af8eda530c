/*
 * Runs a solitaire game in which tableau columns build up or down by one regardless of suit and
 * foundations build Ace to King by suit. setupTable creates the piles once. Each start*Suit method
 * sets numSuits, modeName and saveCode, then either restores the saved game for that mode or deals
 * a seeded deck through staggered coroutines, so those fields must be set before loadGame or
 * dealGame runs. Taps and drops go through clickedCard and updateCardParent, which choose targets
 * with isLegalMove, and every move is logged as an Undo entry that undoMove replays in reverse.
 * checkForGameComplete detects a win from the foundation tops, then doGameComplete records best
 * time, moves, undos and score in ObscuredPrefs under keys ending in saveCode. Pause, hint and
 * completion overlays slide or fade with LeanTween, and the back button is switched off while each
 * animation runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;
using UnityEngine;

public class UpDownManager : MonoBehaviour
{
    [Header("-------------------------------------------------------------")]
    [Space(4)]
    public float pileSpacing = 1.48f;

    /// <summary>
    /// Base Y of the foundation row. setupTable adds iPhoneXAdjust.foundationSpacing to it before
    /// spawning the five foundations.
    /// </summary>
    public float foundationVertSpacing = 2.36f;
    /// <summary>
    /// Base Y of the tableau row. The matching iPhoneXAdjust offset is added when the piles are
    /// spawned.
    /// </summary>
    public float tableauVertSpacing = -0.11f;
    /// <summary>
    /// The booster, reinforcement and deal-pile Y values here are each combined with their own
    /// iPhoneXAdjust offset in setupTable.
    /// </summary>
    public float boosterVertPos = 2.36f;
    public float reinforcementVertPos = 2.36f;
    public float dealpileVertPos = 2.36f;
    /// <summary>
    /// Seconds to wait before the first card leaves the deal pile. dealGameIn starts its running
    /// schedule at this value.
    /// </summary>
    public float newGameWait = 1f;
    /// <summary>
    /// Gap in seconds between scheduled deal steps. It is also the reveal duration for cards dealt
    /// face up.
    /// </summary>
    public float dealDelayTime = 0.1f;

    /// <summary>
    /// Chooses the Update text: 0 shows moves only, 1 shows elapsed time plus moves, 2 shows the
    /// wall clock plus moves. Any other value leaves the text unchanged. Start loads it from prefs.
    /// </summary>
    public int clockMode = 1;

    /// <summary>
    /// While true, app pause, app quit and quit-to-menu skip saveGame, so the current table is not
    /// written.
    /// </summary>
    public bool overrideAutoSave;

    /// <summary>
    /// Index into tableau of the column most recently chosen as a target, or -1 when there is none.
    /// clickedCard tries this column first, so repeated taps tend to keep feeding the same column.
    /// </summary>
    int lastTableauMovedTo = -1;

    /// <summary>
    /// Running timestamp used while dealGameIn schedules deal coroutines. Each scheduled step adds
    /// to it.
    /// </summary>
    float dealDelayInternal;

    #region Game Mode and Sub-systems

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public List<HandManager> tableau;

    public List<HandManager> foundations;
    public List<HandManager> boosters;
    /// <summary>
    /// Move log with the newest entry last. undoMove pops from the end, and saveGame writes the
    /// entries in this order.
    /// </summary>
    public List<Undo> undoHistory;
    public HandManager reinforcements;
    /// <summary>
    /// Source pile for dealing. dealGameIn fills it with the whole deck face down, and
    /// dealCardToPile takes cards from its index 0.
    /// </summary>
    public HandManager dealPile;
    /// <summary>
    /// Every pile, appended by setupTable in the order tableau, foundations, boosters,
    /// reinforcements, deal pile. Saved games store a pile as its position in this list, so
    /// changing that order remaps restored cards and undo entries onto different piles.
    /// </summary>
    public List<HandManager> allHands;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public CardInfo cardPrefab;

    public HandManager handPrefab;
    public AchievementHandler achievements;
    public GamecenterHandler gamecenter;
    public TweetAScreenshot screenshots;
    public iCloudHandler icloud;

    #endregion

    #region In-game UI Elements and variables

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public bool gettingHints;

    /// <summary>
    /// Full-screen overlay that getHints fades in to alpha 0.68 and cancelHints fades back to 0.
    /// </summary>
    public GameObject hintOverlay;
    public tk2dSprite hintOverlaySprite;

    /// <summary>
    /// Index into allCards of the card being hinted. pileExamineIndex is the next tableau column to
    /// test for that card, so each nextHint call resumes where the last one stopped.
    /// </summary>
    int hintCardIndex;
    int pileExamineIndex;
    /// <summary>
    /// Whether the reinforcement pile has already been pulsed in this hint pass. getHints sets it
    /// to true up front when that pile is empty, so the pass ends without trying to pulse a missing
    /// card.
    /// </summary>
    bool pulsedReinforcements;
    /// <summary>
    /// Set when any hint is shown during a pass. cancelHints reads it to decide whether to show the
    /// quit tutorial.
    /// </summary>
    bool showedHints;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public bool gameStarted;

    /// <summary>
    /// Set when the last scheduled deal step has run, or right after a save is restored. saveGame
    /// and getHints do nothing until it is true. doGameComplete clears it.
    /// </summary>
    public bool dealCompelte;
    /// <summary>
    /// Set by doGameComplete. It stops the clock and keeps checkForGameComplete from running the
    /// win sequence twice.
    /// </summary>
    public bool gameComplete;

    public GameObject gameCompleteObject;
    public TMPro.TextMeshPro gameEndFreeplayInfo;
    public TimedTextBoxInfoShower gameCompleteText;
    public TWButton newGame;
    public GameObject shareBestTime;
    public GameObject shareFewestMoves;
    public GameObject shareUndo;
    public GameObject shareScore;
    /// <summary>
    /// Shown instead of a deal when a coin-limited mode has no plays left.
    /// </summary>
    public GameObject noPlaysRemainObject;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public MainMenuManager mainMenu;

    public OptionsMenuManager optionsMenu;
    public TutorialManager tutorialManager;
    public AchievementsListManager achievementsManager;
    public AdManager adManager;
    public PurchaseManager purchaseManager;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public GameObject topBar;

    /// <summary>
    /// Resting local Y of the top bar, captured the first time bringInBars runs. Awake sets it to
    /// -1 to mean not yet captured. botBarInPos follows the same rule.
    /// </summary>
    float topBarInPos;

    public GameObject botBar;
    public Transform botBarUndo;
    public Transform botBarHint;
    float botBarInPos;

    /// <summary>
    /// Both references are cleared at the start of every deal.
    /// </summary>
    public HandManager toHand;
    public CardInfo toHandCard;

    /// <summary>
    /// Number of distinct suits in the current deck. setSaveCode derives saveCode from it.
    /// </summary>
    public int numSuits;
    /// <summary>
    /// Suffix for every statistics key (bestTime_, totalPlays_ and so on). It equals numSuits,
    /// except that single-suit with five sets uses -1, so the extended mode keeps its own records.
    /// </summary>
    public int saveCode;

    /// <summary>
    /// Deck rebuilt by setupNewDeck on each deal. Its pop supplies dealNewCardToPile during a fresh
    /// deal.
    /// </summary>
    Deck cardDeck;

    #endregion

    #region score tracking and pausing

    public GameObject pauseMenu;
    /// <summary>
    /// While true, Update does not add time. resetTable sets it, and the first logMove or a
    /// restored save clears it, so the clock starts with the first move.
    /// </summary>
    public ObscuredBool paused;
    public TMPro.TextMeshPro pauseMenuPlayInfo;
    public TWButton pauseMenuNewGame;
    public TWButton pauseMenuRestartDeal;

    /// <summary>
    /// Move, time and undo counters for the current game. Only a fresh game zeroes them; a redeal
    /// keeps them.
    /// </summary>
    int numMoves;
    float time;
    int numUndos;
    /// <summary>
    /// Undo cooldown in seconds, counted down in Update. undoMove accepts a button undo only when
    /// it has reached zero.
    /// </summary>
    float undoDelay;
    /// <summary>
    /// Mode key ("1", "1ex", "2" to "5"). It selects the save slot "saveFile_" + modeName and
    /// prefixes achievement ids.
    /// </summary>
    public ObscuredString modeName;
    public TMPro.TextMeshPro tx_time;
    public tk2dCameraAnchor bottomAnchor;

    #endregion

    #region Card Managment

    [HideInInspector]
    public List<CardInfo> allCards;

    /// <summary>
    /// Next card id handed out by dealNewCardToPile. resetTable resets it to 0, so ids run 0 to
    /// deck size minus one for a fresh deal.
    /// </summary>
    int cardIDIndex;
    public ColorPalette palettes;
    [HideInInspector]
    public bool bigNumbers;
    [HideInInspector]
    public bool conserveBattery;
    /// <summary>
    /// Suit forced onto every card in modes "1" and "1ex", both when dealing and when loading.
    /// </summary>
    [HideInInspector]
    public int singleSuitSuit;

    #endregion

    #region Tutorial

    public TWButton menuButton;

    /// <summary>
    /// Tutorial-shown flags loaded from prefs in Start. Each gates a one-time tutorial step further
    /// down.
    /// </summary>
    bool doneTut_Main;
    bool doneTut_20;
    bool doneTut_Empty;
    bool doneTut_Multi;
    bool doneTut_Quit;
    bool doneTut_OneSuit;
    public bool doneTut_Column;
    /// <summary>
    /// Reset to 0 in Start and not read elsewhere in this class.
    /// </summary>
    public int doneTut_ColumnCount;
    bool doneTut_TapOrDrag;

    #endregion

    #region Undo

    /// <summary>
    /// Held true only while clickedCard deals a reinforcement row. checkForGameComplete reads it so
    /// the move-count tutorials are not triggered by those five moves.
    /// </summary>
    public bool lastMoveReinforce;

    /// <summary>
    /// Set by dealTutorial and cleared by resetTable. While set, reinforcement cards are spaced
    /// 0.25 s apart instead of 0.05 s.
    /// </summary>
    bool playingTutorial;

    #endregion

    #region undo debug

    /// <summary>
    /// Seed applied to UnityEngine.Random before each deck is built. A redeal keeps it, so the deck
    /// setup starts from the same random state, and saveGame stores it.
    /// </summary>
    ObscuredInt gameSeed;
    public TMPro.TextMeshPro undoDebugBox;

    #endregion

    #region GameStart

    private void Awake()
    {
        // Every ObscuredPrefs read and write below depends on this key, so it is set in Awake,
        // before Start loads the tutorial and option flags.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = "OBSCURED_PREFS_CRYPTO_KEY";
        // -1 tells bringInBars that the bar rest positions have not been captured yet.
        topBarInPos = -1;
        botBarInPos = -1;
        overrideAutoSave = false;
    }

    private void Start()
    {
        // The deck and the piles exist before any mode can be started from the menu or the
        // tutorial.
        cardDeck = new Deck();

        // Spawns the pile objects and fills tableau, foundations, boosters and allHands.
        setupTable();

        allCards = new List<CardInfo>();
        undoDelay = 0;

        doneTut_Main = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_Main", false);
        doneTut_20 = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_20", false);
        doneTut_Empty = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_Empty", false);
        doneTut_Multi = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_Multi", false);
        doneTut_Quit = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_Quit", false);
        doneTut_OneSuit = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_OneSuit", false);
        doneTut_Column = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_Column", false);
        doneTut_TapOrDrag = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("doneTut_TapOrDrag", false);

        // When no preference is saved, big numbers default to on if the dynamic font size is above
        // 4.
        bigNumbers = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("bigNumbers", DynamicText.getDynamicFontSize() > 4);
        conserveBattery = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("conserveBattery", false);
        singleSuitSuit = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("singleSuitSuit", 0);
        clockMode = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("clockMode", 1);

        // The column tutorial count starts at zero each session. It is not read from prefs.
        doneTut_ColumnCount = 0;

        // Battery saving caps rendering at 30 frames per second; otherwise the target is 60.
        if (conserveBattery)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }

        // A player who has not finished the main tutorial goes straight into tutorial 1, and
        // update_latest is stored as 5. Everyone else lands on the main menu.
        if (doneTut_Main)
        {
            mainMenu.showMenu(0);
        }
        else
        {
            startTutorial(1);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("update_latest", 5);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }

        // Only device models whose name contains "iPad" may autorotate to either landscape
        // orientation.
        if (SystemInfo.deviceModel.Contains("iPad"))
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
        }
    }

    /// <summary>
    /// Resets the tutorial flags in memory only, not in prefs. It then deletes the saved game of
    /// every mode in turn: clearGame keys on the current modeName, so it is set before each call.
    /// modeName is left at "5" afterwards.
    /// </summary>
    private void setAlwaysTutorialTest()
    {
        doneTut_Main = false;
        doneTut_20 = false;
        doneTut_Empty = false;
        doneTut_Multi = false;
        doneTut_Quit = false;
        doneTut_OneSuit = false;
        doneTut_Column = false;
        doneTut_TapOrDrag = false;

        modeName = "1";
        clearGame();

        modeName = "1ex";
        clearGame();

        modeName = "2";
        clearGame();

        modeName = "3";
        clearGame();

        modeName = "4";
        clearGame();

        modeName = "5";
        clearGame();
    }

    #endregion GameStart

    #region Frame Updates

    private void Update()
    {
        // Time runs only while a game is in progress, not won and not paused. Because resetTable
        // pauses, a new game's clock waits for the first move.
        if (gameStarted && !gameComplete && !paused)
        {
            time += Time.deltaTime;
        }

        // Move count is singular only for exactly 1, e.g. "1 move" but "0 moves". Mode 1 shows
        // mm:ss from timeToString above the moves; mode 2 shows the device clock.
        if (clockMode == 0)
        {
            tx_time.text = numMoves + (numMoves == 1 ? " move" : " moves");
        }
        else if (clockMode == 1)
        {
            tx_time.text = timeToString(time) + "\n" + numMoves + (numMoves == 1 ? " move" : " moves");
        }
        else if (clockMode == 2)
        {
            tx_time.text = DateTime.Now.ToString("h:mm tt") + "\n" + numMoves + (numMoves == 1 ? " move" : " moves");
        }

        // Counts the undo cooldown down to zero or slightly below. undoMove treats any value at or
        // below zero as ready.
        if (undoDelay > 0)
        {
            undoDelay -= Time.deltaTime;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Writes the table on every pause unless auto-save is overridden. saveGame itself declines
        // while a menu is showing or the deal is unfinished.
        if (pause && !overrideAutoSave)
        {
            saveGame();
        }
        // A tutorial counts as active if any step's object is active in the hierarchy.
        bool tutorialActive = false;
        foreach (TutorialStep step in tutorialManager.tutorials)
        {
            if (step.gameObject.activeInHierarchy)
            {
                tutorialActive = true;
            }
        }
        // Opens the pause menu only when the app is backgrounded during plain play. Menus, ads,
        // sign-in, the win screen, privacy notices, tutorials, the store and the achievements list
        // each suppress it.
        if (pause &&
            !mainMenu.visible &&
            !mainMenu.mainMenuContent.activeInHierarchy &&
            !adManager.showingAd &&
            !NoodleGPGSHandler.instance.isSigningIn &&
            !gameComplete &&
            !NoodleNewsHandler.showingGDPR &&
            !tutorialActive &&
            !StoreKitManager.showingMenu &&
            !achievementsManager.content.activeInHierarchy &&
            !optionsMenu.visible)
        {
            showPauseMenu();
        }
    }

    private void OnApplicationQuit()
    {
        if (!overrideAutoSave)
        {
            saveGame();
        }
    }

    #endregion Frame Updates

    public string timeToString(float t)
    {
        // 100000000 is the "no best time yet" value that doGameComplete uses as its default, so it
        // is shown as N/A.
        if (t == 100000000)
        {
            return "N/A";
        }

        string timeString;

        // Minutes are not capped at 59. For example, t = 754.9 gives min = 12 and sec =
        // floor(754.9 − 720) = 34, so "12:34". t = 65 gives "01:05", and t = 3600 gives "60:00".
        int min = Mathf.FloorToInt(t / 60);
        int sec = Mathf.FloorToInt(t - min * 60);

        if (min < 10)
        {
            timeString = "0";
        }
        else
        {
            timeString = string.Empty;
        }

        timeString += min + ":";

        if (sec < 10)
        {
            timeString += "0";
        }
        else
        {
            timeString += string.Empty;
        }

        timeString += sec;

        return timeString;
    }

    #region pause/menu/completion

    private void quit()
    {
        // Back is disabled for the transition. The delay lets the pause screen (0.2 s) or the win
        // screen (0.6 s) finish sliding away before the menu appears.
        NoodleBackHandler.instance.backEnabled = false;
        noPlaysRemainObject.SetActive(false);
        float delay = 0;

        if (paused)
        {
            hidePauseMenu();
            delay = 0.2f;
        }
        else if (gameComplete)
        {
            hideGameCompleteScreen();
            delay = 0.6f;
        }

        // The save runs before StopAllCoroutines and resetTable, because resetTable recycles every
        // card and empties allCards, after which saveGame would find nothing to write.
        if (!overrideAutoSave)
        {
            saveGame();
        }

        StopAllCoroutines();
        resetTable();

        bringOutBars();

        // Pile bases are hidden at once, so the menu appears over an empty table.
        foreach (HandManager foundation in foundations)
        {
            foundation.hideBase(0);
        }
        foreach (HandManager tableauPile in tableau)
        {
            tableauPile.hideBase(0);
        }

        mainMenu.showMenu(delay);

        // Quitting once counts as having seen the quit tutorial, and the flag is persisted.
        if (!doneTut_Quit)
        {
            doneTut_Quit = true;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("doneTut_Quit", true);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }
    }

    private void showPauseMenu()
    {
        // Replaces the top back-stack action with hidePauseMenu, so Back closes the menu. Back
        // stays disabled until the slide-in finishes.
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(hidePauseMenu);
        NoodleBackHandler.instance.backEnabled = false;
        pauseMenuNewGame.enable();
        pauseMenuRestartDeal.enable();

        // Purchased players see no play counter. The coin-limited modes "5" and "1ex" show their
        // remaining free plays with singular or plural wording.
        if (purchaseManager.isPurchased())
        {
            pauseMenuPlayInfo.text = string.Empty;
        }
        else if (modeName == "5")
        {
            int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("fiveSuitCoins", 0);

            if (remaining == 0)
            {
                pauseMenuPlayInfo.text = "no plays remaining";
            }
            else if (remaining == 1)
            {
                pauseMenuPlayInfo.text = remaining + " play remaining";
            }
            else
            {
                pauseMenuPlayInfo.text = remaining + " plays remaining";
            }

            // With no coins left, New Game is disabled. Restart Deal stays available while cards
            // are still on the table, because a redeal does not spend a coin.
            if (remaining <= 0)
            {
                pauseMenuNewGame.disable();
                if (allCards.Count == 0)
                {
                    pauseMenuRestartDeal.disable();
                }
            }
        }
        else if (modeName == "1ex")
        {
            int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

            if (remaining == 0)
            {
                pauseMenuPlayInfo.text = "no plays remaining";
            }
            else if (remaining == 1)
            {
                pauseMenuPlayInfo.text = remaining + " play remaining";
            }
            else
            {
                pauseMenuPlayInfo.text = remaining + " plays remaining";
            }

            if (remaining <= 0)
            {
                pauseMenuNewGame.disable();
                if (allCards.Count == 0)
                {
                    pauseMenuRestartDeal.disable();
                }
            }
        }
        else
        {
            pauseMenuPlayInfo.text = string.Empty;
        }

        pauseMenu.SetActive(true);
        // The menu is reset to below the screen first, and any running tween is cancelled, so
        // reopening mid-animation starts cleanly.
        pauseMenu.transform.position = pauseMenu.transform.position.MoveYTo(-10.25f);
        LeanTween.cancel(pauseMenu);
        LeanTween.moveY(pauseMenu, 0.87f + iPhoneXAdjust.pauseMenuOverlay, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
        {
            NoodleBackHandler.instance.backEnabled = true;
        });
        // Pausing also disables the in-game menu button until hidePauseMenu's tween completes.
        paused = true;
        menuButton.disable();
    }

    private void hidePauseMenu()
    {
        // Puts showPauseMenu back on the back stack, so Back during play reopens the pause menu.
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(showPauseMenu);
        NoodleBackHandler.instance.backEnabled = false;
        LeanTween.cancel(pauseMenu);
        LeanTween.moveY(pauseMenu, -10.25f, 0.2f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
        {
            pauseMenu.SetActive(false);
            // The game stays paused after closing the menu if no move has been made, so the clock
            // still waits for the first move.
            if (numMoves > 0)
            {
                paused = false;
            }
            menuButton.enable();
            NoodleBackHandler.instance.backEnabled = true;
        });
    }

    private void hideGameCompleteScreen()
    {
        NoodleBackHandler.instance.backEnabled = false;
        // Slides the win screen off in 0.6 s. quit and restartMode use the same figure as their
        // delay.
        LeanTween.cancel(gameCompleteObject);
        LeanTween.moveY(gameCompleteObject, -10.25f, 0.6f).setEase(LeanTweenType.easeOutCubic)
            .setOnComplete(() =>
            {
                gameCompleteObject.SetActive(false);
            });
    }

    private void restartModeButton()
    {
        restartMode(false);
    }

    /// <summary>
    /// Starting over, by new game or by redeal, first deletes this mode's save. That makes the
    /// start*Suit call's loadGame return false, so cards are dealt rather than restored.
    /// </summary>
    private void restartMode(bool redeal = false)
    {
        float delay = 0;

        if (paused)
        {
            hidePauseMenu();
            delay = 0.2f;
        }
        else if (gameComplete)
        {
            hideGameCompleteScreen();
            delay = 0.6f;
        }
        clearGame();

        // With redeal true, resetTable keeps gameSeed, time, moves and undos, so the same deck is
        // dealt again with the counters carried over.
        resetTable(redeal);

        // Dispatches on modeName to the matching start method, passing the delay and the redeal
        // flag. An unrecognised modeName leaves the table empty.
        if (modeName == "1")
        {
            start1Suit(delay, redeal);
        }
        else if (modeName == "1ex")
        {
            start1SuitExtended(delay, redeal);
        }
        else if (modeName == "2")
        {
            start2Suit(delay, redeal);
        }
        else if (modeName == "3")
        {
            start3Suit(delay, redeal);
        }
        else if (modeName == "4")
        {
            start4Suit(delay, redeal);
        }
        else if (modeName == "5")
        {
            start5Suit(delay, redeal);
        }
    }

    private void restartDeal()
    {
        restartMode(true);
    }

    #endregion pause/menu/completion

    #region TableStart

    private void resetTable(bool redeal = false)
    {
        // Clears per-game flags and re-enables the menu button before the table is emptied.
        playingTutorial = false;
        lastMoveReinforce = false;
        menuButton.enable();

        // Each card is detached from its pile before being returned to the pool, then allCards is
        // emptied. Callers must not hold card references across this.
        foreach (CardInfo card in allCards)
        {
            card.parentHand.removeCard(card);
            ObjectPoolExtensions.Recycle(card);
        }
        allCards.Clear();

        undoHistory.Clear();

        // The clock is held until the first logged move, or until a restored save unpauses it.
        paused = true;

        cardIDIndex = 0;

        // Only a fresh game draws a new seed and zeroes the counters. A redeal keeps them.
        if (!redeal)
        {
            gameSeed = MileraExtensions.getRandomSeed();
            time = 0;
            numMoves = 0;
            numUndos = 0;
        }

        lastTableauMovedTo = -1;

        // Marks a game as in progress and not won, and leaves hint mode.
        gameStarted = true;
        gameComplete = false;
        gettingHints = false;
    }

    // 1 suit tutorial
    public void startTutorial(float delay = 0)
    {
        // Configures the table as single-suit with four foundations (the fifth is hidden) and
        // shows tutorial 9. It does not deal any cards; dealTutorial does that.
        numSuits = 1;
        foundations[4].gameObject.SetActive(false);

        gameSeed = MileraExtensions.getRandomSeed();
        reinforcements.cardSpacing = -0.87f;
        modeName = "1";
        setSaveCode(4);
        tutorialManager.showTutorial(9, string.Empty);
    }

    public void dealTutorial()
    {
        // Brings the bars in, clears the table and deals a tutorial deck. dealGame is passed
        // redeal = true, which skips both the interstitial ad and the play-count increment in
        // dealGameIn, so the play is counted here instead.
        bringInBars();
        resetTable();
        playingTutorial = true;
        dealGame(4, 0, true, true);
        showBases(4);

        int currentPlays = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
        currentPlays++;
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("totalPlays_" + saveCode, currentPlays);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
    }

    // 1 suit
    private void button1Suit()
    {
        start1Suit(0);
    }

    public void start1Suit(float delay = 0, bool redeal = false)
    {
        // numSuits, modeName and saveCode must be set before loadGame, because both the save key
        // and the statistics keys depend on them. The fifth foundation is hidden for four-set
        // modes.
        numSuits = 1;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);
        // A redeal has already had its table reset by restartMode with the seed kept. A fresh
        // start resets here and draws a new seed.
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "1";
        setSaveCode(4);

        // loadGame only starts a delayed restore coroutine and returns true when a save exists for
        // this mode; otherwise a fresh deal is scheduled. Either way the bases are shown at once.
        if (!loadGame(delay))
        {
            dealGame(4, delay, false, redeal);

        }
        showBases(4);
    }

    // 2 suit
    private void button2Suit()
    {
        start2Suit(0);
    }

    public void start2Suit(float delay = 0, bool redeal = false)
    {
        // Same flow as start1Suit with two suits. saveCode becomes 2, so statistics are kept
        // separately.
        numSuits = 2;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "2";
        setSaveCode(4);

        if (!loadGame(delay))
        {
            dealGame(4, delay, false, redeal);
        }
        showBases(4);
    }

    // 3 suit
    private void button3Suit()
    {
        start3Suit(0);
    }

    public void start3Suit(float delay = 0, bool redeal = false)
    {
        // Same flow as start1Suit with three suits and saveCode 3.
        numSuits = 3;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "3";
        setSaveCode(4);

        if (!loadGame(delay))
        {
            dealGame(4, delay, false, redeal);
        }
        showBases(4);
    }

    // 4 suit
    private void button4Suit()
    {
        start4Suit(0);
    }

    public void start4Suit(float delay = 0, bool redeal = false)
    {
        // Same flow as start1Suit with four suits and saveCode 4.
        numSuits = 4;
        foundations[4].gameObject.SetActive(false);
        noPlaysRemainObject.SetActive(false);
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.87f;
        modeName = "4";
        setSaveCode(4);

        if (!loadGame(delay))
        {
            dealGame(4, delay, false, redeal);
        }
        showBases(4);
    }

    // 5 suit
    private void button5Suit()
    {
        start5Suit(0);
    }

    public void start5Suit(float delay = 0, bool redeal = false)
    {
        // Five suits with five foundations, so the deck holds 65 cards and the reinforcement
        // spacing is tighter.
        numSuits = 5;
        foundations[4].gameObject.SetActive(true);
        noPlaysRemainObject.SetActive(false);
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;
        modeName = "5";
        setSaveCode(5);

        if (!loadGame(delay))
        {
            // A fresh unpurchased game spends one coin. With 1 coin left, the deal proceeds and 0
            // is stored. With 0 coins, canPlay becomes false and the stored value stays at 0
            // instead of going negative.
            ObscuredBool canPlay = true;
            if (!redeal)
            {
                if (!purchaseManager.isPurchased())
                {
                    int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("fiveSuitCoins", 0);

                    if (remaining <= 0)
                    {
                        canPlay = false;
                    }

                    remaining--;

                    if (remaining < 0)
                    {
                        remaining = 0;
                    }
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("fiveSuitCoins", remaining);
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                }
            }

            // Without a coin, no cards are dealt and the no-plays notice is shown, though the
            // bases are still displayed.
            if (canPlay)
            {
                dealGame(5, delay, false, redeal);
            }
            else
            {
                noPlaysRemainObject.SetActive(true);
            }
        }
        showBases(5);
    }

    // Ex 1 suit
    private void button1SuitExtended()
    {
        start1SuitExtended(0);
    }

    public void start1SuitExtended(float delay = 0, bool redeal = false)
    {
        // One suit dealt as five sets. setSaveCode(5) then yields -1, giving this mode its own
        // statistics keys.
        numSuits = 1;
        foundations[4].gameObject.SetActive(true);
        noPlaysRemainObject.SetActive(false);
        if (!redeal)
        {
            resetTable();
        }

        reinforcements.cardSpacing = -0.91f;
        modeName = "1ex";
        setSaveCode(5);

        if (!loadGame(delay))
        {
            // Charges the exSingleSuitCoins counter with the same rules as start5Suit: a redeal or
            // a purchase skips the charge, and the stored count floors at 0.
            ObscuredBool canPlay = true;
            if (!redeal)
            {
                if (!purchaseManager.isPurchased())
                {
                    Debug.Log("reduce!");
                    int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

                    if (remaining <= 0)
                    {
                        canPlay = false;
                    }

                    remaining--;

                    if (remaining < 0)
                    {
                        remaining = 0;
                    }
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("exSingleSuitCoins", remaining);
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                }
            }

            if (canPlay)
            {
                dealGame(5, delay, false, redeal);
            }
            else
            {
                noPlaysRemainObject.SetActive(true);
            }
        }
        showBases(5);
    }
    #region Set Game

    private void setupTable()
    {
        // Runs once from Start. Every pile is spawned as a child of this object and given a
        // back-reference to this manager.
        undoHistory = new List<Undo>();

        for (int i = 0; i < 5; i++)
        {
            HandManager newHand = ObjectPoolExtensions.Spawn(handPrefab, this.transform, new Vector3(i * pileSpacing, tableauVertSpacing + iPhoneXAdjust.tableauSpacing, 0));
            newHand.gameObject.name = "tableau " + (i + 1);
            newHand.gameManager = this;

            BoxCollider handCollider = newHand.GetComponent<BoxCollider>();
            // Tableau colliders are resized to 28 units on Y and 0.1 on Z, so the drop area
            // extends well beyond the pile's base.
            handCollider.size = handCollider.size.MoveYTo(28).MoveZTo(0.1f);

            tableau.Add(newHand);
            allHands.Add(newHand);
            newHand.hideBase(0);
        }

        for (int i = 0; i < 5; i++)
        {
            HandManager newHand = ObjectPoolExtensions.Spawn(handPrefab, this.transform, new Vector3(i * pileSpacing, foundationVertSpacing + iPhoneXAdjust.foundationSpacing, 0));
            newHand.gameObject.name = "foundation " + (i + 1);
            // Foundation cards are nearly fully overlapped (−0.992 spacing), so only the top card
            // reads.
            newHand.cardSpacing = -0.992f;
            newHand.gameManager = this;

            foundations.Add(newHand);
            allHands.Add(newHand);
            newHand.hideBase(0);
        }

        for (int i = 0; i < 2; i++)
        {
            HandManager newHand = ObjectPoolExtensions.Spawn(handPrefab, this.transform, new Vector3(i * pileSpacing, boosterVertPos + iPhoneXAdjust.boosterSpacing, 0));
            newHand.gameObject.name = "booster " + (i + 1);
            newHand.cardSpacing = -1f;
            newHand.hideBase(0);
            newHand.gameManager = this;

            boosters.Add(newHand);
            allHands.Add(newHand);
        }

        // The reinforcement pile sits just right of column 3. spaceEveryXCards = 5 groups its
        // cards in fives, matching one tableau row per tap.
        reinforcements = ObjectPoolExtensions.Spawn(handPrefab, this.transform, new Vector3(3 * pileSpacing + 0.98f, reinforcementVertPos + iPhoneXAdjust.reinforcementSpacing, 0));
        reinforcements.cardSpacing = -0.87f;
        reinforcements.stack = false;
        reinforcements.spaceEveryXCards = 5;
        reinforcements.cardZOffset = -0.27f;
        reinforcements.gameObject.name = "reinforcements";
        reinforcements.hideBase(0);
        reinforcements.maxCards = 100;
        reinforcements.gameManager = this;
        allHands.Add(reinforcements);

        // The deal pile holds the whole deck before it is dealt, so its cap is 100 cards and its
        // spacing is almost fully stacked.
        dealPile = ObjectPoolExtensions.Spawn(handPrefab, this.transform, new Vector3(2 * pileSpacing + 0.04f, dealpileVertPos + iPhoneXAdjust.dealPileSpacing, 0));
        dealPile.cardSpacing = -0.99f;
        dealPile.cardSpacingHidden = -0.99f;
        dealPile.gameObject.name = "deal pile";
        dealPile.maxCards = 100;
        dealPile.hideBase(0);
        dealPile.gameManager = this;
        allHands.Add(dealPile);
    }

    private void setSaveCode(int nSetsInDeck)
    {
        // Examples: numSuits 1 with 5 sets gives -1, numSuits 1 with 4 sets gives 1, and numSuits
        // 5 gives 5.
        saveCode = numSuits;
        if (numSuits == 1 && nSetsInDeck == 5)
        {
            saveCode = -1;
        }
    }

    public void bringInBars()
    {
        // Each game entry pushes showPauseMenu as the back action, with back disabled until the
        // deal coroutine re-enables it.
        NoodleBackHandler.instance.PushToBackStack(showPauseMenu);
        NoodleBackHandler.instance.backEnabled = false;
        // An active top bar means the bars are already in, so repeated calls do not restart the
        // animation.
        if (!topBar.activeSelf)
        {
            // The rest positions are captured only once, the first time the bars are shown, so
            // later calls tween back to the same spot.
            if ((int)topBarInPos == -1)
            {
                topBarInPos = topBar.transform.localPosition.y;
            }
            if ((int)botBarInPos == -1)
            {
                botBarInPos = botBar.transform.localPosition.y;
            }
            topBar.SetActive(true);
            botBar.SetActive(true);
            // The bars start one unit outside their rest positions and tween in over 0.4 s to rest
            // plus the iPhoneXAdjust offsets.
            topBar.transform.localPosition = topBar.transform.localPosition.MoveYTo(topBarInPos + 1);
            botBar.transform.localPosition = botBar.transform.localPosition.MoveYTo(botBarInPos - 1);
            botBarUndo.localPosition = botBarUndo.localPosition.MoveYTo(iPhoneXAdjust.botBarButtons);
            botBarHint.localPosition = botBarHint.localPosition.MoveYTo(iPhoneXAdjust.botBarButtons);
            LeanTween.moveLocalY(topBar, topBarInPos + iPhoneXAdjust.topBarY, 0.4f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.moveLocalY(botBar, botBarInPos + iPhoneXAdjust.botBarY, 0.4f).setEase(LeanTweenType.easeOutExpo);
        }
    }

    private void bringOutBars()
    {
        // The bars are deactivated only when their tweens finish. An inactive top bar is what
        // allows the next bringInBars to animate.
        LeanTween.moveLocalY(topBar, topBarInPos + 1, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            topBar.SetActive(false);
        });
        LeanTween.moveLocalY(botBar, botBarInPos - 1, 0.4f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            botBar.SetActive(false);
        });
    }

    private void showBases(int nSetsInDeck)
    {
        // Shows bases for the first nSetsInDeck foundations and for all five tableau columns.
        for (int i = 0; i < nSetsInDeck; i++)
        {
            foundations[i].showBase(0);
        }
        for (int i = 0; i < 5; i++)
        {
            tableau[i].showBase(0);
        }
    }

    private void dealGame(int nSetsInDeck = 4, float delay = 0, bool tutorial = false, bool redeal = false)
    {
        toHand = null;
        toHandCard = null;

        // The multi-suit tutorial shows once, the first time a mode with more than one suit is
        // dealt.
        if (numSuits > 1 && !doneTut_Multi)
        {
            doneTut_Multi = true;
            tutorialManager.showTutorial(8, "doneTut_Multi");
        }
        dealCompelte = false;
        // Only fresh games trigger an interstitial ad. dealGameIn waits for the ad before dealing.
        if (!redeal)
        {
            adManager.ShowVideoInterstitial();
        }
        // Stops every coroutine on this object, including pending deal steps or restores from an
        // earlier start, before scheduling the new deal.
        StopAllCoroutines();
        StartCoroutine(dealGameIn(nSetsInDeck, delay, tutorial, redeal));

        string modeAnalyticName = "New Game";

        // Logs a "New Game" analytics event tagged with the mode key.
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("mode", modeName);
        FlurryAnalytics.logEvent(modeAnalyticName, dict);
    }

    private IEnumerator dealGameIn(int nSetsInDeck = 4, float delay = 0, bool tutorial = false, bool redeal = false)
    {
        // The deal is held while an ad is on screen, then waits the caller's delay, such as the
        // time for a closing overlay.
        while (adManager.showingAd)
        {
            yield return null;
        }

        yield return new WaitForSeconds(delay);

        if (!tutorial)
        {
            // Back is re-enabled here for normal games. The tutorial leaves it off.
            NoodleBackHandler.instance.backEnabled = true;
        }

        // The deal pile is parked off-screen at −11.7. Its tween below raises it to −8.54 plus the
        // iPhoneXAdjust offset.
        dealPile.transform.localPosition = dealPile.transform.localPosition.MoveYTo(-11.7f);

        // Only fresh deals count toward totalPlays. Win-rate figures in doGameComplete are
        // computed against this count.
        if (!redeal)
        {
            int currentPlays = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
            currentPlays++;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("totalPlays_" + saveCode, currentPlays);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }

        // Seeding right before the deck is built means the same gameSeed gives the same random
        // state for setupNewDeck, which is how a redeal repeats its deck.
        UnityEngine.Random.InitState(gameSeed);
        cardDeck.setupNewDeck(numSuits, nSetsInDeck, tutorial);
        // Spawns nSetsInDeck × 13 cards face down into the deal pile: 52 cards for four sets, 65
        // for five.
        for (int i = 0; i < (nSetsInDeck) * 13; i++)
        {
            dealNewCardToPile(dealPile, false, false);
        }

        dealDelayInternal = newGameWait;
        LeanTween.moveLocalY(dealPile.gameObject, -8.54f + iPhoneXAdjust.dealPileSpacing, 0.6f).setDelay(0.2f).setEase(LeanTweenType.easeOutQuart);

        // Five rounds across five columns. With four sets, only round 4 is face up, giving 25
        // cards. With five sets, columns 0 to 2 get a face-down round-4 card plus an extra face-up
        // one, so they hold 6 cards and columns 3 and 4 hold 5, for 28 cards in all.
        for (int round = 0; round < 5; round++)
        {
            for (int column = 0; column < 5; column++)
            {
                StartCoroutine(dealCardToPile(dealDelayInternal, tableau[column], (nSetsInDeck != 5 && round == 4) || (nSetsInDeck == 5 && round == 4 && column > 2)));
                // Each scheduled card pushes the next one later. With the defaults, the first card
                // leaves at 1.0 s and the 25th tableau card at 3.4 s.
                dealDelayInternal += dealDelayTime;
                if (nSetsInDeck == 5 &&
                    column < 3 &&
                    round == 4)
                {
                    StartCoroutine(dealCardToPile(dealDelayInternal, tableau[column], true));
                    dealDelayInternal += dealDelayTime;
                }
            }
        }

        dealDelayInternal += dealDelayTime * 5;

        // One face-up card without a drop shadow goes to each of the two boosters, 0.2 s apart.
        for (int round = 0; round < 2; round++)
        {
            StartCoroutine(dealCardToPile(dealDelayInternal, boosters[round], true, false));
            dealDelayInternal += dealDelayTime * 2;
        }

        dealDelayInternal += dealDelayTime * 3;

        // Five reinforcement batches of 5 face-down cards each, giving 25 cards, plus two more
        // batches with five sets, giving 35. Totals: 25 + 2 + 25 = 52 and 28 + 2 + 35 = 65, so the
        // deal pile ends empty.
        for (int i = 0; i < 5; i++)
        {
            StartCoroutine(dealCardToPile(dealDelayInternal, reinforcements, false, false, 5));
            dealDelayInternal += dealDelayTime * 3;
        }

        if (nSetsInDeck == 5)
        {
            for (int i = 0; i < 2; i++)
            {
                StartCoroutine(dealCardToPile(dealDelayInternal, reinforcements, false, false, 5));
                dealDelayInternal += dealDelayTime * 3;
            }
        }

        dealDelayInternal += dealDelayTime;
        // dealCompelte turns true one step after the last scheduled batch, which enables saving
        // and hints.
        StartCoroutine(setDealCompleteIn(dealDelayInternal));
    }

    private IEnumerator setDealCompleteIn(float delay)
    {
        yield return new WaitForSeconds(delay);
        dealCompelte = true;
    }

    private void dealNewCardToPile(HandManager pile, bool faceUp = false, bool enableDropShadow = true, int index = -1)
    {
        // A fresh deal draws its values from the deck in pop order.
        dealNewCardToPile(cardDeck.pop(), pile, faceUp, enableDropShadow, index);
    }

    private void dealNewCardToPile(CardValues c, HandManager pile, bool faceUp = false, bool enableDropShadow = true, int index = -1)
    {
        CardInfo newCard = ObjectPoolExtensions.Spawn(cardPrefab, this.transform);

        // Single-suit modes overwrite the suit with the chosen singleSuitSuit. This applies both
        // to dealing and to restoring a save.
        if (modeName == "1" || modeName == "1ex")
        {
            c.suit = singleSuitSuit;
        }
        newCard.init(c, faceUp, this);
        newCard.AddToHand(pile);

        newCard.transform.localPosition = Vector3.zero;

        // -1 means assign the next sequential id. A restore passes the saved id so that undo
        // entries can find their card. cardIDIndex advances in both cases.
        if (index == -1)
        {
            newCard.cardID = cardIDIndex;
        }
        else
        {
            newCard.cardID = index;
        }
        allCards.Add(newCard);

        cardIDIndex++;

        // Which cards go onto the UI layer is decided by pile name substrings ("booster",
        // "reinforcements", "deal"). Renaming piles in setupTable changes this.
        newCard.moveToUI(pile.name.Contains("booster") || pile.name.Contains("reinforcements") || pile.name.Contains("deal"));
        newCard.dropShadowActive = enableDropShadow;
    }

    private IEnumerator dealCardToPile(float delay, HandManager pile, bool faceUp = false, bool enableDropShadow = true, int numberToMove = 1)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < numberToMove; i++)
        {
            // Each step takes whatever card is at index 0 of the deal pile after the previous
            // move, rather than the top card.
            CardInfo card = dealPile.cards[0];
            card.moveToPile(pile, false, false);

            if (faceUp)
            {
                // Face-up deals reveal over dealDelayTime seconds.
                card.reveal(dealDelayTime, false);
            }
        }
    }

    public void logMove(CardInfo card, bool cardRevealed, HandManager to)
    {
        // Any logged move unpauses, which is what starts the clock in a new game.
        paused = false;
        Undo newUndo = new Undo();
        newUndo.card = card;
        // fromPile is read from the card's current parent, so this must be called while the card
        // still sits in its source pile.
        newUndo.fromPile = card.parentHand;
        newUndo.toPile = to;
        // Records whether the card was face down before the move and whether the move exposed
        // another card, so undoMove can restore both.
        newUndo.cardWasFacedown = !card.faceUp;
        newUndo.revealedCard = cardRevealed;
        undoHistory.Add(newUndo);
        numMoves++;

        updateUndoDebug();
    }

    public void checkForGameComplete()
    {
        // The table-arrangement achievement is checked on every call, independent of the
        // foundation win below.
        if (isTableWin())
        {
            achievements.checkAchievement(modeName + "S_Table", 1);
        }


        gameCompleteText.init();

        // Sums the top value of each active foundation. A win needs a King (13) on each: 4 × 13 =
        // 52, or 65 with five foundations. For example, three Kings and a Queen give 51, so there
        // is no win.
        int cardVal = 0;
        int loopCount = 4;
        if (foundations[4].gameObject.activeSelf)
        {
            loopCount = 5;
        }

        for (int i = 0; i < loopCount; i++)
        {
            cardVal += foundations[i].getTopCardValue();
        }

        int winValue = 52;
        if (foundations[4].gameObject.activeSelf)
        {
            winValue = 65;
        }

        if (cardVal == winValue)
        {
            // The gameComplete guard keeps later calls from recording the win a second time.
            if (gameComplete == false)
            {
                doGameComplete();
            }
        }
        else
        {
            if (numMoves > 0)
            {
                // The empty-column tutorial takes precedence. If it fires, the move-count
                // tutorials are skipped for this call.
                bool useCheck = true;
                if (!doneTut_Empty)
                {
                    foreach (HandManager pile in tableau)
                    {
                        if (pile.cards.Count == 0)
                        {
                            doneTut_Empty = true;
                            tutorialManager.showTutorial(7, "doneTut_Empty");

                            useCheck = false;
                            break;
                        }
                    }
                }

                if (useCheck && !doneTut_TapOrDrag)
                {
                    // After 60 or more moves, not counting a reinforcement row in progress, the
                    // tap-or-drag tutorial shows once. The one-suit tutorial uses a threshold of
                    // 45.
                    if (numMoves >= 60 && !lastMoveReinforce)
                    {
                        doneTut_TapOrDrag = true;
                        tutorialManager.showTutorial(11, "doneTut_TapOrDrag");
                    }
                }


                if (useCheck && !doneTut_OneSuit)
                {
                    if (numMoves >= 45 && !lastMoveReinforce)
                    {
                        doneTut_OneSuit = true;
                        tutorialManager.showTutorial(3, "doneTut_OneSuit");
                    }
                }
            }
        }
    }

    #endregion Set Game

    #endregion TableStart

    private void doShareTime()
    {
        // Builds a share caption from the mode key and the stored best time for this saveCode,
        // then attaches it to a screenshot. An unknown mode adds no mode name.
        string creationString = "I cleared";

        if (modeName == "1")
        {
            creationString += " Single Suit";
        }
        else if (modeName == "2")
        {
            creationString += " Two Suit";
        }
        else if (modeName == "3")
        {
            creationString += " Three Suit";
        }
        else if (modeName == "4")
        {
            creationString += " Four Suit";
        }
        else if (modeName == "5")
        {
            creationString += " Five Suit";
        }
        else if (modeName == "1ex")
        {
            creationString += " Ex Single Suit";
        }

        creationString = creationString + " in " + timeToString(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("bestTime_" + saveCode, 0f)) + "!";

        screenshots.takeScreenshot(creationString);
    }

    private void doShareMoves()
    {
        // Same caption pattern as doShareTime, using the stored fewest moves. The default is 0
        // when none is stored.
        string creationString = "I cleared";

        if (modeName == "1")
        {
            creationString += " Single Suit";
        }
        else if (modeName == "2")
        {
            creationString += " Two Suit";
        }
        else if (modeName == "3")
        {
            creationString += " Three Suit";
        }
        else if (modeName == "4")
        {
            creationString += " Four Suit";
        }
        else if (modeName == "5")
        {
            creationString += " Five Suit";
        }
        else if (modeName == "1ex")
        {
            creationString += " Ex Single Suit";
        }

        creationString = creationString + " in " + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestMoves_" + saveCode, 0) + " moves!";

        screenshots.takeScreenshot(creationString);
    }

    private void doShareUndos()
    {
        string creationString = "I cleared";

        if (modeName == "1")
        {
            creationString += " Single Suit";
        }
        else if (modeName == "2")
        {
            creationString += " Two Suit";
        }
        else if (modeName == "3")
        {
            creationString += " Three Suit";
        }
        else if (modeName == "4")
        {
            creationString += " Four Suit";
        }
        else if (modeName == "5")
        {
            creationString += " Five Suit";
        }
        else if (modeName == "1ex")
        {
            creationString += " Ex Single Suit";
        }

        // bestUndos uses its sign. A negative value is minus the fewest undos in a win; a positive
        // value counts undo-less wins. For example, −3 reads "only using 3 undos" and 2 reads
        // "without undos 2 times".
        int numOfUndos = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestUndos_" + saveCode, -99999999);

        if (numOfUndos < 0)
        {
            numOfUndos *= -1;
            creationString = creationString + " only using " + numOfUndos + " undos!";
        }
        else
        {
            creationString = creationString + " without undos " + numOfUndos + " times!";
        }

        screenshots.takeScreenshot(creationString);
    }

    private void doShareScore()
    {
        // The score caption leads with the stored best score for this saveCode, followed by the
        // mode name.
        string creationString = "I scored " + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore_" + saveCode, 0) + " points in";

        if (modeName == "1")
        {
            creationString += " Single Suit!";
        }
        else if (modeName == "2")
        {
            creationString += " Two Suit!";
        }
        else if (modeName == "3")
        {
            creationString += " Three Suit!";
        }
        else if (modeName == "4")
        {
            creationString += " Four Suit!";
        }
        else if (modeName == "5")
        {
            creationString += " Five Suit!";
        }
        else if (modeName == "1ex")
        {
            creationString += " Ex Single Suit!";
        }

        screenshots.takeScreenshot(creationString);
    }

    private void doGameComplete()
    {
        // Back is disabled and its action replaced with quit, so once the win screen has finished
        // sliding in, Back returns to the menu.
        NoodleBackHandler.instance.backEnabled = false;
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.PushToBackStack(quit);

        // The review prompt appears only from the second win on, because the flag is stored after
        // this check.
        if (PlayerPrefs.GetInt("hasWonForReview", 0) == 1)
        {
            EtceteraAndroid.askForReview(1, 0, 999999999, "Enjoying Flipflop Solitaire?",
                                                          "Leave a review!", false);
        }

        // store that we won
        PlayerPrefs.SetInt("hasWonForReview", 1);

        // Deletes this mode's save, so a won game is not restored next time.
        clearGame();
        dealCompelte = false;

        shareUndo.SetActive(false);
        shareScore.SetActive(false);
        shareBestTime.SetActive(false);
        shareFewestMoves.SetActive(false);

        gameComplete = true;
        AUDIO.AudioManager.PlayWin();
        menuButton.disable();
        foreach (HandManager pile in tableau)
        {
            pile.hideBase(0);
        }

        // saveCode −1 marks the extended single-suit mode, which gets its own title.
        if (saveCode == -1)
        {
            gameCompleteText.addText("<u>You Won " + numSuits + "-Suit Extended!\t</u>");
        }
        else
        {
            gameCompleteText.addText("<u>You Won " + numSuits + "-Suit!\t\t\t</u>");
        }
        gameCompleteText.r();
        gameCompleteText.r();

        // 100000000 stands for no best time yet, so the first win always sets a new best and
        // prints "Your first win!".
        float bestTime = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("bestTime_" + saveCode, 100000000);
        if (time < bestTime)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("bestTime_" + saveCode, time);
            gameCompleteText.addText("<#ffe800>New Best Time! \t\t" + timeToString(time) + "</color>", false, shareBestTime);
            gameCompleteText.r();

            if (bestTime == 100000000)
            {
                gameCompleteText.addText("Your first win!");
            }
            else
            {
                gameCompleteText.addText("Old Best Time: \t\t" + timeToString(bestTime));
            }
            // bestTime is updated to this game's time so the speed achievements below are checked
            // against the new best.
            bestTime = time;
        }
        else
        {
            gameCompleteText.addText("Time: \t\t\t\t" + timeToString(time));
            gameCompleteText.r();
            gameCompleteText.addText("Best Time: \t\t\t" + timeToString(bestTime));
        }
        gameCompleteText.r();

        // 99999999 stands for no record yet and is printed as "N/A" for the old value.
        int bestMoves = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestMoves_" + saveCode, 99999999);
        if (numMoves < bestMoves)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("bestMoves_" + saveCode, numMoves);
            gameCompleteText.addText("<#ffe800>New Fewest Moves!\t" + numMoves + "</color>", false, shareFewestMoves);
            gameCompleteText.r();

            if (bestMoves == 99999999)
            {
                gameCompleteText.addText("Old Fewest Moves:\tN/A");
            }
            else
            {
                gameCompleteText.addText("Old Fewest Moves:\t" + bestMoves);
            }
            bestMoves = numMoves;
        }
        else
        {
            gameCompleteText.addText("Moves: \t\t\t" + numMoves);
            gameCompleteText.r();
            gameCompleteText.addText("Fewest Moves:\t\t" + bestMoves);
        }
        gameCompleteText.r();

        int fewestUndos = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestUndos_" + saveCode, -99999999);
        // An undo-less win makes the counter positive. Example: a stored −99999999 becomes 1.
        // Otherwise it is incremented, 1 to 2. Both the old count and the new count are added, the
        // new one highlighted.
        if (numUndos == 0)
        {
            if (fewestUndos < 0)
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("bestUndos_" + saveCode, 1);
                fewestUndos = 1;
            }
            else
            {
                fewestUndos++;
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("bestUndos_" + saveCode, fewestUndos);
            }
            gameCompleteText.addText("Undo-less Wins:\t\t" + (fewestUndos - 1));
            gameCompleteText.addText("<#ffe800>Undo-less Wins:\t\t" + (fewestUndos) + "</color>", true, shareUndo);
        }
        else
        {
            // Once any undo-less win exists, the stored value is positive and wins with undos only
            // show their count. Otherwise, for example, 2 undos against a stored −5 gives −2 > −5,
            // a new fewest.
            if (fewestUndos > 0)
            {
                gameCompleteText.addText("Undos: \t\t\t" + numUndos);
            }
            else
            {
                if (numUndos * -1 > fewestUndos)
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("bestUndos_" + saveCode, numUndos * -1);
                    fewestUndos = numUndos * -1;
                    gameCompleteText.addText("<#ffe800>New Fewest Undos!\t" + numUndos + "</color>", false, shareUndo);
                }
                else
                {
                    gameCompleteText.addText("Undos: \t\t\t" + numUndos);
                }
            }
        }
        gameCompleteText.r();
        gameCompleteText.r();

        // Example: 300 s, 150 moves and 2 undos give 7200 − 300 − 300 − 20 = 6580. A score at or
        // below the stored best, which defaults to 0, is only displayed.
        int score = 7200 - Mathf.FloorToInt(time) - numMoves * 2 - numUndos * 10;

        //bestScore
        int bestScore = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore_" + saveCode, 0);

        if (score > bestScore)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("bestScore_" + saveCode, score);
            gameCompleteText.addText("<#ffe800>New Best Score:\t\t" + score + "</color>", false, shareScore);
        }
        else
        {
            gameCompleteText.addText("Score:\t\t\t\t" + score);
            gameCompleteText.r();
            gameCompleteText.addText("Best Score:\t\t\t" + bestScore);
        }
        gameCompleteText.r();
        gameCompleteText.r();

        // totalPlays was already incremented when this game was dealt, so it includes the current
        // game.
        int totalPlays = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalPlays_" + saveCode, 0);
        gameCompleteText.addText("Total Plays:\t\t\t" + totalPlays);

        gameCompleteText.r();

        // Win count incremented and stored. The text shows the old count, then the new count
        // highlighted.
        int totalWins = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalWins_" + saveCode, 0) + 1;
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("totalWins_" + saveCode, totalWins);
        gameCompleteText.addText("Total Wins:\t\t\t" + (totalWins - 1));
        gameCompleteText.addText("<#ffe800>Total Wins:\t\t\t" + (totalWins) + "</color>", true);

        gameCompleteText.r();
        gameCompleteText.r();

        // Example: 3 wins in 5 plays gives old 2/4 = 50% and new 3/5 = 60%, shown as "+10%". When
        // totalPlays is 1, the rate is shown without a change figure because there is no earlier
        // play.
        int oldRate = (int)(((float)totalWins - 1) / ((float)totalPlays - 1) * 100);
        int newRate = (int)((float)totalWins / (float)totalPlays * 100);
        if (totalPlays - 1 == 0)
        {
            gameCompleteText.addText("Win Rate:\t\t\t" + (int)((float)totalWins / (float)totalPlays * 100) + "%");
        }
        else
        {
            gameCompleteText.addText("Win Rate:\t\t\t" + (int)((float)totalWins / (float)totalPlays * 100) + "%" + (newRate != oldRate ? " <b><size=80%><#5ba87d>(+" + (newRate - oldRate) + "%)" : string.Empty));
        }

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

        icloud.saveMode(modeName);

        // The win screen starts below the bottom anchor and tweens up over 1 s. Back is re-enabled
        // when the tween completes.
        gameCompleteObject.transform.position = gameCompleteObject.transform.position.MoveYTo(bottomAnchor.transform.position.y - 3.15f);
        gameCompleteObject.SetActive(true);
        // Reports all six statistics for this mode to the leaderboard handler.
        gamecenter.reportBestScore(modeName, saveCode);
        gamecenter.reportLeastMoves(modeName, saveCode);
        gamecenter.reportLeastUndos(modeName, saveCode);
        gamecenter.reportTotalPlays(modeName, saveCode);
        gamecenter.reportTotalWins(modeName, saveCode);
        gamecenter.reportBestTime(modeName, saveCode);
        newGame.enable();
        // Same play-counter text as the pause menu. With no coins left, the win screen's New Game
        // button is disabled.
        if (purchaseManager.isPurchased())
        {
            gameEndFreeplayInfo.text = string.Empty;
        }
        else if (modeName == "5")
        {
            int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("fiveSuitCoins", 0);

            if (remaining == 0)
            {
                gameEndFreeplayInfo.text = "no plays remaining";
            }
            else if (remaining == 1)
            {
                gameEndFreeplayInfo.text = remaining + " play remaining";
            }
            else
            {
                gameEndFreeplayInfo.text = remaining + " plays remaining";
            }

            if (remaining <= 0)
            {
                newGame.disable();
            }
        }
        else if (modeName == "1ex")
        {
            int remaining = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("exSingleSuitCoins", 0);

            if (remaining == 0)
            {
                gameEndFreeplayInfo.text = "no plays remaining";
            }
            else if (remaining == 1)
            {
                gameEndFreeplayInfo.text = remaining + " play remaining";
            }
            else
            {
                gameEndFreeplayInfo.text = remaining + " plays remaining";
            }

            if (remaining <= 0)
            {
                newGame.disable();
            }
        }
        else
        {
            gameEndFreeplayInfo.text = string.Empty;
        }


        LeanTween.cancel(gameCompleteObject);
        LeanTween.moveY(gameCompleteObject, 0.87f + iPhoneXAdjust.gameEndOverlay, 1f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
        {
            NoodleBackHandler.instance.backEnabled = true;
        });
        // The text lines start revealing 1.5 s after the screen begins to slide up.
        gameCompleteText.delayToStart = 1.5f;
        gameCompleteText.show();

        // Each achievement family receives the value it is checked against: win count, best time,
        // undo figures and fewest moves.
        achievements.checkAchievement(modeName + "S_1GAME", totalWins);
        achievements.checkAchievement(modeName + "S_10GAME", totalWins);
        achievements.checkAchievement(modeName + "S_100GAME", totalWins);
        achievements.checkAchievement(modeName + "S_1000GAME", totalWins);

        achievements.checkAchievement(modeName + "S_HORSEFINGERS", bestTime);
        achievements.checkAchievement(modeName + "S_CARFINGERS", bestTime);
        achievements.checkAchievement(modeName + "S_AIRPLANEFINGERS", bestTime);
        achievements.checkAchievement(modeName + "S_ROCKETSHIPFINGERS", bestTime);

        achievements.checkAchievement(modeName + "S_PENCIL", numUndos);
        achievements.checkAchievement(modeName + "S_PEN", fewestUndos);
        achievements.checkAchievement(modeName + "S_PAINT", fewestUndos);
        achievements.checkAchievement(modeName + "S_PERFECT", fewestUndos);

        achievements.checkAchievement(modeName + "S_NORMAL", bestMoves);
        achievements.checkAchievement(modeName + "S_BIG", bestMoves);
        achievements.checkAchievement(modeName + "S_PLANET", bestMoves);
        achievements.checkAchievement(modeName + "S_GALAXY", bestMoves);

        icloud.saveAchievements();
        StartCoroutine(animateCardsForGameComplete());
    }

    private IEnumerator animateCardsForGameComplete()
    {
        // Waits until the top card of every active foundation has stopped moving before animating
        // them.
        while (foundations[0].cards[foundations[0].cards.Count - 1].moveLock ||
            foundations[1].cards[foundations[1].cards.Count - 1].moveLock ||
            foundations[2].cards[foundations[2].cards.Count - 1].moveLock ||
            foundations[3].cards[foundations[3].cards.Count - 1].moveLock)
        {
            yield return null;
        }
        while (foundations[4].gameObject.activeSelf &&
            foundations[4].cards[foundations[4].cards.Count - 1].moveLock)
        {
            yield return null;
        }

        // Each foundation gets a punch tween, staggered by 0.05 s per index.
        for (int i = 0; i < foundations.Count; i++)
        {
            LeanTween.moveLocalY(foundations[i].gameObject, foundations[i].gameObject.transform.localPosition.y
                + 0.3f, 1f).setEase(LeanTweenType.punch).setDelay(i * 0.05f);
        }

        float delay = 0.3f;
        int index = 0;
        int nFoundations = 4;
        if (foundations[4].gameObject.activeSelf)
        {
            nFoundations = 5;
        }
        // Animates nFoundations × 13 cards, each from the top of a randomly chosen non-empty
        // foundation. Card i gets orderInHand 52 − i and starts at 1.5 + 0.3 × i seconds; for
        // example, the fourth card starts at 2.4 s.
        for (int i = 0; i < (nFoundations) * 13; i++)
        {
            int randomFoundation = UnityEngine.Random.Range(0, nFoundations);
            while (foundations[randomFoundation].cards.Count == 0)
            {
                randomFoundation = UnityEngine.Random.Range(0, nFoundations);
            }

            foundations[randomFoundation].cards[foundations[randomFoundation].cards.Count - 1].orderInHand = 52 - index;
            foundations[randomFoundation].cards[foundations[randomFoundation].cards.Count - 1].updateArtLayers(1000);
            foundations[randomFoundation].cards[foundations[randomFoundation].cards.Count - 1].doGameCompleteAnimation(1.5f + delay * index);
            index++;
        }
    }

    public void getHints()
    {
        // Hints do nothing until the deal has finished and cards are on the table.
        if (!dealCompelte || allCards.Count == 0)
        {
            return;
        }

        NoodleBackHandler.instance.backEnabled = false;

        showedHints = false;
        gettingHints = true;
        hintOverlay.SetActive(true);

        // An empty reinforcement pile counts as already pulsed, so the pass can end without
        // touching it.
        if (reinforcements.cards.Count > 0)
        {
            pulsedReinforcements = false;
        }
        else
        {
            pulsedReinforcements = true;
        }

        // Fades the overlay from fully transparent to 68% black over 0.3 s.
        hintOverlaySprite.color = new Color(0, 0, 0, 0);
        LeanTween.cancel(hintOverlay);
        LeanTween.value(hintOverlay, hintOverlaySprite.color, new Color(0, 0, 0, 0.68f), 0.3f).setEase(LeanTweenType.easeOutCubic).
            setOnUpdate((Color val) =>
            {
                hintOverlaySprite.color = val;
            });

        // Finds the first face-up card not on a foundation. A foundation move is shown first;
        // otherwise nextHint tries its tableau targets. Only this first candidate is handled here,
        // and later ones are reached through nextHint.
        for (int outIndex = 0; outIndex < allCards.Count; outIndex++)
        {
            if (allCards[outIndex].faceUp && allCards[outIndex].parentHand.name.Contains("foundation") == false)
            {
                hintCardIndex = outIndex;
                pileExamineIndex = 0;
                foreach (HandManager pile in foundations)
                {
                    if (pile.gameObject.activeSelf && isLegalMove(allCards[hintCardIndex], pile, true))
                    {
                        showedHints = true;
                        allCards[hintCardIndex].moveToPileSample(pile);
                        return;
                    }
                }
                nextHint();
                break;
            }
        }
    }

    public void nextHint()
    {
        if (gettingHints)
        {
            // Continues the current card's tableau targets from pileExamineIndex, skipping its own
            // pile and requiring it to be draggable from where it sits. Example: with legal
            // targets in columns 1 and 4, the first call shows 1 and stores 2, the next shows 4,
            // and the next moves on.
            if (hintCardIndex < allCards.Count &&
                allCards[hintCardIndex].faceUp &&
                allCards[hintCardIndex].parentHand.name.Contains("foundation") == false)
            {
                for (int i = pileExamineIndex; i < tableau.Count; i++)
                {
                    if (allCards[hintCardIndex].parentHand != tableau[i] &&
                       allCards[hintCardIndex].checkDragLegal(false) && isLegalMove(allCards[hintCardIndex], tableau[i], false))
                    {
                        pileExamineIndex = i + 1;
                        allCards[hintCardIndex].moveToPileSample(tableau[i]);
                        showedHints = true;
                        return;
                    }
                }
            }
            pileExamineIndex = 0;

            // Advances to the next face-up non-foundation card, tries its foundation moves, and
            // otherwise recurses to scan its tableau targets from column 0.
            hintCardIndex++;
            for (int outIndex = hintCardIndex; outIndex < allCards.Count; outIndex++)
            {
                if (allCards[outIndex].faceUp && allCards[outIndex].parentHand.name.Contains("foundation") == false)
                {
                    hintCardIndex = outIndex;
                    foreach (HandManager pile in foundations)
                    {
                        if (pile.gameObject.activeSelf && isLegalMove(allCards[hintCardIndex], pile, true))
                        {
                            allCards[hintCardIndex].moveToPileSample(pile);
                            showedHints = true;
                            return;
                        }
                    }
                    nextHint();
                    return;
                }
            }

            // With every card exhausted, the top reinforcement card is pulsed once. The call after
            // that ends the pass without cancelling a sample move.
            if (!pulsedReinforcements)
            {
                pulsedReinforcements = true;
                reinforcements.cards[reinforcements.cards.Count - 1].samplePulse();
                showedHints = true;
            }
            else
            {
                cancelHints(false);
            }
        }
    }

    private void cancelHintsButton()
    {
        cancelHints(true);
    }

    private void cancelHints(bool cleanup = true)
    {
        NoodleBackHandler.instance.backEnabled = true;
        gettingHints = false;

        // Any sample move shown for the current hint card is cancelled, but only when
        // hintCardIndex still points inside allCards.
        if (cleanup && hintCardIndex >= 0 && hintCardIndex < allCards.Count)
        {
            allCards[hintCardIndex].cancelSampleMove();
        }

        LeanTween.value(hintOverlay, hintOverlaySprite.color, new Color(0, 0, 0, 0), 0.3f).setEase(LeanTweenType.easeOutCubic).
            setOnUpdate((Color val) =>
            {
                hintOverlaySprite.color = val;
            }).setOnComplete(() =>
            {
                hintOverlay.SetActive(false);

                // If a whole pass showed nothing and the quit tutorial has not been seen, that
                // tutorial appears after the overlay fades.
                if (!showedHints && !doneTut_Quit)
                {
                    doneTut_Quit = true;
                    tutorialManager.showTutorial(10, "doneTut_Quit");
                }
            });
    }

    public void updateUndoDebug()
    {
        // Runs only when a debug text box is assigned. Each entry becomes "n: value. from->to",
        // and entries with no card and no source pile read "un-flip".
        if (undoDebugBox != null)
        {
            undoDebugBox.text = string.Empty;
            int index = 1;
            foreach (Undo undo in undoHistory)
            {
                undoDebugBox.text += index + ": ";
                if (undo.fromPile == null && undo.card == null)
                {
                    undoDebugBox.text += "un-flip";
                }
                else
                {
                    undoDebugBox.text += undo.card.value + ". " + undo.fromPile.name + "->" + undo.toPile.name;
                }
                undoDebugBox.text += "\n";
                index++;
            }
        }
    }

    public void undoButton()
    {
        undoMove();
    }

    public void undoMove(bool continueMovingReinforcements = true)
    {
        if (undoHistory.Count > 0)
        {
            // A button undo needs the 0.1 s cooldown to have expired. Chained calls from a
            // reinforcement undo pass false and bypass it.
            if (undoDelay <= 0 || !continueMovingReinforcements)
            {
                undoDelay = 0.1f;
                numUndos++;

                Undo lastUndo = undoHistory[undoHistory.Count - 1];
                undoHistory.RemoveAt(undoHistory.Count - 1);

                // The card the move had exposed is turned back face down before the moved card
                // returns on top of it.
                if (lastUndo.revealedCard)
                {
                    lastUndo.fromPile.unflipTopCard();
                }

                lastUndo.card.moveToPile(lastUndo.fromPile, false, false);

                if (lastUndo.cardWasFacedown)
                {
                    lastUndo.card.hide();
                }

                // Undoing a card that came from the reinforcement pile also undoes the four
                // entries before it, so a whole row returns at once. Each of those five undos adds
                // to numUndos.
                if (lastUndo.fromPile == reinforcements && continueMovingReinforcements)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        undoMove(false);
                    }
                }
            }
        }

        updateUndoDebug();
    }

    #region Moving Cards////////////////////////////////////////////////////////////////////////////

    public void flickedCard(CardInfo card)
    {
    }

    public void clickedCard(CardInfo card)
    {
        // Taps are ignored while the pause menu is open or hints are showing.
        if ((paused && pauseMenu.activeSelf) || gettingHints)
        {
            return;
        }

        // Tapping the reinforcement pile sends its top five cards one to each column, revealed and
        // moved in staggered order, with a 0.05 s gap or 0.25 s during the tutorial.
        if (card.parentHand == reinforcements)
        {
            lastMoveReinforce = true;
            for (int i = 0; i < 5; i++)
            {
                CardInfo c = reinforcements.cards[reinforcements.cards.Count - 1];
                c.reveal(0.1f + 0.05f * i, true);
                c.moveToPile(tableau[i], false, true);

                if (playingTutorial)
                {
                    c.moveDelay = 0.25f * i;
                }
                else
                {
                    c.moveDelay = 0.05f * i;
                }
            }

            // Subtracting 4 leaves a net of one move for the whole row when each of the five card
            // moves has added one through logMove.
            numMoves -= 4;
            lastMoveReinforce = false;
        }
        else
        {
            // A single card, with nothing attached, goes to the first active foundation that
            // accepts it.
            if (card.attachedCard == null)
            {
                int loopCount = 4;
                if (foundations[4].gameObject.activeSelf)
                {
                    loopCount = 5;
                }

                for (int i = 0; i < loopCount; i++)
                {
                    if (foundations[i].gameObject.activeSelf && isLegalMove(card, foundations[i], true))
                    {
                        card.moveToPile(foundations[i], true, true);
                        return;
                    }
                }
            }

            // The column used last time is preferred when it is still legal.
            if (lastTableauMovedTo != -1 && isLegalMove(card, tableau[lastTableauMovedTo], false))
            {
                card.moveToPile(tableau[lastTableauMovedTo], true, true);
                return;
            }

            int bestMoveType = 0;
            int closestColumn = 6;
            int sourceColumn = 0;

            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] == card.parentHand)
                {
                    sourceColumn = i;
                }
            }

            HandManager bestPile = null;
            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] != card.parentHand && isLegalMove(card, tableau[i], false))
                {
                    // Scoring a legal target: an empty pile scores 0; otherwise +1 for the same
                    // suit, +1 if the card is lower than the top, and +2 for adjacent values.
                    // Example: 6♠ on 7♠ scores 4, 6♠ on 5♥ scores 2.
                    int moveType = 0;
                    if (tableau[i].cards.Count == 0)
                    {
                        moveType = 0;
                    }
                    else
                    {
                        CardInfo topCard = tableau[i].cards[tableau[i].cards.Count - 1];
                        if (topCard.suit == card.suit)
                        {
                            moveType += 1;
                        }
                        if (card.value < topCard.value)
                        {
                            moveType += 1;
                        }
                        if (Mathf.Abs(topCard.value - card.value) == 1)
                        {
                            moveType += 1;
                            moveType += 1;
                        }
                        else
                        {
                            moveType = 0;
                        }
                    }

                    int columnDistance = Mathf.Abs(i - sourceColumn);
                    // The nearest column wins. At equal distance the higher score wins, and a
                    // farther column replaces the choice only while the current best scores 0.
                    // closestColumn starts at 6, above the largest distance of 4, so the first
                    // legal column is always taken.
                    if (columnDistance < closestColumn && moveType != 1)
                    {
                        closestColumn = columnDistance;
                        bestMoveType = moveType;
                        bestPile = tableau[i];
                        lastTableauMovedTo = i;
                    }
                    else if (columnDistance == closestColumn)
                    {
                        if (moveType > bestMoveType)
                        {
                            closestColumn = columnDistance;
                            bestMoveType = moveType;
                            bestPile = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                    else
                    {
                        if (bestMoveType == 0)
                        {
                            closestColumn = columnDistance;
                            bestMoveType = moveType;
                            bestPile = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                }
            }
            if (bestPile != null)
            {
                card.moveToPile(bestPile, true, true);
                return;
            }

            // Runs only when the first pass chose nothing. It repeats the scan with empty piles
            // scored 1 instead of 0.
            for (int i = 0; i < tableau.Count; i++)
            {
                if (tableau[i] != card.parentHand && isLegalMove(card, tableau[i], false))
                {
                    int moveType = 0;
                    if (tableau[i].cards.Count == 0)
                    {
                        moveType = 1;
                    }
                    else
                    {
                        CardInfo topCard = tableau[i].cards[tableau[i].cards.Count - 1];
                        if (topCard.suit == card.suit)
                        {
                            moveType += 1;
                        }
                        if (card.value < topCard.value)
                        {
                            moveType += 1;
                        }
                        if (Mathf.Abs(topCard.value - card.value) == 1)
                        {
                            moveType += 1;
                            moveType += 1;
                        }
                        else
                        {
                            moveType = 0;
                        }
                    }

                    int columnDistance = Mathf.Abs(i - sourceColumn);
                    if (columnDistance < closestColumn && moveType != 1)
                    {
                        closestColumn = columnDistance;
                        bestMoveType = moveType;
                        bestPile = tableau[i];
                        lastTableauMovedTo = i;
                    }
                    else if (columnDistance == closestColumn)
                    {
                        if (moveType > bestMoveType)
                        {
                            closestColumn = columnDistance;
                            bestMoveType = moveType;
                            bestPile = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                    else
                    {
                        if (bestMoveType == 0)
                        {
                            closestColumn = columnDistance;
                            bestMoveType = moveType;
                            bestPile = tableau[i];
                            lastTableauMovedTo = i;
                        }
                    }
                }
            }
            if (bestPile != null)
            {
                card.moveToPile(bestPile, true, true);
            }
        }
    }

    public void updateCardParent(CardInfo selectedCard)
    {
        float shortestDist = 9999999f;
        HandManager bestPile = null;
        bool yNormalize = false;

        float shortestBottomDist = 9999999f;
        HandManager bestBottomPile = null;

        // Finds the tableau column whose origin is nearest the dropped card, by squared distance,
        // and records it as lastTableauMovedTo.
        for (int i = 0; i < tableau.Count; i++)
        {
            Vector2 v = selectedCard.transform.position;
            v.x -= tableau[i].transform.position.x;
            v.y -= tableau[i].transform.position.y;
            float dist = v.sqrMagnitude;
            if (Mathf.Abs(dist) < shortestDist)
            {
                shortestDist = dist;
                bestPile = tableau[i];
                lastTableauMovedTo = i;
            }
        }

        // The second-nearest column is kept as a fallback for drops that land between two piles.
        for (int i = 0; i < tableau.Count; i++)
        {
            Vector2 v = selectedCard.transform.position;
            v.x -= tableau[i].transform.position.x;
            v.y -= tableau[i].transform.position.y;
            float dist = v.sqrMagnitude;
            if (tableau[i] != bestPile && Mathf.Abs(dist) < shortestBottomDist)
            {
                shortestBottomDist = dist;
                bestBottomPile = tableau[i];
            }
        }

        // An active foundation nearer than the best column takes over, and the move is then
        // checked under foundation rules.
        for (int i = 0; i < foundations.Count; i++)
        {
            if (foundations[i].gameObject.activeSelf)
            {
                Vector2 v = selectedCard.transform.position;
                v.x -= foundations[i].transform.position.x;
                v.y -= foundations[i].transform.position.y;
                float dist = v.sqrMagnitude;
                if (Mathf.Abs(dist) < shortestDist)
                {
                    shortestDist = dist;
                    bestPile = foundations[i];
                    yNormalize = true;
                    lastTableauMovedTo = -1;
                }
            }
        }

        if (bestPile == selectedCard.parentHand)
        {
            //some sound
            AUDIO.AudioManager.PlayDrop();
        }

        // A drop back on its own pile after dragging upward by more than 10 units is treated as a
        // flick. Any other drop on the own pile fails isLegalMove and falls through to the
        // fallback below.
        if (bestPile == selectedCard.parentHand && selectedCard.yDragDist < -10)
        {
            lastTableauMovedTo = -1;
            flickedCard(selectedCard);
        }
        else if (isLegalMove(selectedCard, bestPile, yNormalize, true))
        {
            selectedCard.moveToPile(bestPile, true, true);
            bestPile.updateCardPositions();
            lastTableauMovedTo = tableau.IndexOf(bestPile);
        }
        else
        {
            // Falls back to the second-nearest column when it is legal and its squared distance is
            // within 1 of the nearest. Example: 4.0 against 4.6 differs by 0.6, so the card moves
            // there.
            if (!yNormalize && bestBottomPile != null && isLegalMove(selectedCard, bestBottomPile, yNormalize))
            {
                Vector2 v = selectedCard.transform.position;
                v.x -= bestBottomPile.transform.position.x;
                v.y -= bestBottomPile.transform.position.y;
                float dist = v.sqrMagnitude;
                if (Mathf.Abs(dist - shortestDist) < 1)
                {
                    selectedCard.moveToPile(bestBottomPile, true, true);
                    bestBottomPile.updateCardPositions();
                    return;
                }
            }
            lastTableauMovedTo = -1;
            //some sound
            AUDIO.AudioManager.PlayDrop();
        }
    }

    public bool isLegalMove(CardInfo card, HandManager pile, bool isFoundationMove, bool closestDropTarget = false, bool ignoreMaxCards = false)
    {
        // Counts the card plus its attached chain. A card carrying two others counts as 3.
        int numCards = 1;
        CardInfo attached = card.attachedCard;
        while (attached != null)
        {
            numCards += 1;
            attached = attached.attachedCard;
        }

        // A column holds at most 20 cards; for example, 18 on the pile plus 3 moving gives 21,
        // which is refused.
        if (!ignoreMaxCards && numCards + pile.cards.Count > 20)
        {
            // For the actual drop target, the check is repeated without the cap. Only if the move
            // would otherwise be legal does it pulse the indicator, play the blocked sound and
            // show the 20-card tutorial once.
            if (closestDropTarget)
            {
                if (isLegalMove(card, pile, isFoundationMove, closestDropTarget, true))
                {
                    pile.pulseMaxIndicator(pile.cards.Count + numCards);
                    AUDIO.AudioManager.PlayBlocked();

                    if (!doneTut_20)
                    {
                        doneTut_20 = true;
                        tutorialManager.showTutorial(6, "doneTut_20");
                    }
                }
            }

            return false;
        }

        if (isFoundationMove)
        {
            // Foundations take one card at a time: an Ace (value 1) on an empty pile, or exactly
            // one higher in the same suit.
            if (numCards > 1)
            {
                return false;
            }

            if (pile.cards.Count == 0 && card.value == 1)
            {
                return true;
            }

            if (pile.cards.Count > 0 && card.value - pile.cards[pile.cards.Count - 1].value == 1 && card.suit == pile.cards[pile.cards.Count - 1].suit)
            {
                return true;
            }
            return false;
        }
        else
        {
            // Tableau moves must change pile. Empty columns accept anything; otherwise the value
            // must differ from the top card by exactly one, up or down, in any suit. Example: a 7
            // goes on a 6 or an 8.
            if (card.parentHand == pile)
            {
                return false;
            }

            if (pile.cards.Count == 0)
            {
                return true;
            }

            if (Mathf.Abs(pile.cards[pile.cards.Count - 1].value - card.value) == 1)
            {
                return true;
            }
            return false;
        }
    }

    private bool isTableWin()
    {
        // Maps saveCode 1 to 5 onto achievement slots 96 to 100, and saveCode −1 onto slot 101. An
        // already earned slot returns false, so the achievement is not re-sent.
        int tableIndex = saveCode - 1;
        if (saveCode == -1)
        {
            tableIndex = 5;
        }
        if (achievements.achievements[96 + tableIndex].achieved)
        {
            return false;
        }

        // Every column must be empty or hold exactly 13 cards, and the full columns must account
        // for every card. For example, 65 cards / 13 = 5 full columns are required.
        int allTableCount = 0;
        foreach (HandManager pile in tableau)
        {
            if (!(pile.cards.Count == 0 || pile.cards.Count == 13))
            {
                return false;
            }
            
            if (pile.cards.Count == 13)
            {
                allTableCount++;
            } 
        }

        if (allTableCount != allCards.Count / 13)
        {
            return false;
        }

        // Each full column must have a King at its base (index 0) and an Ace on top.
        foreach (HandManager pile in tableau)
        {
            if (pile.cards.Count > 0)
            {
                if (pile.cards[0].value != 13)
                {
                    return false;
                }
                if (pile.cards[pile.cards.Count - 1].value != 1)
                {
                    return false;
                }
            }
        }

        // Finally, the base card of each full column must pass checkDragLegal(true).
        foreach (HandManager pile in tableau)
        {
            if (pile.cards.Count > 0)
            {
                if (!pile.cards[0].checkDragLegal(true))
                {
                    return false;
                }
            }
        }

        return true;
    }

    #endregion Moving Cards////////////////////////////////////////////////////////////////////////////

    #region Save / Load

    private void saveGame()
    {
        // Nothing is written before the deal finishes, while a menu is up, in mode "T", or with an
        // empty table. The existing save is left as it was.
        if (!gameStarted ||
            !dealCompelte ||
            mainMenu.visible ||
            modeName == "T" ||
            optionsMenu.visible ||
            achievementsManager.visible ||
            allCards.Count == 0)
        {
            return;
        }

        // Segment 0 lists card records as "id:suit:value:faceUp:shadow:pile", comma-separated,
        // taken from the foundations, tableau, boosters and reinforcements in that order.
        // Deal-pile cards are not written.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredString mainSave = "";
        foreach (HandManager foundation in foundations)
        {
            foreach (CardInfo card in foundation.cards)
            {
                mainSave += getCardSaveString(card);
                mainSave += ",";
            }
        }

        foreach (HandManager tableauPile in tableau)
        {
            foreach (CardInfo card in tableauPile.cards)
            {
                mainSave += getCardSaveString(card);
                mainSave += ",";
            }
        }

        foreach (HandManager booster in boosters)
        {
            foreach (CardInfo card in booster.cards)
            {
                mainSave += getCardSaveString(card);
                mainSave += ",";
            }
        }

        int index = 0;
        foreach (CardInfo card in reinforcements.cards)
        {
            mainSave += getCardSaveString(card);
            if (index != reinforcements.cards.Count - 1)
            {
                mainSave += ",";
            }
            index++;
        }

        // Segment 1 lists undo entries as "cardId:fromPile:wasFaceDown:revealed:toPile", with
        // piles written as allHands indices.
        mainSave += "|";

        index = 0;

        foreach (Undo u in undoHistory)
        {
            mainSave += u.card.cardID + ":";
            for (int i = 0; i < allHands.Count; i++)
            {
                if (u.fromPile == allHands[i])
                {
                    mainSave += i;
                    break;
                }
            }

            mainSave += ":";

            mainSave += u.cardWasFacedown ? 1 : 0;
            mainSave += ":";
            mainSave += u.revealedCard ? 1 : 0;
            mainSave += ":";

            for (int i = 0; i < allHands.Count; i++)
            {
                if (u.toPile == allHands[i])
                {
                    mainSave += i;
                    break;
                }
            }
            
            if (index != undoHistory.Count -1)
            {
                mainSave += ",";
            }
            index++;
        }

        // Segments 2 to 5 are numUndos, numMoves, time and gameSeed. For example, the tail
        // "…|2|41|96.5|12345".
        mainSave += "|";
        mainSave += numUndos;
        mainSave += "|";
        mainSave += numMoves;
        mainSave += "|";
        mainSave += time;
        mainSave += "|";
        mainSave += gameSeed;

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("saveFile_" + modeName, mainSave);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
    }

    private string getCardSaveString(CardInfo card)
    {
        // Builds one card record. The pile field is the card's index in allHands, found by
        // reference.
        string saveString = "";

        saveString += card.cardID + ":";
        saveString += card.suit + ":";
        saveString += card.value + ":";
        saveString += card.faceUp ? 1 : 0;
        saveString += ":";
        saveString += card.dropShadowActive ? 1 : 0;
        saveString += ":";
        for (int i = 0; i < allHands.Count; i++)
        {
            if (card.parentHand == allHands[i])
            {
                saveString += i;
                break;
            }
        }

        return saveString;
    }

    private void loadGameButton()
    {
        loadGame(0);
    }

    private bool loadGame(float delay)
    {
        // Returns false when this mode has no save, so the caller deals instead. Otherwise the
        // restore runs after the delay, and the caller continues immediately.
        if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("saveFile_" + modeName))
        {
            return false;
        }

        StartCoroutine(loadGameOnDelay(delay));
        return true;
    }

    private IEnumerator loadGameOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        NoodleBackHandler.instance.backEnabled = true;

        // Clears the table first. This also draws a fresh seed and zeroes the counters, which are
        // then overwritten from the save.
        resetTable();

        string data = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("saveFile_" + modeName);

        string[] dataSegments = data.Split('|');

        // Empty entries, such as the one left by a trailing comma when the reinforcement pile is
        // empty, are skipped.
        string[] cardData = dataSegments[0].Split(',');
        foreach (string cardString in cardData)
        {
            if (cardString != string.Empty)
            {
                string[] cardInfo = cardString.Split(':');

                CardValues newCardValues = new CardValues();

                if (modeName == "1" || modeName == "1ex")
                {
                    newCardValues.suit = singleSuitSuit;
                }
                else
                {
                    newCardValues.suit = Convert.ToInt32(cardInfo[1]);
                }

                newCardValues.value = Convert.ToInt32(cardInfo[2]);
                // Each card is respawned straight into its saved pile with its saved face, shadow
                // and id, so undo entries can be relinked by id.
                dealNewCardToPile(newCardValues, allHands[Convert.ToInt32(cardInfo[5])], cardInfo[3] == "1", cardInfo[4] == "1", Convert.ToInt32(cardInfo[0]));
            }
        }

        string[] undoData = dataSegments[1].Split(',');
        foreach (string undoString in undoData)
        {
            if (undoString != string.Empty)
            {
                string[] undoInfo = undoString.Split(':');

                Undo undo = new Undo();

                // Links the undo entry to the restored card with the saved id. Both piles are
                // looked up by their allHands index.
                foreach (CardInfo card in allCards)
                {
                    if (card.cardID == Convert.ToInt32(undoInfo[0]))
                    {
                        undo.card = card;
                        break;
                    }
                }
                undo.fromPile = allHands[Convert.ToInt32(undoInfo[1])];
                undo.cardWasFacedown = undoInfo[2] == "1";
                undo.revealedCard = undoInfo[3] == "1";
                undo.toPile = allHands[Convert.ToInt32(undoInfo[4])];

                undoHistory.Add(undo);
            }
        }

        numUndos = Convert.ToInt32(dataSegments[2]);
        numMoves = Convert.ToInt32(dataSegments[3]);

        time = float.Parse(dataSegments[4]);

        // A save with no seed segment gets a fresh seed.
        if (dataSegments.Length > 5)
        {
            gameSeed = Convert.ToInt32(dataSegments[5]);
        }
        else
        {
            gameSeed = MileraExtensions.getRandomSeed();
        }
        // The clock runs right after a restore, and dealCompelte is set so the game can be saved
        // and hinted immediately.
        paused = false;
        dealCompelte = true;
    }

    private void clearGame()
    {
        // Deletes only the save for the current modeName, so callers set modeName first.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey("saveFile_" + modeName);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
    }

    #endregion Save / Load

    #region structs

    /// <summary>
    /// One logged move. The card and the pile it left and the pile it entered, as recorded by
    /// logMove and restored by loadGameOnDelay.
    /// </summary>
    public struct Undo
    {
        public CardInfo card;
        public HandManager fromPile;
        public HandManager toPile;
        /// <summary>
        /// revealedCard means the move exposed a card in the source pile that undo must turn back
        /// face down. cardWasFacedown means the moved card itself was face down beforehand.
        /// </summary>
        public bool revealedCard;
        public bool cardWasFacedown;
    }

    #endregion structs
}
