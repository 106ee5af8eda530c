using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card on the table: its values, the pile it lies in, and its moves, touches and animations.
/// </summary>
public class CardInfo : MonoBehaviour
{
    public int cardID;
    public int suit;
    public int value;
    public bool faceUp;
    public bool dropShadowActive;
    public HandManager parentHand;
    public CardInfo attachedCard;
    public bool moveLock;
    public int orderInHand;
    public float moveDelay;
    public float yDragDist;
    public float travelTime = 0.15f;
    public int uiSortingLayerID = 1;
    public UpDownManager gameManager;

    // Where the pile's layout puts this card; set by HandManager.updateCardPositions.
    [HideInInspector]
    public Vector3 homePosition;
    // The pile a hint is showing this card going to (its own pile for a pulse), else null.
    [HideInInspector]
    public HandManager samplePile;

    int flipCount;
    int travelCount;
    int sampleCount;
    bool pressed;
    bool dragging;
    Vector3 pressPosition;

    public void init(CardValues values, bool faceUp, UpDownManager manager)
    {
        suit = values.suit;
        value = values.value;
        this.faceUp = faceUp;
        gameManager = manager;
        parentHand = null;
        attachedCard = null;
        moveLock = false;
        moveDelay = 0;
        samplePile = null;
        flipCount++;
        travelCount++;
        sampleCount++;
    }

    /// <summary>
    /// Puts the card on top of pile, without logging or animating.
    /// </summary>
    public void AddToHand(HandManager pile)
    {
        parentHand = pile;
        pile.cards.Add(this);
        transform.parent = pile.transform;
        pile.updateCardPositions();
    }

    /// <summary>
    /// Cards on the boosters, the reinforcements and the deal pile draw in the UI layer, without a
    /// drop shadow.
    /// </summary>
    public void moveToUI(bool toUI)
    {
        GetComponent<Renderer>().sortingLayerID = toUI ? uiSortingLayerID : 0;
        dropShadowActive = !toUI;
    }

    public void updateArtLayers(int baseOrder)
    {
        GetComponent<Renderer>().sortingOrder = baseOrder + orderInHand;
    }

    /// <summary>
    /// Moves this card and the cards attached on it, in order, on top of pile. A logged move is
    /// recorded before the cards leave, so the undo knows the source pile, and is followed by the
    /// win check. revealSource turns the source pile's new top card face up. The cards travel after
    /// moveDelay, which the caller may set right after this call.
    /// </summary>
    public void moveToPile(HandManager pile, bool revealSource, bool logMove)
    {
        HandManager source = parentHand;
        int index = source.cards.IndexOf(this);
        CardInfo under = index > 0 ? source.cards[index - 1] : null;
        List<CardInfo> run = new List<CardInfo>();
        for (CardInfo card = this; card != null; card = card.attachedCard)
        {
            run.Add(card);
        }

        if (logMove)
        {
            gameManager.logMove(this, revealSource && under != null && !under.faceUp, pile);
        }

        bool toUI = pile == gameManager.reinforcements || pile == gameManager.dealPile || gameManager.boosters.Contains(pile);
        foreach (CardInfo card in run)
        {
            source.cards.Remove(card);
            card.samplePile = null;
            card.moveDelay = 0;
            card.moveLock = true;
            card.AddToHand(pile);
            card.moveToUI(toUI);
            card.StartCoroutine(card.travel(++card.travelCount));
        }
        source.updateCardPositions();

        if (revealSource && under != null)
        {
            under.reveal(travelTime, true);
        }

        if (logMove)
        {
            gameManager.checkForGameComplete();
        }
    }

    IEnumerator travel(int travel)
    {
        yield return null;
        yield return new WaitForSeconds(moveDelay + travelTime);
        if (travel == travelCount)
        {
            moveLock = false;
            goHome();
        }
    }

    /// <summary>
    /// Puts the card where its pile lays it, unless it is travelling, dragged or showing a hint.
    /// </summary>
    public void goHome()
    {
        if (!moveLock && !dragging && samplePile == null)
        {
            transform.localPosition = homePosition;
        }
    }

    /// <summary>
    /// Turns the card face up once delay has passed, unless it was hidden again meanwhile.
    /// </summary>
    public void reveal(float delay, bool playSound)
    {
        StartCoroutine(revealIn(delay, playSound, ++flipCount));
    }

    IEnumerator revealIn(float delay, bool playSound, int flip)
    {
        yield return new WaitForSeconds(delay);
        if (flip == flipCount && !faceUp)
        {
            faceUp = true;
            if (playSound)
            {
                AUDIO.AudioManager.PlayDrop();
            }
            parentHand.updateCardPositions();
        }
    }

