using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pile of cards on the table: a tableau column, a foundation, a booster, the reinforcements or
/// the deal pile. cards runs from the bottom card to the top one.
/// </summary>
public class HandManager : MonoBehaviour
{
    public List<CardInfo> cards;
    public UpDownManager gameManager;

    // Spacing is the overlap of a card on the one under it, in card heights: -1 lies exactly on it.
    public float cardSpacing = -0.72f;
    public float cardSpacingHidden = -0.88f;
    public float cardHeight = 1.36f;
    public bool stack = true;
    public int spaceEveryXCards = 1;
    public float cardZOffset = -0.01f;
    public int maxCards = 20;

    public GameObject pileBase;
    public TMPro.TextMeshPro maxIndicator;

    public void removeCard(CardInfo card)
    {
        cards.Remove(card);
        updateCardPositions();
    }

    /// <summary>
    /// A stacked pile runs down the table; an unstacked one (the reinforcements) moves one step to
    /// the side every spaceEveryXCards cards. A face-up card holds the card lying on it as its
    /// attachedCard, so a move carries the whole run.
    /// </summary>
    public void updateCardPositions()
    {
        float y = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            CardInfo card = cards[i];
            card.orderInHand = i;
            card.attachedCard = card.faceUp && i < cards.Count - 1 ? cards[i + 1] : null;

            if (stack)
            {
                card.homePosition = new Vector3(0, y, cardZOffset * i);
                y -= (1 + (card.faceUp ? cardSpacing : cardSpacingHidden)) * cardHeight;
            }
            else
            {
                int step = i / spaceEveryXCards;
                card.homePosition = new Vector3(step * (1 + cardSpacing) * cardHeight, 0, cardZOffset * step);
            }
            card.goHome();
        }
    }

    public void hideBase(float delay)
    {
        StartCoroutine(setBaseIn(delay, false));
    }

    public void showBase(float delay)
    {
        StartCoroutine(setBaseIn(delay, true));
    }

    IEnumerator setBaseIn(float delay, bool visible)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        pileBase.SetActive(visible);
    }

    public void unflipTopCard()
    {
        if (cards.Count > 0)
        {
            cards[cards.Count - 1].hide();
        }
    }

    public int getTopCardValue()
    {
        if (cards.Count == 0)
        {
            return 0;
        }
        return cards[cards.Count - 1].value;
    }

    /// <summary>
    /// Shows how many cards the refused move would have made, against the pile's cap, for a moment.
    /// </summary>
    public void pulseMaxIndicator(int count)
    {
        maxIndicator.text = count + "/" + maxCards;
        maxIndicator.gameObject.SetActive(true);
        StartCoroutine(hideMaxIndicatorIn(1f));
    }

    IEnumerator hideMaxIndicatorIn(float delay)
    {
        yield return new WaitForSeconds(delay);
        maxIndicator.gameObject.SetActive(false);
    }
}
