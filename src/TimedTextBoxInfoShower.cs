using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Writes collected lines into its text one after another, after delayToStart.
/// </summary>
public class TimedTextBoxInfoShower : MonoBehaviour
{
    public TMPro.TextMeshPro textBox;
    public float delayToStart;
    public float lineDelay = 0.15f;

    class Part
    {
        public string text;
        public bool replacePrevious;
        public GameObject shareButton;
    }

    List<Part> parts = new List<Part>();

    public void init()
    {
        StopAllCoroutines();
        parts.Clear();
        textBox.text = string.Empty;
    }

    /// <summary>
    /// A replacePrevious text takes the place of the text before it when it appears; a share
    /// button is shown with its text.
    /// </summary>
    public void addText(string text, bool replacePrevious = false, GameObject shareButton = null)
    {
        parts.Add(new Part { text = text, replacePrevious = replacePrevious, shareButton = shareButton });
    }

    // Ends a line.
    public void r()
    {
        parts.Add(new Part { text = "\n" });
    }

    public void show()
    {
        StartCoroutine(showParts());
    }

    IEnumerator showParts()
    {
        yield return new WaitForSeconds(delayToStart);
        List<string> shown = new List<string>();
        foreach (Part part in parts)
        {
            if (part.text != "\n")
            {
                yield return new WaitForSeconds(lineDelay);
            }
            if (part.replacePrevious && shown.Count > 0)
            {
                shown.RemoveAt(shown.Count - 1);
            }
            shown.Add(part.text);
            textBox.text = string.Concat(shown);
            if (part.shareButton != null)
            {
                part.shareButton.SetActive(true);
            }
        }
    }
}