    public void hide()
    {
        flipCount++;
        faceUp = false;
        parentHand.updateCardPositions();
    }

    /// <summary>
    /// True when this card and the cards lying on it can be lifted together: all face up, one suit,
    /// each one rank above or below the card under it. Cards still travelling can't be lifted
    /// unless ignoreMoveLock.
    /// </summary>
    public bool checkDragLegal(bool ignoreMoveLock)
    {
        int index = parentHand.cards.IndexOf(this);
        for (int i = index; i < parentHand.cards.Count; i++)
        {
            CardInfo card = parentHand.cards[i];
            if (!card.faceUp || (card.moveLock && !ignoreMoveLock))
            {
                return false;
            }
            if (i > index)
            {
                CardInfo below = parentHand.cards[i - 1];
                if (card.suit != below.suit || Mathf.Abs(card.value - below.value) != 1)
                {
                    return false;
                }
            }
        }
        return true;
    }

    #region Touch

    bool respondsToTouch()
    {
        return parentHand != null && parentHand != gameManager.dealPile && !gameManager.foundations.Contains(parentHand);
    }

    Vector3 pointer()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnMouseDown()
    {
        pressed = respondsToTouch();
        dragging = false;
        pressPosition = pointer();
    }

    /// <summary>
    /// Carries the card and the run lying on it with the pointer; reinforcement cards stay put.
    /// </summary>
    void OnMouseDrag()
    {
        if (!pressed || parentHand == gameManager.reinforcements || (!dragging && !checkDragLegal(false)))
        {
            return;
        }
        Vector3 offset = pointer() - pressPosition;
        if (!dragging && offset.sqrMagnitude < 0.04f)
        {
            return;
        }
        dragging = true;
        int index = parentHand.cards.IndexOf(this);
        for (int i = index; i < parentHand.cards.Count; i++)
        {
            parentHand.cards[i].transform.position = parentHand.transform.position + parentHand.cards[i].homePosition + offset;
        }
    }

    /// <summary>
    /// A tap on a card that may be lifted, or on any reinforcement card, goes to clickedCard; a drag
    /// is dropped through updateCardParent, and what stays behind goes back into place.
    /// </summary>
    void OnMouseUp()
    {
        if (!pressed)
        {
            return;
        }
        pressed = false;
        if (!dragging)
        {
            if (parentHand == gameManager.reinforcements || checkDragLegal(false))
            {
                gameManager.clickedCard(this);
            }
            return;
        }
        yDragDist = pointer().y - pressPosition.y;
        gameManager.updateCardParent(this);
        dragging = false;
        parentHand.updateCardPositions();
    }

    #endregion

    #region Hints and game end

    /// <summary>
    /// Shows the card (and its run) over pile for a moment, puts it back and asks for the next hint.
    /// </summary>
    public void moveToPileSample(HandManager pile)
    {
        samplePile = pile;
        Vector3 target = pile.cards.Count > 0 ? pile.cards[pile.cards.Count - 1].transform.position : pile.transform.position;
        Vector3 offset = target - transform.position;
        int index = parentHand.cards.IndexOf(this);
        for (int i = index; i < parentHand.cards.Count; i++)
        {
            parentHand.cards[i].transform.position = parentHand.cards[i].transform.position + offset;
        }
        StartCoroutine(endSample(++sampleCount));
    }

    public void samplePulse()
    {
        samplePile = parentHand;
        StartCoroutine(endSample(++sampleCount));
    }

    IEnumerator endSample(int sample)
    {
        yield return new WaitForSeconds(0.8f);
        if (sample != sampleCount)
        {
            yield break;
        }
        cancelSampleMove();
        yield return new WaitForSeconds(0.2f);
        gameManager.nextHint();
    }

    public void cancelSampleMove()
    {
        sampleCount++;
        samplePile = null;
        parentHand.updateCardPositions();
    }

    /// <summary>
    /// Leaves the foundation's list at once (parentHand is kept) and flies off the table after delay.
    /// </summary>
    public void doGameCompleteAnimation(float delay)
    {
        parentHand.cards.Remove(this);
        StartCoroutine(flyOff(delay));
    }

    IEnumerator flyOff(float delay)
    {
        yield return new WaitForSeconds(delay);
        LeanTween.moveY(gameObject, transform.position.y - 20, 1f).setEase(LeanTweenType.easeInCubic);
    }

    #endregion
}
