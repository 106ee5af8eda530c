// The host's part: builds in code what the game's scene holds (objects, components, the fields the
// inspector sets, the buttons and their messages, the prefabs). Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a game scene in code: objects with their components and inspector fields, buttons wired
/// to the messages they send, and the prefabs and resources the game loads by name, all under one
/// root woken at the end.
/// </summary>
public class Scene
{
    public UpDownManager game;
    public MainMenuManager mainMenu;
    public TutorialManager tutorials;
    public AdManager ads;
    public PurchaseManager purchases;
    public FreeplayRewardsCard rewardsCard;
    public BGPatternBuilder background;
    public AudioSlider audioSlider;
    public closeMessage updateNotes;

    /// <summary>
    /// Parent of every node made without an explicit parent; it stays inactive while the scene is
    /// built.
    /// </summary>
    GameObject root;

    /// <summary>
    /// Mode prefixes in order; every achievement id starts with one, and buildMenus pairs them
    /// index by index with its button labels and messages.
    /// </summary>
    public static readonly string[] modes = { "1", "2", "3", "4", "5", "1ex" };

    /// <summary>
    /// Sixteen goals added for each mode; with lowerIsBetter a value at or under the goal meets it,
    /// so S_HORSEFINGERS with goal 900 is met by 900 or less.
    /// </summary>
    static readonly (string id, float goal, bool lowerIsBetter)[] modeAchievements =
    {
        ("S_1GAME", 1, false), ("S_10GAME", 10, false), ("S_100GAME", 100, false), ("S_1000GAME", 1000, false),
        ("S_HORSEFINGERS", 900, true), ("S_CARFINGERS", 600, true), ("S_AIRPLANEFINGERS", 420, true), ("S_ROCKETSHIPFINGERS", 300, true),
        ("S_PENCIL", 3, true), ("S_PEN", 1, false), ("S_PAINT", 10, false), ("S_PERFECT", 50, false),
        ("S_NORMAL", 250, true), ("S_BIG", 200, true), ("S_PLANET", 160, true), ("S_GALAXY", 130, true),
    };

    /// <summary>Builds the scene inactive, sets every field, then wakes it as a scene load does.</summary>
    public Scene()
    {
        root = new GameObject("Scene");
        // With root inactive, objects added under it stay asleep, so when they wake they see the
        // fields set below rather than their defaults.
        root.SetActive(false);
        // The camera is made outside root, so it is active from the start.
        new GameObject("Main Camera").AddComponent<Camera>();
        // Registered under the same names AudioManager passes to Resources.Load.
        foreach (string clip in new[] { "tap", "win", "drop", "blocked" })
        {
            Engine.RegisterResource(clip, new AudioClip(clip));
        }

        GameObject gameObject = node("Game");
        game = gameObject.AddComponent<UpDownManager>();
        game.boosterVertPos = -8.54f;
        game.reinforcementVertPos = -8.54f;
        game.dealpileVertPos = -8.54f;
        game.cardPrefab = cardPrefab();
        game.handPrefab = handPrefab();
        game.palettes = node("Palettes").AddComponent<ColorPalette>();

        AchievementHandler achievements = node("Achievements").AddComponent<AchievementHandler>();
        // Sixteen per mode in mode order gives 96 entries, 0 to 95; for example mode 2 with S_PEN
        // gets id 2S_PEN at index 1 × 16 + 9 = 25.
        foreach (string mode in modes)
        {
            foreach (var a in modeAchievements)
            {
                achievements.achievements.Add(new Achievement { id = mode + a.id, goal = a.goal, lowerIsBetter = a.lowerIsBetter });
            }
        }
        // The six table achievements follow at 96 to 101, each with goal 1 and higher better, so
        // any value of 1 or more meets them.
        foreach (string mode in modes)
        {
            achievements.achievements.Add(new Achievement { id = mode + "S_Table", goal = 1 });
        }
        game.achievements = achievements;
        game.gamecenter = node("Game Center").AddComponent<GamecenterHandler>();
        game.screenshots = node("Screenshots").AddComponent<TweetAScreenshot>();
        game.icloud = node("Cloud").AddComponent<iCloudHandler>();
        // The cloud handler is given the same achievement handler, so both work on one list.
        game.icloud.achievements = achievements;
        node("Back Handler").AddComponent<NoodleBackHandler>();
        node("Sign-in").AddComponent<NoodleGPGSHandler>();
        node("News").AddComponent<NoodleNewsHandler>();

        purchases = node("Purchases").AddComponent<PurchaseManager>();
        game.purchaseManager = purchases;
        rewardsCard = node("Rewards Card").AddComponent<FreeplayRewardsCard>();
        ads = node("Ads").AddComponent<AdManager>();
        ads.manager = purchases;
        ads.settings = node("Server Settings").AddComponent<ServerSettingsManager>();
        ads.game = game;
        ads.rewardsCard = rewardsCard;
        game.adManager = ads;

        // The order of these steps matters: buildOverlays and buildOptions use ads.gameObject as a
        // button target, and buildOptions uses game.optionsMenu, which buildMenus creates.
        buildBars();
        buildOverlays();
        buildMenus();
        buildOptions();
        buildUpdateNotes();

        root.SetActive(true);
    }

