using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

// Starts the game as a player meets it, and writes exact tables in the save format.
public static class G
{
    public static string path;
    public static readonly string[] Values = { "?", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
    static readonly string[] tutorials = { "20", "Empty", "Multi", "Quit", "OneSuit", "TapOrDrag" };

    public static string NewPath()
    {
        UnityEngine.Debug.echo = false;
        path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        return path;
    }

    /// <summary>Launched once on a fresh prefs file, prefs set, quit; launched again at the main menu.</summary>
    public static Host Menu(Action prefs = null, bool tutorialsDone = true)
    {
        Host host = new Host(NewPath());
        ObscuredPrefs.SetBool("doneTut_Main", true);
        foreach (string key in tutorialsDone ? tutorials : new string[0])
        {
            ObscuredPrefs.SetBool("doneTut_" + key, true);
        }
        prefs?.Invoke();
        host.Do("exit");
        return Restart(path);
    }

    public static Host Restart(string prefsPath)
    {
        Host host = new Host(prefsPath);
        host.Do("wait 0.1");
        return host;
    }

    /// <summary>The main menu's button of mode; a saved game of it comes back.</summary>
    public static Host Play(Host host, string mode)
    {
        host.Do("click " + (mode == "1ex" ? "1suitex" : mode + "suit"));
        host.Do("wait 0.5");
        return host;
    }

    public static Host Start(string mode, params string[] piles)
    {
        return Play(Menu(() => Save(mode, piles)), mode);
    }

    public static void Quit(Host host)
    {
        host.Do("click menu");
        host.Do("wait 0.5");
        host.Do("click quit");
        host.Do("wait 1");
    }

    public static void Buy(Host host)
    {
        Prime31.StoreKitManager.setPurchased("premium");
        host.scene.ads.reInitShowAds();
    }

    /// <summary>
    /// Stores a table as the save of mode: piles like "t1: #9S KS QS" (# face down), card ids in
    /// order of writing; then the undo entries, undos, moves, time 0 and seed.
    /// </summary>
    public static void Save(string mode, string[] piles, string undos = "", int numUndos = 0, int moves = 0)
    {
        List<string> cards = new List<string>();
        foreach (string pile in piles)
        {
            string[] words = pile.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            int hand = words[0][0] == 't' ? 0 : words[0][0] == 'f' ? 5 : words[0][0] == 'b' ? 10 : 12;
            hand += words[0].Length > 1 ? words[0][1] - '1' : 0;
            foreach (string word in words.Skip(1))
            {
                string card = word.TrimStart('#');
                int value = Array.IndexOf(Values, card.Substring(0, card.Length - 1));
                int suit = "SHCDE".IndexOf(card[card.Length - 1]);
                cards.Add(cards.Count + ":" + suit + ":" + value + ":" + (word[0] == '#' ? 0 : 1) + ":" + (hand < 10 ? 1 : 0) + ":" + hand);
            }
        }
        ObscuredPrefs.SetString("saveFile_" + mode, string.Join(",", cards) + "|" + undos + "|" + numUndos + "|" + moves + "|0|7");
    }

    /// <summary>Cards from value from to value to, of one suit, face up.</summary>
    public static string Run(int from, int to, char suit)
    {
        int step = from <= to ? 1 : -1;
        List<string> cards = new List<string>();
        for (int v = from; v != to + step; v += step)
        {
            cards.Add(Values[v] + suit);
        }
        return string.Join(" ", cards);
    }

    /// <summary>A pile as the screen shows it.</summary>
    public static string Pile(Host host, string label)
    {
        return string.Join(" ", host.pile(label).cards.Select(Host.name));
    }

    /// <summary>Every pile, face-down cards included (#).</summary>
    public static string Layout(Host host)
    {
        return string.Join("|", host.scene.game.allHands.Select(h => string.Join(" ", h.cards.Select(c => (c.faceUp ? "" : "#") + Values[c.value] + "SHCDE"[c.suit]))));
    }

    /// <summary>Saves a table one king short of a win per foundation, starts mode and taps the kings home.</summary>
    public static void Win(Host host, string mode, string suits, int undos = 0, int moves = 10)
    {
        List<string> piles = new List<string>();
        for (int i = 0; i < suits.Length; i++)
        {
            piles.Add("f" + (i + 1) + ": " + Run(1, 12, suits[i]));
            piles.Add("t" + (i + 1) + ": K" + suits[i]);
        }
        Save(mode, piles.ToArray(), "", undos, moves);
        Play(host, mode);
        for (int i = 1; i <= suits.Length; i++)
        {
            host.Do("tap t" + i);
            host.Do("wait 0.5");
        }
        host.Do("wait 8");
    }
}
