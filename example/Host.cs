// The host's part: runs the scene's frames and turns typed commands into what a player does
// (taps, drags, button presses, the back key, going to the background) and the screen into text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Owns the Scene it builds and drives it through Engine; every command that acts on the game is
/// followed by one frame, so the game reacts before the next command is read.
/// </summary>
public class Host
{
    /// <summary>
    /// One step of 1/30 s, about 33 ms; it is also passed to Engine.Run as the step size for wait.
    /// </summary>
    public const float frame = 1f / 30f;
    public Scene scene;

    /// <summary>
    /// Printed once at start by Program, and as the reply to help or to any rejected command.
    /// </summary>
    public const string help = "commands: show | click BUTTON | tap PILE [N] | drag PILE N TO | send OBJECT METHOD [ARG] | wait SECONDS | pause | resume | back | exit\n" +
        "piles: t1-t5 tableau, f1-f5 foundations, b1 b2 boosters, r reinforcements, d deal pile; N counts from the bottom card (1), the top card when left out";

    /// <summary>Starts the game with PlayerPrefs kept in prefsFile, and runs its first frame.</summary>
    public Host(string prefsFile)
    {
        Engine.Reset(prefsFile);
        scene = new Scene();
        // Runs one frame at once, so the scene has been through its first frame before the first
        // command arrives.
        Engine.Step(frame);
    }

    UpDownManager game
    {
        get { return scene.game; }
    }

    /// <summary>Carries out one command line and returns what it prints; null ends the program.</summary>
    public string Do(string line)
    {
        // Splitting on spaces with empty entries dropped makes runs of spaces act as one; a blank
        // line gives no words and no output.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        // valid checks only the words each command needs, and extra words after them are ignored;
        // an unknown first word passes here and is caught by the switch's default.
        if (!valid(words))
        {
            return "unknown command; " + help;
        }
        string result = string.Empty;
        switch (words[0])
        {
            case "show":
                return Show();
            case "help":
                return help;
            case "exit":
                Engine.Quit();
                return null;
            case "wait":
                // valid has already checked the seconds as a finite invariant-culture number, so
                // this parse can't fail; wait runs its own frames and returns before the single
                // step below.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), frame);
                return string.Empty;
            case "pause":
                Engine.SendPause(true);
                break;
            case "resume":
                Engine.SendPause(false);
                break;
            case "back":
                Engine.PressKey(KeyCode.Escape);
                break;
            case "click":
                result = click(words[1]);
                break;
            case "tap":
                // Without a position, 0 is passed, which card reads as the top card.
                result = tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                break;
            case "drag":
                result = drag(words[1], int.Parse(words[2]), words[3]);
                break;
            case "send":
                result = send(words[1], words[2], words.Length > 3 ? words[3] : null);
                break;
            default:
                return "unknown command; " + help;
        }
        // Commands that act on the game get one frame here so what they sent takes effect; the
        // text returned was formed before this frame ran.
        Engine.Step(frame);
        return result;
    }

    /// <summary>
    /// The order matters: a label's index here is its index in allHands, so t1-t5 are 0-4, f1-f5
    /// are 5-9, b1 and b2 are 10 and 11, r is 12 and d is 13.
    /// </summary>
    static readonly string[] pileLabels = { "t1", "t2", "t3", "t4", "t5", "f1", "f2", "f3", "f4", "f5", "b1", "b2", "r", "d" };