    void buildBars()
    {
        // Both bars start hidden; Host.Show prints the clock only while the top bar is active.
        game.topBar = node("top bar", root, false, new Vector3(0, 9.5f));
        game.tx_time = text("clock", game.topBar);
        game.menuButton = button("menu", game.topBar, game.gameObject, "showPauseMenu");
        game.botBar = node("bottom bar", root, false, new Vector3(0, -9.5f));
        game.botBarUndo = button("undo", game.botBar, game.gameObject, "undoButton").transform;
        game.botBarHint = button("hint", game.botBar, game.gameObject, "getHints").transform;
        game.bottomAnchor = node("bottom anchor", root, true, new Vector3(0, -10)).AddComponent<tk2dCameraAnchor>();
    }

    void buildOverlays()
    {
        game.pauseMenu = node("pause menu", root, false, new Vector3(0, -10.25f));
        game.pauseMenuPlayInfo = text("plays", game.pauseMenu);
        button("resume", game.pauseMenu, game.gameObject, "hidePauseMenu");
        game.pauseMenuNewGame = button("newgame", game.pauseMenu, game.gameObject, "restartModeButton");
        game.pauseMenuRestartDeal = button("redeal", game.pauseMenu, game.gameObject, "restartDeal");
        button("quit", game.pauseMenu, game.gameObject, "quit");

        game.gameCompleteObject = node("game complete", root, false);
        game.gameEndFreeplayInfo = text("plays", game.gameCompleteObject);
        GameObject resultText = node("results", game.gameCompleteObject);
        game.gameCompleteText = resultText.AddComponent<TimedTextBoxInfoShower>();
        game.gameCompleteText.textBox = resultText.AddComponent<TextMeshPro>();
        game.newGame = button("newgame", game.gameCompleteObject, game.gameObject, "restartModeButton");
        // Leaving a finished game counts a level for the interstitial.
        button("quit", game.gameCompleteObject, game.gameObject, "quit", ads.gameObject, "ShowInterstitial");
        game.shareBestTime = button("sharetime", game.gameCompleteObject, game.gameObject, "doShareTime").gameObject;
        game.shareFewestMoves = button("sharemoves", game.gameCompleteObject, game.gameObject, "doShareMoves").gameObject;
        game.shareUndo = button("shareundos", game.gameCompleteObject, game.gameObject, "doShareUndos").gameObject;
        game.shareScore = button("sharescore", game.gameCompleteObject, game.gameObject, "doShareScore").gameObject;

        game.hintOverlay = node("hint overlay", root, false);
        game.hintOverlaySprite = game.hintOverlay.AddComponent<tk2dSprite>();
        button("cancelhints", game.hintOverlay, game.gameObject, "cancelHintsButton");

        game.noPlaysRemainObject = node("no plays", root, false);
        // This button carries two TWButtons aimed at the ad object, one sending
        // isRewardedVideoAvailable and one showRewardedVideo.
        button("watchvideo", game.noPlaysRemainObject, ads.gameObject, "isRewardedVideoAvailable", ads.gameObject, "showRewardedVideo");
        button("quit", game.noPlaysRemainObject, game.gameObject, "quit");
    }

