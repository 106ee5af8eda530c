using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    // Indexed by tutorial number.
    public List<TutorialStep> tutorials;

    /// <summary>
    /// Opens tutorial step index. Closing it stores prefKey as done; an empty key keeps the step's
    /// own.
    /// </summary>
    public void showTutorial(int index, string prefKey)
    {
        TutorialStep step = tutorials[index];
        if (prefKey != string.Empty)
        {
            step.prefKey = prefKey;
        }
        step.gameObject.SetActive(true);
    }
}
