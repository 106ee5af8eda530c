/*
 * Pins the rules that play rests on, using tables written card by card through G.Start or G.Save,
 * so each card's place and facing is known. Some tests call isLegalMove and checkDragLegal
 * directly to check one rule at a time; others send input and read piles, prefs and screen text
 * for taps, deals, undo, saves, premium plays, records, scores and video pacing. They share the
 * static stubs and the prefs file handling of PlayTests, and run one at a time under the assembly
 * attribute there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The rules that play rests on, on exact tables.
public class RuleTests
{
    [Fact]
    public void LegalMovesForFoundationsColumnsAndTheCap()
    {
        Host host = G.Start("4", "f1: AD 2D 3D 4D 5D", "f2: AS", "t2: 2S", "t3: 2H", "t4: 6D 5D", "t5: " + G.Run(13, 1, 'C') + " " + G.Run(2, 7, 'C'), "b1: AH", "b2: 8H");
        // legal checks the bottom card of a pile, cards[0], against a target pile; the last flag
        // asks for a foundation move.
        Func<string, string, bool, bool> legal = (from, to, foundation) => host.scene.game.isLegalMove(host.pile(from).cards[0], host.pile(to), foundation);
        // An ace starts an empty foundation and 2S follows AS; 2H is off-suit for f2, and 2S
        // cannot start f3.
        Assert.True(legal("b1", "f3", true));
        Assert.True(legal("t2", "f2", true));
        Assert.False(legal("t3", "f2", true));
        Assert.False(legal("t2", "f3", true));
        // 6D would follow 5D in f1, but 5D still lies on it and the move is refused.
        Assert.False(legal("t4", "f1", true));
        Assert.True(legal("b1", "t3", false));
        // The tableau takes a card one above or one below its top in any suit, so AH on 2H and 8H
        // on 7C pass; 8H brings t5 from 19 to 20 cards.
        Assert.True(legal("b2", "t5", false));
        // 2S on 2H differs by zero and is refused, as is a pile onto itself.
        Assert.False(legal("t2", "t3", false));
        Assert.False(legal("t4", "t4", false));
        Assert.True(legal("t4", "t1", false));
        Assert.True(legal("t2", "t1", false));
        // 6D 5D fits 7C by value, but two cards take t5 from 19 to 21, past the cap of 20.
        Assert.False(legal("t4", "t5", false));
    }

    [Fact]
    public void TapPrefersHigherScoreAtEqualDistanceThenTheLastColumn()
    {
        Host host = G.Start("4", "t1: 9C", "t2: 8H", "t3: 7S", "t4: 8S", "t5: KD");
        // 7S could go on 8H in t2 or on 8S in t4, and goes to the same-suit 8S.
        host.Do("tap t3");
        host.Do("wait 0.5");
        Assert.Equal("8S 7S", G.Pile(host, "t4"));
        // 8H could go on 9C in t1 or on 7S in t4, both off-suit, and goes to t4.
        host.Do("tap t2");
        host.Do("wait 0.5");
        Assert.Equal("8S 7S 8H", G.Pile(host, "t4"));
        Assert.Equal("9C", G.Pile(host, "t1"));
    }

    [Fact]
    public void TapAfterADropPrefersTheColumnTheDropWentTo()
    {
        Host host = G.Start("4", "t1: 5H", "t2: 5C", "t3: 6S", "t4: KD", "t5: 4S");
        // 5H is dropped on 6S; 4S could then go on 5C in t2 or on 5H in t3, both off-suit, and
        // goes to t3, where the drop went.
        host.Do("drag t1 1 t3");
        host.Do("wait 0.5");
        host.Do("tap t5");
        host.Do("wait 0.5");
        Assert.Equal("6S 5H 4S", G.Pile(host, "t3"));
        Assert.Equal("5C", G.Pile(host, "t2"));
    }

    [Fact]
    public void DragLegalNeedsFaceUpOneSuitRunNotTravelling()
    {
        Host host = G.Start("4", "t1: #5S 4S 3S", "t2: 6H 5H 4D", "t3: 9C 7C", "t4: 2C 3C", "t5: KD QD JD");
        // lift checks the card at a 0-based index with the flag false, while tap and drag commands
        // count cards from 1.
        Func<string, int, bool> lift = (pile, n) => host.pile(pile).cards[n].checkDragLegal(false);
        // Face-down 5S cannot be lifted, while 4S 3S is a face-up one-suit run.
        Assert.False(lift("t1", 0));
        Assert.True(lift("t1", 1));
        // 6H and 5H carry 4D, a different suit; 9C carries 7C, two apart; 2C 3C shows that a run
        // may also rise.
        Assert.False(lift("t2", 0));
        Assert.False(lift("t2", 1));
        Assert.True(lift("t2", 2));
        Assert.False(lift("t3", 0));
        Assert.True(lift("t4", 0));
        Assert.True(lift("t5", 0));
        // With no wait, 2C and 3C are still moving onto 3S: the flag false refuses 3C and true
        // allows it.
        host.Do("tap t4 1");
        Assert.Equal("## 4S 3S 2C 3C", G.Pile(host, "t1"));
        Assert.False(lift("t1", 3));
        Assert.True(host.pile("t1").cards[3].checkDragLegal(true));
        // 4S now carries 3S 2C 3C, which breaks the suit.
        Assert.False(lift("t1", 1));
    }

    [Fact]
    public void DealHoldsEachSetOnceWithOnlyTheTopCardsFaceUp()
    {
        // One 1ex play is stored so that mode deals.
        Host host = G.Menu(() => ObscuredPrefs.SetInt("exSingleSuitCoins", 1));
        foreach (string mode in new[] { "3", "1ex" })
        {
            G.Play(host, mode);
            host.Do("wait 8");
            List<CardInfo> cards = host.scene.game.allCards;
            string suits = string.Join(" ", cards.GroupBy(c => c.suit).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Count()));
            // Suits are numbered in SHCDE order: mode 3 deals spades twice plus one heart and one
            // club set, 52 cards; 1ex deals five spade sets, 65 cards.
            Assert.Equal(mode == "3" ? "0:26 1:13 2:13" : "0:65", suits);
            // Every value appears count / 13 times in its suit: 26 / 13 = 2 and 65 / 13 = 5.
            Assert.All(cards.GroupBy(c => c.suit), g => Assert.All(g.GroupBy(c => c.value), v => Assert.Equal(g.Count() / 13, v.Count())));
            string faces = string.Join(" ", host.scene.game.tableau.Select(p => string.Concat(p.cards.Select(c => c.faceUp ? "u" : "d"))));
            // Only each column's top card is face up: 5 × 5 = 25 cards in mode 3, and 6 + 6 + 6 +
            // 5 + 5 = 28 in 1ex.
            Assert.Equal(mode == "3" ? "ddddu ddddu ddddu ddddu ddddu" : "dddddu dddddu dddddu ddddu ddddu", faces);
            Assert.All(host.pile("r").cards, c => Assert.False(c.faceUp));
            Assert.All(host.scene.game.boosters, b => Assert.True(b.cards[0].faceUp));
            G.Quit(host);
        }
    }

    [Fact]
    public void SaveRoundTripKeepsCardsUndoHistoryCountsAndSeed()
    {
        string[] piles = { "f1: AS 2S", "t1: #9H 5D", "t2: 6C", "b1: KH", "r: #3D #4D #5H #6H #7H" };
        // Saved with two undo entries, 3 undos and 2 moves; 9H stays face down under 5D.
        Host host = G.Play(G.Menu(() => G.Save("4", piles, "0:1:0:0:5,1:0:0:1:5", 3, 2)), "4");
        string[] before = ObscuredPrefs.GetString("saveFile_4").Split('|');
        Assert.Equal("## 5D", G.Pile(host, "t1"));
        Assert.Contains("| 2 moves", host.Show());
        G.Quit(host);
        string[] after = ObscuredPrefs.GetString("saveFile_4").Split('|');
        // Field 4 is the elapsed time, which play can change; cards, undo entries, both counts and
        // the seed in field 5 must come back as written.
        Assert.Equal(before.Take(4).Append(before[5]), after.Take(4).Append(after[5]));
        host.Do("exit");
        host = G.Play(G.Restart(G.path), "4");
        // After a relaunch the stored entries undo in turn: the first puts 2S back on t1 from f1,
        // the second puts AS back on t2.
        host.Do("click undo");
        host.Do("wait 0.5");
        Assert.Equal("## ## 2S", G.Pile(host, "t1"));
        Assert.Equal("AS", G.Pile(host, "f1"));
        host.Do("click undo");
        host.Do("wait 0.5");
        Assert.Equal("6C AS", G.Pile(host, "t2"));
        Assert.Empty(host.pile("f1").cards);
    }

    [Fact]
    public void UndoTakesTheWholeReinforcementDealBackFaceDown()
    {
        Host host = G.Start("4", "t1: KC", "t2: KD", "t3: KH", "t4: KS", "t5: QC", "r: #AS #2S #3S #4S #5S #6S #7S #8S #9S #10S");
        string table = G.Layout(host);
        // r is written AS … 10S, so the deal sends 10S to t1 through 6S to t5.
        host.Do("tap r");
        host.Do("wait 1");
        Assert.Equal("KC 10S", G.Pile(host, "t1"));
        host.Do("click undo");
        host.Do("wait 0.5");
        // Undo returns all five cards face down, leaving the table as saved, so the next deal
        // again gives t5 6S.
        Assert.Equal(table, G.Layout(host));
        host.Do("tap r");
        host.Do("wait 1");
        Assert.Equal("QC 6S", G.Pile(host, "t5"));
    }

    [Fact]
    public void PremiumPlaysRunOutAndPurchaseLiftsTheLimit()
    {
        // One 1ex play is stored, and the new deal spends it.
        Host host = G.Menu(() => ObscuredPrefs.SetInt("exSingleSuitCoins", 1));
        G.Play(host, "1ex");
        host.Do("wait 8");
        Assert.Equal(0, ObscuredPrefs.GetInt("exSingleSuitCoins", -1));
        host.Do("click menu");
        host.Do("wait 0.5");
        Assert.Contains("pause menu: no plays remaining [newgame disabled]", host.Show());
        string table = G.Layout(host);
        // With no plays left, new game is disabled and the table stays.
        host.Do("click newgame");
        host.Do("wait 8");
        Assert.Equal(table, G.Layout(host));
        host.Do("click quit");
        host.Do("wait 1");
        G.Play(host, "1ex");
        Assert.Equal(table, G.Layout(host));
        // Reopening the saved game costs no play, so no warning shows.
        Assert.DoesNotContain("no plays", host.Show());
        G.Quit(host);
        G.Buy(host);
        G.Play(host, "5");
        host.Do("wait 8");
        // After the purchase, mode 5 deals 65 cards with no plays stored, and the pause menu shows
        // no count.
        Assert.Equal(65, host.scene.game.allCards.Count);
        Assert.Equal(0, ObscuredPrefs.GetInt("fiveSuitCoins"));
        host.Do("click menu");
        host.Do("wait 0.5");
        Assert.DoesNotContain("remaining", host.Show());
        Assert.DoesNotContain("disabled", host.Show());
    }

    [Fact]
    public void CompletionRecordsAgainstStoredBests()
    {
        Host host = G.Menu(() =>
        {
            ObscuredPrefs.SetFloat("bestTime_5", 1000);
            ObscuredPrefs.SetInt("bestMoves_5", 10);
            ObscuredPrefs.SetInt("bestUndos_5", -3);
            ObscuredPrefs.SetInt("bestScore_5", 9000);
            ObscuredPrefs.SetInt("totalPlays_5", 4);
            ObscuredPrefs.SetInt("totalWins_5", 2);
            ObscuredPrefs.SetInt("fiveSuitCoins", 1);
        });
        // The win saves 20 moves and 2 undos; five kings tapped home make 25 moves.
        G.Win(host, "5", "SHCDE", 2, 20);
        string screen = host.Show();
        float time = ObscuredPrefs.GetFloat("bestTime_5");
        Assert.InRange(time, 1, 10);
        // The old best of 1000 s shows as 16:40, since 16 × 60 + 40 = 1000; the new time of a few
        // seconds replaces it.
        Assert.Contains("Old Best Time: \t\t16:40", screen);
        Assert.Contains("Moves: \t\t\t25", screen);
        Assert.Contains("Fewest Moves:\t\t10", screen);
        // A negative bestUndos holds the fewest undos as -count: 2 beats 3, so -3 becomes -2.
        Assert.Contains("New Fewest Undos!\t2", screen);
        // Score is 7200 - seconds - 2 × 25 moves - 10 × 2 undos, and 9000 stays the best.
        Assert.Contains("Score:\t\t\t\t" + (7200 - (int)time - 25 * 2 - 2 * 10), screen);
        Assert.Contains("Best Score:\t\t\t9000", screen);
        Assert.Contains("Win Rate:\t\t\t75% <b><size=80%><#5ba87d>(+9%)", screen);
        // The stored five-suit play is still there, since the saved game spends none.
        Assert.Contains("1 play remaining", screen);
        Assert.Equal(10, ObscuredPrefs.GetInt("bestMoves_5"));
        Assert.Equal(-2, ObscuredPrefs.GetInt("bestUndos_5"));
        Assert.Equal(9000, ObscuredPrefs.GetInt("bestScore_5"));
        for (int wins = 1; wins <= 2; wins++)
        {
            host.Do("click quit");
            host.Do("wait 1");
            // After undo-less wins the key counts those wins instead: 1, then 2.
            G.Win(host, "5", "SHCDE", 0, 20);
            Assert.Contains("Undo-less Wins:\t\t" + wins + "</color>", host.Show());
            Assert.Equal(wins, ObscuredPrefs.GetInt("bestUndos_5"));
        }
    }

    [Fact]
    public void VideoAdsWaitForMinLevelsOr120Seconds()
    {
        Host host = G.Menu();
        RemoteSettings.values["minLevels"] = 1;
        // Each call waits 11 s after the new game before returning whether a video came first.
        Func<bool> newGameShowsAd = () =>
        {
            host.Do("click menu");
            host.Do("wait 0.5");
            host.Do("click newgame");
            bool ad = host.Show().Contains(", ad");
            host.Do("wait 11");
            return ad;
        };
        G.Play(host, "1");
        Assert.DoesNotContain(", ad", host.Show());
        host.Do("wait 8");
        // With minLevels 1 the first new game after a played one shows a video and the next does
        // not; at 5 none shows until 121 s have passed, and then one does.
        Assert.True(newGameShowsAd());
        Assert.False(newGameShowsAd());
        RemoteSettings.values["minLevels"] = 5;
        Assert.False(newGameShowsAd());
        host.Do("wait 121");
        Assert.True(newGameShowsAd());
    }

    [Fact]
    public void VideoPacingResetSurvivesARestart()
    {
        // Two levels already counted bring a video before the first game.
        Host host = G.Menu(() => ObscuredPrefs.SetInt("levelsSinceLastAd", 2));
        G.Play(host, "1");
        Assert.Contains(", ad", host.Show());
        host.Do("wait 11");
        host.Do("exit");
        // The reset was stored, so after a relaunch no video comes before the next game.
        host = G.Play(G.Restart(G.path), "2");
        Assert.DoesNotContain(", ad", host.Show());
    }

    [Fact]
    public void InterstitialOnLeavingAWonGameAndPauseMenuAfterNone()
    {
        Host host = G.Menu(() =>
        {
            ObscuredPrefs.SetInt("totalPlays_4", 1);
            G.Save("2", new[] { "t1: 5S", "t2: 7H" });
        });
        RemoteSettings.values["minLevels"] = 0;
        G.Win(host, "4", "SHCD");
        host.Do("click quit");
        host.Do("wait 1");
        // With minLevels 0, leaving the first win still shows no video.
        Assert.DoesNotContain(", ad", host.Show());
        G.Play(host, "2");
        // The saved mode 2 game is left through a pause and quit.
        host.Do("pause");
        Assert.Contains("pause menu", host.Show());
        host.Do("wait 0.5");
        host.Do("click quit");
        host.Do("wait 1");
        // Leaving this second win shows a video lasting 4 s; with minLevels 1, leaving the third
        // win shows none.
        G.Win(host, "4", "SHCD");
        host.Do("click quit");
        Assert.Contains(", ad", host.Show());
        host.Do("wait 4");
        Assert.DoesNotContain(", ad", host.Show());
        RemoteSettings.values["minLevels"] = 1;
        G.Win(host, "4", "SHCD");
        host.Do("click quit");
        Assert.DoesNotContain(", ad", host.Show());
    }

    [Fact]
    public void BackKeyLeavesTheCompletionScreen()
    {
        Host host = G.Menu(() => ObscuredPrefs.SetInt("totalPlays_4", 1));
        G.Win(host, "4", "SHCD");
        // Back on the completion screen returns to the main menu.
        host.Do("back");
        host.Do("wait 1");
        Assert.Contains("on screen: main menu", host.Show());
    }

    [Fact]
    public void ReinforcementDealDoesNotOpenTheMoveTutorialEarly()
    {
        // Tutorials are not marked done; the deal takes the saved 41 moves to 42 and must not open
        // tutorial 3, which a tap move from 44 does in TutorialsInPlay.
        Host host = G.Play(G.Menu(() => G.Save("4", new[] { "t1: KC", "t2: KD", "t3: KH", "t4: KS", "t5: QC", "r: #AS #2S #3S #4S #5S" }, moves: 41), false), "4");
        host.Do("tap r");
        host.Do("wait 1");
        Assert.Contains("| 42 moves", host.Show());
        Assert.DoesNotContain("tutorial 3", host.Show());
    }

    [Fact]
    public void MistypedLinesAnswerTheUsageAndLeaveTheGame()
    {
        Host host = G.Start("1", "t1: 5S", "t2: 6S");
        string screen = host.Show();
        // Missing or non-number arguments and a pile past t5 each get the usage reply, and the
        // screen is unchanged.
        foreach (string line in new[] { "click", "wait", "wait x", "send sound", "send sound Set abc", "drag t1 x t2", "drag t1 1", "tap t9", "tap t1 x" })
        {
            Assert.Equal("unknown command; " + Host.help, host.Do(line));
        }
        Assert.Equal(screen, host.Show());
    }
}