    void buildMenus()
    {
        GameObject menuObject = node("Main Menu");
        mainMenu = menuObject.AddComponent<MainMenuManager>();
        mainMenu.game = game;
        mainMenu.mainMenuContent = node("main menu", menuObject, false);
        // Indexed together with modes, so modes[i] and messages[i] must stay in step; 1ex goes
        // with button1SuitExtended.
        string[] messages = { "button1Suit", "button2Suit", "button3Suit", "button4Suit", "button5Suit", "button1SuitExtended" };
        for (int i = 0; i < modes.Length; i++)
        {
            // The labels become 1suit to 5suit, and 1ex becomes 1suitex; these are the names
            // Host.click looks for.
            string label = modes[i] == "1ex" ? "1suitex" : modes[i] + "suit";
            button(label, mainMenu.mainMenuContent, menuObject, "hideMenu", game.gameObject, messages[i]);
        }
        game.mainMenu = mainMenu;

        game.optionsMenu = node("Options Menu").AddComponent<OptionsMenuManager>();
        AchievementsListManager achievementsList = node("Achievements List").AddComponent<AchievementsListManager>();
        achievementsList.content = node("achievements", achievementsList.gameObject, false);
        game.achievementsManager = achievementsList;

        GameObject tutorialObject = node("Tutorials");
        tutorials = tutorialObject.AddComponent<TutorialManager>();
        // Twelve steps, all starting inactive, named tutorial 0 to tutorial 11; Host.Show lists
        // whichever are active by those names.
        for (int i = 0; i < 12; i++)
        {
            GameObject stepObject = node("tutorial " + i, tutorialObject, false);
            TutorialStep step = stepObject.AddComponent<TutorialStep>();
            tutorials.tutorials.Add(step);
            if (i == 9)
            {
                // The first-run step: its button also deals the tutorial game.
                step.prefKey = "doneTut_Main";
                button("ok", stepObject, stepObject, "close", game.gameObject, "dealTutorial");
            }
            else
            {
                button("ok", stepObject, stepObject, "close");
            }
        }
        game.tutorialManager = tutorials;
    }

