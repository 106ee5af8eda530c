/*
 * Plays the game end to end as a player would, sending Host commands such as click, tap, drag,
 * wait, pause, back and exit, then checking the screen text, the live scene and the stored
 * ObscuredPrefs values. Most tests get their start state from G.Menu, which writes prefs during a
 * throwaway launch and relaunches at the main menu, or from G.Start, which also saves an exact
 * table and opens it. A wait advances the game clock, so each animation, video or timer is given
 * one before its result is read. Social, RemoteSettings, CloudKeyValueStore and the counters read
 * through type names are static and shared by all tests, and the assembly attribute below runs the
 * tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game lets a player do, through the game as the example joins it.
public class PlayTests
{
    [Fact]
    public void LaunchOpensTutorialThenMainMenu()
    {
        string path = G.NewPath();
        Host host = new Host(path);
        // A fresh file has no doneTut_Main, the key G.Menu sets before its relaunch, and here
        // launch opens tutorial 9 with an example table.
        Assert.Contains("tutorial 9", host.Show());
        host.Do("click ok");
        host.Do("wait 7");
        string screen = host.Show();
        Assert.DoesNotContain("tutorial 9", screen);
        // After OK and 7 s the example table is dealt: boosters AS and KS, and 25 cards in
        // reinforcements.
        Assert.Contains("b1: AS   b2: KS", screen);
        Assert.Contains("r: 25 cards   d: 0 cards", screen);
        // Exit then Restart on the same file shows the main menu, so finishing the tutorial was
        // written to the prefs file.
        host.Do("exit");
        host = G.Restart(path);
        Assert.Contains("on screen: main menu", host.Show());
    }

    [Fact]
    public void NewGameInEachMode()
    {
        Host host = G.Menu();
        // Buying first lets both premium modes deal without stored plays; each mode is left with
        // G.Quit so that the next mode button is on screen.
        G.Buy(host);
        foreach (string mode in new[] { "1", "2", "3", "4", "5", "1ex" })
        {
            // Only 5 and 1ex count as five: they deal 5 × 13 = 65 cards as 28 in the tableau + 35
            // in reinforcements + 2 boosters, against 25 + 25 + 2 = 52 in modes 1 to 4.
            bool five = mode.Length > 1 || mode == "5";
            G.Play(host, mode);
            host.Do("wait 8");
            string screen = host.Show();
            Assert.Equal(five, screen.Contains("f5:"));
            Assert.Contains(five ? "r: 35 cards   d: 0 cards" : "r: 25 cards   d: 0 cards", screen);
            Assert.Equal(five ? 28 : 25, host.scene.game.tableau.Sum(p => p.cards.Count));
            Assert.Equal(2, host.scene.game.boosters.Sum(p => p.cards.Count));
            G.Quit(host);
        }
    }

    [Fact]
    public void PremiumPlaysAreSpentAndRunOut()
    {
        // Three five-suit plays are stored and 1ex has none; a new deal spends one play of its own
        // mode.
        Host host = G.Menu(() => ObscuredPrefs.SetInt("fiveSuitCoins", 3));
        G.Play(host, "5");
        host.Do("wait 8");
        Assert.Equal(65, host.scene.game.allCards.Count);
        Assert.Equal(2, ObscuredPrefs.GetInt("fiveSuitCoins"));
        host.Do("click menu");
        host.Do("wait 0.5");
        Assert.Contains("pause menu: 2 plays remaining", host.Show());
        Assert.DoesNotContain("disabled", host.Show());
        host.Do("click quit");
        host.Do("wait 1");
        G.Play(host, "1ex");
        host.Do("wait 8");
        Assert.Contains("no plays", host.Show());
        Assert.Empty(host.scene.game.allCards);
        // The default -1 would come back for a missing key, so reading 0 shows the count was
        // written as 0.
        Assert.Equal(0, ObscuredPrefs.GetInt("exSingleSuitCoins", -1));
    }

    [Fact]
    public void TapToFoundationOrColumnAndTapReinforcements()
    {
        Host host = G.Start("4", "f1: AS", "t1: #9D 2S", "t2: 6H", "t3: 5C", "t4: 8D", "t5: QC", "r: #KS #QS #JS #10S #9S");
        // The tap sends 2S from t1 to f1 (AS 2S) and turns 9D up; the tap on t3 puts 5C on 6H in
        // t2, leaving t3 empty.
        host.Do("tap t1");
        host.Do("wait 0.5");
        host.Do("tap t3");
        host.Do("wait 0.5");
        Assert.Equal("AS 2S", G.Pile(host, "f1"));
        Assert.Equal("9D", G.Pile(host, "t1"));
        Assert.Equal("6H 5C", G.Pile(host, "t2"));
        host.Do("tap r");
        host.Do("wait 1");
        // r is written #KS … #9S, and the deal gives 9S to t1 through KS to t5, so the last
        // written card reaches the first column; empty t3 takes one too.
        string[] expected = { "9D 9S", "6H 5C 10S", "JS", "8D QS", "QC KS" };
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(expected[i], G.Pile(host, "t" + (i + 1)));
        }
        Assert.Contains("r: 0 cards", host.Show());
        // Two taps and the one deal count 3 moves.
        Assert.Contains("| 3 moves", host.Show());
    }

    [Fact]
    public void DragRunAndTheTwentyCardCap()
    {
        Host host = G.Start("4", "t1: #9S 7H 6H 5H", "t2: 8C", "t3: 4D 3S", "t4: 5S", "t5: " + G.Run(13, 1, 'S') + " " + G.Run(2, 7, 'D'));
        // drag takes pile, 1-based card position and target: card 2 of t1 is 7H, so 7H 6H 5H goes
        // onto 8C.
        host.Do("drag t1 2 t2");
        host.Do("wait 0.5");
        Assert.Equal("8C 7H 6H 5H", G.Pile(host, "t2"));
        Assert.Equal("9S", G.Pile(host, "t1"));
        // 4D 3S mixes suits, so the drag is refused and t3 stays as it was.
        host.Do("drag t3 1 t4");
        host.Do("wait 0.5");
        Assert.Equal("4D 3S", G.Pile(host, "t3"));
        // t5 holds 13 + 6 = 19 cards; 6H 5H would make 21, over the cap of 20, which shows at
        // once; after 1.5 s the cards are back on t2 and the warning is gone.
        host.Do("drag t2 3 t5");
        Assert.Contains("full: tableau 5 21/20", host.Show());
        host.Do("wait 1.5");
        Assert.Equal(19, host.pile("t5").cards.Count);
        Assert.Equal("8C 7H 6H 5H", G.Pile(host, "t2"));
        Assert.DoesNotContain("full:", host.Show());
    }

    [Fact]
    public void UndoOnePerTenthOfASecondTurnsRevealedCardBack()
    {
        Host host = G.Start("4", "t1: #9S 5H", "t2: 6C", "t3: 4D", "t4: KC", "t5: KD");
        // 5H goes onto 6C, turning 9S up; then 4D goes onto 5H.
        host.Do("tap t1");
        host.Do("wait 0.5");
        host.Do("tap t3");
        host.Do("wait 0.5");
        Assert.Equal("6C 5H 4D", G.Pile(host, "t2"));
        Assert.Equal("9S", G.Pile(host, "t1"));
        host.Do("click undo");
        // Two clicks with no wait between them undo only one move: 4D is back on t3 while 5H stays
        // on 6C.
        host.Do("click undo");
        host.Do("wait 0.5");
        Assert.Equal("6C 5H", G.Pile(host, "t2"));
        Assert.Equal("4D", G.Pile(host, "t3"));
        host.Do("click undo");
        host.Do("wait 0.5");
        // The third undo returns 5H to t1 and turns 9S face down again.
        Assert.Equal("## 5H", G.Pile(host, "t1"));
        Assert.Equal("6C", G.Pile(host, "t2"));
    }

    [Fact]
    public void HintsOneAfterAnotherThenPulseThenEnd()
    {
        Host host = G.Start("4", "f1: AS", "t1: 2S", "t2: 3H", "t3: 9C", "t4: QD", "t5: QC", "r: #2D #3D #4D #5D #6D");
        host.Do("click hint");
        List<string> hints = new List<string>();
        // Lines are sampled every 0.25 s for 6 s, and a line is kept only when it differs from the
        // one before, giving the order in which hints appear.
        for (int i = 0; i < 24; i++)
        {
            string hint = host.Show().Split('\n').FirstOrDefault(l => l.StartsWith("hint: "));
            if (hint != null && (hints.Count == 0 || hints[hints.Count - 1] != hint.Trim()))
            {
                hints.Add(hint.Trim());
            }
            host.Do("wait 0.25");
        }
        // After the two moves of 2S and the one of 3H, the face-down reinforcements pulse, then
        // the overlay closes.
        Assert.Equal(new[] { "hint: 2S from tableau 1 to foundation 1", "hint: 2S from tableau 1 to tableau 2", "hint: 3H from tableau 2 to tableau 1", "hint: ## from reinforcements pulses" }, hints);
        Assert.DoesNotContain("hint overlay", host.Show());

        // This table has no move and no reinforcements; with tutorials not marked done, hint opens
        // tutorial 10 and no overlay.
        host = G.Play(G.Menu(() => G.Save("4", new[] { "t1: 5S", "t2: 9H", "t3: KC", "t4: 2D", "t5: JD" }), false), "4");
        host.Do("click hint");
        host.Do("wait 1");
        Assert.DoesNotContain("hint overlay", host.Show());
        Assert.Contains("tutorial 10", host.Show());
    }

    [Fact]
    public void ClockModes()
    {
        // Mode 0 ends the line after the move count; mode 1 shows the elapsed time, 01:0x after 65
        // s; mode 2 shows hours and minutes followed by one more word.
        string[] expected = { "clock: 1 move\n", @"clock: 01:0\d \| 1 move", @"clock: \d{1,2}:\d\d \S+ \| 1 move" };
        for (int mode = 0; mode < 3; mode++)
        {
            Host host = G.Menu(() =>
            {
                // G.Menu runs this lambda at once, so it reads the current loop value of mode.
                ObscuredPrefs.SetInt("clockMode", mode);
                G.Save("1", new[] { "t1: 5S", "t2: 6S" });
            });
            G.Play(host, "1");
            host.Do("tap t1");
            host.Do("wait 65");
            Assert.Matches(expected[mode], host.Show());
        }
    }

    [Fact]
    public void PauseMenuResumeAndBackKey()
    {
        Host host = G.Menu();
        // At the main menu a pause and resume opens nothing; in a game the same pair opens the
        // pause menu.
        host.Do("pause");
        host.Do("resume");
        Assert.DoesNotContain("pause menu", host.Show());
        G.Play(host, "1");
        host.Do("wait 8");
        host.Do("pause");
        host.Do("resume");
        host.Do("wait 0.5");
        Assert.Contains("pause menu", host.Show());
        host.Do("click resume");
        host.Do("wait 0.5");
        Assert.DoesNotContain("pause menu", host.Show());
        host.Do("click menu");
        host.Do("wait 0.5");
        Assert.Contains("pause menu", host.Show());
        // Back closes the open pause menu, and a second back opens it again.
        host.Do("back");
        host.Do("wait 0.5");
        Assert.DoesNotContain("pause menu", host.Show());
        host.Do("back");
        host.Do("wait 0.5");
        Assert.Contains("pause menu", host.Show());
    }

    [Fact]
    public void RestartSameDealOrNewDeal()
    {
        Host host = G.Menu();
        G.Play(host, "1");
        host.Do("wait 8");
        string deal = G.Layout(host);
        host.Do("tap r");
        host.Do("wait 1");
        host.Do("click menu");
        host.Do("wait 0.5");
        // Redeal brings back the very same layout and adds no play, so totalPlays_1 stays 1.
        host.Do("click redeal");
        host.Do("wait 8");
        Assert.Equal(deal, G.Layout(host));
        Assert.Contains("| 1 move", host.Show());
        Assert.Equal(1, ObscuredPrefs.GetInt("totalPlays_1"));
        host.Do("click menu");
        host.Do("wait 0.5");
        // New game deals a different layout, starts at 0 moves and counts a second play.
        host.Do("click newgame");
        host.Do("wait 8");
        Assert.NotEqual(deal, G.Layout(host));
        Assert.Contains("| 0 moves", host.Show());
        Assert.Equal(2, ObscuredPrefs.GetInt("totalPlays_1"));
    }

    [Fact]
    public void QuitToMainMenuSaves()
    {
        Host host = G.Menu();
        G.Play(host, "2");
        host.Do("wait 8");
        host.Do("tap r");
        host.Do("wait 1");
        G.Quit(host);
        Assert.Contains("on screen: main menu", host.Show());
        Assert.Empty(host.scene.game.allCards);
        // Fields follow G.Save's order of cards, undo entries, undos, moves, time and seed: 52
        // cards, five undo entries after the one deal of five cards, and 1 move.
        string[] save = ObscuredPrefs.GetString("saveFile_2").Split('|');
        Assert.Equal(52, save[0].Split(',').Length);
        Assert.Equal(5, save[1].Split(',').Length);
        Assert.Equal("1", save[3]);
        // Quitting before the 8 s deal ends still lands on the main menu with no cards left.
        G.Play(host, "3");
        G.Quit(host);
        host.Do("wait 8");
        Assert.Contains("on screen: main menu", host.Show());
        Assert.Empty(host.scene.game.allCards);
    }

    [Fact]
    public void GameLeftByPauseComesBackAfterRestart()
    {
        Host host = G.Menu();
        G.Play(host, "3");
        host.Do("wait 8");
        host.Do("tap r");
        host.Do("wait 3");
        string table = G.Layout(host);
        // No exit runs before the relaunch, so the file it reads was written when the game was
        // paused.
        host.Do("pause");
        host = G.Play(G.Restart(G.path), "3");
        Assert.Equal(table, G.Layout(host));
        Assert.Contains("clock: 00:03 | 1 move", host.Show());
        // Undo after the relaunch takes the deal back, so r again holds 25 cards.
        host.Do("click undo");
        host.Do("wait 0.5");
        Assert.Contains("r: 25 cards", host.Show());
    }

    [Fact]
    public void WinShowsResultsStoresRecordsAndAsksReviewOnSecondWin()
    {
        Host host = G.Menu(() => ObscuredPrefs.SetInt("totalPlays_4", 2));
        // G.Win stores 10 moves and four kings are tapped home, so 10 + 4 = 14 moves; 1 win over
        // the 2 stored plays gives 50%.
        G.Win(host, "4", "SHCD");
        string screen = host.Show();
        Assert.Contains("You Won 4-Suit!", screen);
        Assert.Contains("Your first win!", screen);
        Assert.Contains("New Fewest Moves!\t14", screen);
        Assert.Contains("Win Rate:\t\t\t50%", screen);
        Assert.DoesNotContain("Total Wins:\t\t\t0", screen);
        Assert.Equal(1, ObscuredPrefs.GetInt("totalWins_4"));
        Assert.Equal(14, ObscuredPrefs.GetInt("bestMoves_4"));
        Assert.True(ObscuredPrefs.GetBool("achievement_4S_1GAME"));
        Assert.Equal(100, Social.reportedProgress["4S_1GAME"]);
        Assert.Equal(14, Social.reportedScores["bestMoves_4"]);
        Assert.Equal("1", CloudKeyValueStore.values["totalWins_4"]);
        // After the win the foundations are emptied and cards fall below y = -15.
        Assert.All(host.scene.game.foundations, f => Assert.Empty(f.cards));
        Assert.Contains(host.scene.game.allCards, c => c.transform.position.y < -15);
        // The first win asks for no review; the second win asks once.
        Assert.Equal(0, Prime31.EtceteraAndroid.reviewPrompts);
        host.Do("click quit");
        host.Do("wait 1");
        G.Win(host, "4", "SHCD");
        Assert.Equal(2, ObscuredPrefs.GetInt("totalWins_4"));
        Assert.Equal(1, Prime31.EtceteraAndroid.reviewPrompts);
    }

    [Fact]
    public void ShareRecordsWithCaptions()
    {
        Host host = G.Menu(() => ObscuredPrefs.SetInt("totalPlays_2", 1));
        G.Win(host, "2", "SHSH");
        string[] buttons = { "sharetime", "sharemoves", "shareundos", "sharescore" };
        // The score follows the rule checked in CompletionRecordsAgainstStoredBests: 7200 -
        // seconds - 2 × 14 moves - 10 × 0 undos = 7172 minus a few seconds, hence 71xx.
        string[] captions = { @"^I cleared Two Suit in 00:0\d!$", "^I cleared Two Suit in 14 moves!$", "^I cleared Two Suit without undos 1 times!$", @"^I scored 71\d\d points in Two Suit!$" };
        for (int i = 0; i < 4; i++)
        {
            host.Do("click " + buttons[i]);
            host.Do("wait 0.1");
            Assert.Matches(captions[i], ShareSheet.lastCaption);
        }
        Assert.EndsWith("share.png", ShareSheet.lastImage);
    }

    [Fact]
    public void TableWinAchievement()
    {
        Host host = G.Start("4", "t1: " + G.Run(13, 2, 'S'), "t2: " + G.Run(13, 1, 'H'), "t3: " + G.Run(13, 1, 'C'), "t4: " + G.Run(13, 1, 'D'), "t5: AS");
        Assert.False(ObscuredPrefs.GetBool("achievement_4S_Table"));
        // AS completes the spade run in t1, so each of t1 to t4 then holds K down to A of one
        // suit; the achievement is set at the drop, before any wait.
        host.Do("drag t5 1 t1");
        Assert.True(ObscuredPrefs.GetBool("achievement_4S_Table"));
        Assert.Equal(100, Social.reportedProgress["4S_Table"]);
    }

    [Fact]
    public void TutorialsInPlay()
    {
        Host host = G.Menu(() =>
        {
            // t5 holds 13 + 7 = 20 cards, the cap, so the later drag onto it would make 21.
            G.Save("4", new[] { "t1: #2C 7C", "t2: 8H", "t3: 4S", "t4: 5D", "t5: " + G.Run(13, 1, 'S') + " " + G.Run(2, 8, 'H') }, moves: 44);
            G.Save("3", new[] { "t1: 5S", "t2: 6H", "t3: KC", "t4: KD", "t5: KH" }, moves: 59);
        }, false);
        // step sends one input, expects the tutorial half a second later and checks that OK closes
        // it.
        Action<string, string> step = (input, tutorial) =>
        {
            host.Do(input);
            host.Do("wait 0.5");
            Assert.Contains(tutorial, host.Show());
            host.Do("click ok");
            host.Do("wait 0.1");
            Assert.DoesNotContain(tutorial, host.Show());
        };
        step("click 2suit", "tutorial 8");
        host.Do("wait 8");
        G.Quit(host);
        G.Play(host, "4");
        // The tap puts 7C on 8H in t2, making 45 moves, so card 2 of t2 is 7C for the drag after
        // it.
        step("tap t1", "tutorial 3");
        step("tap t3", "tutorial 7");
        step("drag t2 2 t5", "tutorial 6");
        G.Quit(host);
        G.Play(host, "3");
        step("tap t1", "tutorial 11");
    }

    [Fact]
    public void VideoBetweenGamesTestSuiteAndPurchase()
    {
        Host host = G.Menu();
        // minLevels 0 lets a video play before this first game; the table is empty while it runs
        // and all 52 cards are dealt after it.
        RemoteSettings.values["minLevels"] = 0;
        G.Play(host, "1");
        Assert.Contains(", ad", host.Show());
        Assert.Contains("(paused)", host.Show());
        host.Do("wait 2");
        Assert.Empty(host.scene.game.allCards);
        host.Do("wait 9");
        Assert.Equal(52, host.scene.game.allCards.Count);
        Assert.DoesNotContain(", ad", host.Show());
        // The watched video adds one stamp.
        Assert.Equal(1, ObscuredPrefs.GetInt("rewardStamps"));
        for (int i = 1; i <= 20; i++)
        {
            host.Do("click version");
            // Integer division: clicks 1 to 9 give 0, 10 to 19 give 1 and 20 gives 2, so the test
            // suite opens on every tenth click.
            Assert.Equal(i / 10, Heyzap.HeyzapAds.testSuiteShown);
        }
        G.Quit(host);
        G.Play(host, "5");
        host.Do("click watchvideo");
        // Mode 5 has no plays; the offered video runs 4 s.
        Assert.Contains("no plays, ad", host.Show());
        host.Do("wait 4");
        Assert.DoesNotContain(", ad", host.Show());
        G.Buy(host);
        host.Do("click menu");
        host.Do("wait 0.5");
        host.Do("click newgame");
        Assert.DoesNotContain(", ad", host.Show());
        host.Do("wait 9");
        Assert.Equal(65, host.scene.game.allCards.Count);
        // After buying, new game shows no video and adds no stamp.
        Assert.Equal(1, ObscuredPrefs.GetInt("rewardStamps"));
    }

    [Fact]
    public void FullRewardsCardGivesPremiumPlays()
    {
        Host host = G.Menu(() => ObscuredPrefs.SetInt("rewardStamps", 4));
        RemoteSettings.values["minLevels"] = 0;
        G.Play(host, "1");
        host.Do("wait 11");
        // The fifth stamp fills the card: the count resets to 0 and 1ex gets one play.
        Assert.Equal(0, ObscuredPrefs.GetInt("rewardStamps"));
        Assert.Equal(1, ObscuredPrefs.GetInt("exSingleSuitCoins"));
        G.Quit(host);
        G.Play(host, "5");
        host.Do("wait 12");
        Assert.Equal(65, host.scene.game.allCards.Count);
        // Mode 5 deals 65 cards and ends at 0 plays, so the card also gave one five-suit play, now
        // spent.
        Assert.Equal(0, ObscuredPrefs.GetInt("fiveSuitCoins"));
    }

    [Fact]
    public void SoundSliderMutesAtZeroElseRemaps()
    {
        Host host = G.Menu();
        string[] slider = { "0.5", "0.01", "1", "0" };
        // Above 0 the volume is 0.1 + 0.9 × slider: 0.5 gives 0.55, 0.01 gives 0.109 and 1 gives
        // 1; 0 mutes.
        string[] volume = { "0.55", "0.109", "1", "0" };
        for (int i = 0; i < 4; i++)
        {
            host.Do("send sound Set " + slider[i]);
            Assert.Contains("sound: volume " + volume[i] + ", tap played at " + volume[i] + "\n", host.Show());
        }
    }

    [Fact]
    public void BackgroundTilesWrapsAndKeepsDayAndNight()
    {
        Host host = G.Menu(() => ObscuredPrefs.SetInt("bgPattern", 9));
        Func<string> background = () => host.Show().Split('\n').Single(l => l.StartsWith("background: "));
        string tiles = background().Split(", ")[1];
        // The tile count, over 100, stays the same through every change below.
        Assert.True(int.Parse(tiles.Split(' ')[0]) > 100);
        Assert.Equal("background: pattern 09, " + tiles + ", day mode", background());
        host.Do("click nextpattern");
        // Next from 09 wraps to 01, and previous wraps back to 09.
        Assert.Equal("background: pattern 01, " + tiles + ", day mode", background());
        host.Do("click prevpattern");
        Assert.Equal("background: pattern 09, " + tiles + ", day mode", background());
        host.Do("send background setNightMode true");
        // Night mode keeps its own pattern, 02 here, and inverts the material; next moves it to
        // 03, day mode returns to 09, and night comes back at 03.
        Assert.Equal("background: pattern 02, " + tiles + ", night mode, material inverted", background());
        host.Do("click nextpattern");
        host.Do("send background setNightMode false");
        Assert.Equal("background: pattern 09, " + tiles + ", day mode", background());
        host.Do("send background setNightMode true");
        Assert.Equal("background: pattern 03, " + tiles + ", night mode, material inverted", background());
    }

    [Fact]
    public void UpdateNotesOncePerVersion()
    {
        string path = G.NewPath();
        Host host = new Host(path);
        string screen = host.Show();
        Assert.Contains("tutorial 9", screen);
        // A fresh file shows the first tutorial and no update notes.
        Assert.DoesNotContain("update notes", screen);
        ObscuredPrefs.SetBool("doneTut_Main", true);
        // With update_latest at 4 the relaunch shows the notes and raises it to 5, and the last
        // relaunch then shows none.
        ObscuredPrefs.SetInt("update_latest", 4);
        host.Do("exit");
        host = G.Restart(path);
        Assert.Contains("notes: What's new", host.Show());
        Assert.Equal(5, ObscuredPrefs.GetInt("update_latest"));
        host.Do("click review");
        // Review opens the store page once.
        Assert.Equal(1, Prime31.EtceteraAndroid.reviewPagesOpened);
        host.Do("click close");
        Assert.DoesNotContain("notes:", host.Show());
        host.Do("exit");
        host = G.Restart(path);
        Assert.DoesNotContain("notes:", host.Show());
    }
}
