using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cards of one game, in the order they are dealt.
/// </summary>
public class Deck
{
    List<CardValues> cards = new List<CardValues>();

    /// <summary>
    /// Builds nSetsInDeck sets of ace to king, set k in suit k % numSuits, and shuffles them with
    /// the engine's random state, so the caller's seed fixes the order. The tutorial keeps the
    /// unshuffled order.
    /// </summary>
    public void setupNewDeck(int numSuits, int nSetsInDeck, bool tutorial)
    {
        cards.Clear();
        for (int set = 0; set < nSetsInDeck; set++)
        {
            for (int value = 1; value <= 13; value++)
            {
                cards.Add(new CardValues { suit = set % numSuits, value = value });
            }
        }

        if (!tutorial)
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                CardValues swap = cards[i];
                cards[i] = cards[j];
                cards[j] = swap;
            }
        }
    }

    public CardValues pop()
    {
        CardValues card = cards[cards.Count - 1];
        cards.RemoveAt(cards.Count - 1);
        return card;
    }
}