    // The settings that stay on screen: sound, background, night mode, and the version label that
    // opens the ad test suite.
    void buildOptions()
    {
        GameObject options = game.optionsMenu.gameObject;
        GameObject sound = node("sound", options);
        audioSlider = sound.AddComponent<AudioSlider>();
        audioSlider.minLevel = 0.1f;
        audioSlider.maxLevel = 1;
        // Every slider change is passed straight to setSFXLevel.
        sound.AddComponent<Slider>().onValueChanged.Add(value => audioSlider.setSFXLevel(value));

        GameObject backgroundObject = node("background", root, true, new Vector3(0, 10));
        background = backgroundObject.AddComponent<BGPatternBuilder>();
        background.Anchor_UL = node("upper left", root, true, new Vector3(-3, 10)).transform;
        background.Anchor_UR = node("upper right", root, true, new Vector3(9, 10)).transform;
        background.Anchor_LL = node("lower left", root, true, new Vector3(-3, -10)).transform;
        // Host.Show reads this material's _Invert value to tell night mode from day mode.
        background.invertableShader = new Material { name = "invertable" };
        List<string> patterns = new List<string>();
        // Pattern names 01 to 09; Host.Show prints the one at the template sprite's spriteId.
        for (int i = 1; i <= 9; i++)
        {
            patterns.Add("0" + i);
        }
        GameObject template = node("template", backgroundObject);
        background.templateSprite = template.AddComponent<tk2dSprite>();
        background.templateSprite.spriteNames = patterns;
        template.AddComponent<Renderer>().sortingLayerID = 2;

        GameObject patternSprite = new GameObject("PatternSprite");
        patternSprite.AddComponent<tk2dSprite>().spriteNames = patterns;
        patternSprite.AddComponent<Renderer>();
        // The tile prefab is made outside root and registered as a resource named PatternSprite;
        // Host.Show counts active objects whose names begin with that name.
        Engine.MakePrefab(patternSprite);
        Engine.RegisterResource("PatternSprite", patternSprite);

        // These buttons send to the background object, not to the options menu they sit under.
        button("nextpattern", options, backgroundObject, "nextPattern");
        button("prevpattern", options, backgroundObject, "prevPattern");
        button("version", options, ads.gameObject, "showTestSuite");
    }

    void buildUpdateNotes()
    {
        GameObject panel = node("update notes");
        updateNotes = panel.AddComponent<closeMessage>();
        updateNotes.updateNotesText = text("notes", panel);
        // The notes are read from Resources/updateNotes.txt beside the program; ReadAllText throws
        // if the file is missing, and the Scene constructor fails with it.
        updateNotes.updateNotes_txt = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "updateNotes.txt")));
        button("close", panel, panel, "close");
        button("review", panel, panel, "review");
    }

    CardInfo cardPrefab()
    {
        GameObject card = new GameObject("card");
        card.AddComponent<Renderer>();
        // The card prefab carries a Renderer, which CardInfo's moveToUI and updateArtLayers look
        // up.
        Engine.MakePrefab(card);
        return card.AddComponent<CardInfo>();
    }

    HandManager handPrefab()
    {
        GameObject hand = new GameObject("hand");
        hand.AddComponent<BoxCollider>();
        HandManager manager = hand.AddComponent<HandManager>();
        manager.pileBase = node("base", hand);
        // The max indicator starts hidden; Host.Show reports a pile as full while it is active.
        manager.maxIndicator = node("max indicator", hand, false).AddComponent<TextMeshPro>();
        Engine.MakePrefab(hand);
        return manager;
    }

    GameObject node(string name, GameObject parent = null, bool active = true, Vector3 position = default(Vector3))
    {
        GameObject made = new GameObject(name);
        // A null parent means root, so plain nodes stay asleep until root is activated.
        made.transform.parent = (parent ?? root).transform;
        made.transform.localPosition = position;
        // Activity is set after parenting, so a node made inactive stays hidden even once root
        // wakes.
        made.SetActive(active);
        return made;
    }

    static TextMeshPro text(string name, GameObject parent)
    {
        // Unlike node, text needs an explicit parent and leaves its object active.
        GameObject made = new GameObject(name);
        made.transform.parent = parent.transform;
        return made.AddComponent<TextMeshPro>();
    }

    /// <summary>A button object; each target and message pair is one TWButton on it.</summary>
    TWButton button(string name, GameObject parent, params object[] targetsAndMessages)
    {
        GameObject made = node(name, parent);
        TWButton first = null;
        // The arguments must come in target object, message name pairs; each pair adds its own
        // TWButton to the one object.
        for (int i = 0; i < targetsAndMessages.Length; i += 2)
        {
            TWButton press = made.AddComponent<TWButton>();
            press.target = (GameObject)targetsAndMessages[i];
            press.message = (string)targetsAndMessages[i + 1];
            // Returns the first pair's TWButton as the button's reference; with no pairs none is
            // added and null is returned.
            first = first ?? press;
        }
        return first;
    }
}
