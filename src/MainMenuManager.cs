using System.Collections;
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    public bool visible;
    public GameObject mainMenuContent;
    public UpDownManager game;

    /// <summary>
    /// Shows the menu's content after delay, once what was on screen has closed, and takes the
    /// game's entry off the back stack.
    /// </summary>
    public void showMenu(float delay)
    {
        visible = true;
        NoodleBackHandler.instance.PopStack();
        StartCoroutine(showContentIn(delay));
    }

    IEnumerator showContentIn(float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        if (visible)
        {
            mainMenuContent.SetActive(true);
        }
    }

    /// <summary>
    /// Sent by a mode button together with the game's start message.
    /// </summary>
    void hideMenu()
    {
        visible = false;
        mainMenuContent.SetActive(false);
        game.bringInBars();
    }
}
