using UnityEngine;

/// <summary>
/// A button of the scene: a press sends message to target, unless the button is disabled.
/// </summary>
public class TWButton : MonoBehaviour
{
    public GameObject target;
    public string message;
    public bool disabled;

    void OnMouseUpAsButton()
    {
        if (!disabled)
        {
            target.SendMessage(message);
        }
    }

    public void enable()
    {
        disabled = false;
    }

    public void disable()
    {
        disabled = true;
    }
}