    // The words a command needs: a button, a number of seconds, piles and card numbers, a method
    // and an argument that is true, false or a number.
    static bool valid(string[] words)
    {
        int position;
        float number;
        bool flag;
        switch (words[0])
        {
            case "click":
                return words.Length > 1;
            case "wait":
                return words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number) && float.IsFinite(number);
            case "tap":
                // The tap position is optional but must be an integer when given; any integer
                // passes, and out-of-range ones select the top card later.
                return words.Length > 1 && pileLabels.Contains(words[1]) && (words.Length == 2 || int.TryParse(words[2], out position));
            case "drag":
                return words.Length > 3 && pileLabels.Contains(words[1]) && int.TryParse(words[2], out position) && pileLabels.Contains(words[3]);
            case "send":
                // The argument is tried as a bool first, then as an invariant-culture float, the
                // same order send uses, so "true" goes out as a bool and "1" as the float 1.
                return words.Length == 3 || words.Length > 3 && (bool.TryParse(words[3], out flag) || float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out number));
        }
        return true;
    }

    string click(string name)
    {
        // Only active objects that carry a TWButton count, so same-named buttons on hidden panels
        // (quit and newgame appear on several) are not matched; the first match in Engine.Objects
        // wins.
        GameObject button = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name && o.GetComponent<TWButton>() != null);
        if (button == null)
        {
            return "no button '" + name + "' on screen";
        }
        // SendMessage reaches every component on the object, so each TWButton on a button built
        // with several target and message pairs receives it.
        button.SendMessage("OnMouseUpAsButton");
        return string.Empty;
    }

    // The labels follow the game's own order of allHands.
    public HandManager pile(string label)
    {
        // Do passes only labels that valid has found in pileLabels, so the index always lands on
        // one of the fourteen piles.
        return game.allHands[Array.IndexOf(pileLabels, label)];
    }

    CardInfo card(string label, int position)
    {
        HandManager hand = pile(label);
        if (hand.cards.Count == 0)
        {
            return null;
        }
        // Positions count from 1 at the bottom; 0, negative or too large picks the top. With 4
        // cards, position 2 gives index 1 and position 7 gives index 3, the top card.
        return hand.cards[position < 1 || position > hand.cards.Count ? hand.cards.Count - 1 : position - 1];
    }

    string tap(string label, int position)
    {
        CardInfo tapped = card(label, position);
        if (tapped == null)
        {
            return "no card there";
        }
        // The pointer is placed on the card before the press, so the press position CardInfo
        // records is the card's own.
        Engine.pointer = tapped.transform.position;
        tapped.gameObject.SendMessage("OnMouseDown");
        // A press and release with no drag between them is what CardInfo treats as a tap, passing
        // it to clickedCard when the run may be lifted or the card lies in the reinforcements.
        tapped.gameObject.SendMessage("OnMouseUp");
        return string.Empty;
    }

    // Drops on the top card of the target pile, or on the pile itself when it is empty.
    string drag(string label, int position, string to)
    {
        CardInfo dragged = card(label, position);
        HandManager target = pile(to);
        if (dragged == null)
        {
            return "no card or pile there";
        }
        Engine.pointer = dragged.transform.position;
        dragged.gameObject.SendMessage("OnMouseDown");
        // The pointer moves between press and drag, so the drag offset is the distance from the
        // card to the drop point; CardInfo moves the run by it only when it exceeds its small
        // start threshold.
        Engine.pointer = target.cards.Count > 0 ? target.cards[target.cards.Count - 1].transform.position : target.transform.position;
        dragged.gameObject.SendMessage("OnMouseDrag");
        // The release reads the pointer's vertical travel into yDragDist and hands the drop to
        // updateCardParent.
        dragged.gameObject.SendMessage("OnMouseUp");
        return string.Empty;
    }

    string send(string name, string method, string argument)
    {
        // Unlike click, this also matches inactive objects and needs no particular component.
        GameObject target = Engine.Objects.FirstOrDefault(o => o.name == name);
        if (target == null)
        {
            return "no object '" + name + "'";
        }
        bool flag;
        if (argument == null)
        {
            target.SendMessage(method);
        }
        else if (bool.TryParse(argument, out flag))
        {
            target.SendMessage(method, flag);
        }
        else
        {
            target.SendMessage(method, float.Parse(argument, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
        return string.Empty;
    }

    static readonly string[] suits = { "S", "H", "C", "D", "E" };
    /// <summary>
    /// Index 0 is unused so a card value of 1 to 13 indexes directly: 1 prints as A, 11 as J, 13 as
    /// K.
    /// </summary>
    static readonly string[] values = { "?", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    public static string name(CardInfo card)
    {
        // A face-down card prints as ## whatever its values; face up, value 12 in suit 1 prints as
        // QH.
        return card.faceUp ? values[card.value] + suits[card.suit] : "##";
    }

    /// <summary>The screen as text.</summary>
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        // The board lines are written only once the game holds cards, so screens before the first
        // deal show none.
        if (game.allCards.Count > 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if (game.foundations[i].gameObject.activeSelf)
                {
                    screen.AppendLine("f" + (i + 1) + ": " + string.Join(" ", game.foundations[i].cards.Select(name)));
                }
            }
            for (int i = 0; i < 5; i++)
            {
                screen.AppendLine("t" + (i + 1) + ": " + string.Join(" ", game.tableau[i].cards.Select(name)));
            }
            screen.AppendLine("b1: " + string.Join(" ", game.boosters[0].cards.Select(name)) + "   b2: " + string.Join(" ", game.boosters[1].cards.Select(name)));
            // The reinforcements and the deal pile are shown as card counts, not as cards.
            screen.AppendLine("r: " + game.reinforcements.cards.Count + " cards   d: " + game.dealPile.cards.Count + " cards");
        }
        if (game.topBar.activeInHierarchy)
        {
            // The clock text may span several lines; they are joined with " | " to keep it on one
            // line.
            screen.AppendLine("clock: " + game.tx_time.text.Replace("\n", " | ") + (game.paused ? " (paused)" : string.Empty));
        }
        foreach (HandManager hand in game.allHands)
        {
            if (hand.maxIndicator.gameObject.activeInHierarchy)
            {
                screen.AppendLine("full: " + hand.name + " " + hand.maxIndicator.text);
            }
        }
        foreach (CardInfo card in game.allCards)
        {
            if (card.samplePile != null)
            {
                // samplePile equal to the card's own pile is what samplePulse sets; any other pile
                // is the one moveToPileSample is showing it over.
                screen.AppendLine("hint: " + name(card) + " from " + card.parentHand.name + (card.samplePile == card.parentHand ? " pulses" : " to " + card.samplePile.name));
            }
        }
        List<string> open = new List<string>();
        // Each panel here that is active is listed by its object name; active tutorial steps and a
        // showing ad are added after.
        foreach (GameObject overlay in new[] { scene.mainMenu.mainMenuContent, game.topBar, game.botBar, game.pauseMenu, game.hintOverlay, game.gameCompleteObject, game.noPlaysRemainObject, scene.updateNotes.gameObject })
        {
            if (overlay.activeInHierarchy)
            {
                open.Add(overlay.name);
            }
        }
        foreach (TutorialStep step in scene.tutorials.tutorials)
        {
            if (step.gameObject.activeInHierarchy)
            {
                open.Add(step.name);
            }
        }
        if (scene.ads.showingAd)
        {
            open.Add("ad");
        }
        screen.AppendLine("on screen: " + string.Join(", ", open));
        if (game.pauseMenu.activeInHierarchy)
        {
            screen.AppendLine("pause menu: " + game.pauseMenuPlayInfo.text + disabled(game.pauseMenuNewGame) + disabled(game.pauseMenuRestartDeal));
        }
        if (game.gameCompleteObject.activeInHierarchy)
        {
            screen.AppendLine(game.gameCompleteText.textBox.text);
            screen.AppendLine(game.gameEndFreeplayInfo.text + disabled(game.newGame));
        }
        if (scene.updateNotes.gameObject.activeInHierarchy)
        {
            screen.AppendLine("notes: " + scene.updateNotes.updateNotesText.text);
        }
        // source stays null until AudioManager plays its first sound, so before that only the
        // volume is printed.
        AudioSource sound = AUDIO.AudioManager.source;
        screen.AppendLine("sound: volume " + AUDIO.AudioManager.volume.ToString("0.###", CultureInfo.InvariantCulture) + (sound == null ? string.Empty : ", " + sound.lastPlayed.name + " played at " + sound.lastVolume.ToString("0.###", CultureInfo.InvariantCulture)));
        tk2dSprite pattern = scene.background.templateSprite;
        // Tiles are counted as active objects whose names start with PatternSprite; night mode is
        // read from the shared material's _Invert being exactly 1.
        screen.AppendLine("background: pattern " + pattern.spriteNames.ElementAtOrDefault(pattern.spriteId) + ", " + Engine.Objects.Count(o => o.name.StartsWith("PatternSprite") && o.activeInHierarchy) + " tiles, " + (scene.background.invertableShader.GetFloat("_Invert") == 1 ? "night mode, material inverted" : "day mode"));
        // Distinct drops repeated names, since several buttons share one, such as quit on three
        // panels.
        screen.Append("buttons: " + string.Join(" ", Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<TWButton>() != null).Select(o => o.name).Distinct()));
        return screen.ToString();
    }

    static string disabled(TWButton button)
    {
        // Adds a note only for a disabled button, so an enabled one leaves the line unchanged.
        return button.disabled ? " [" + button.name + " disabled]" : string.Empty;
    }
}
