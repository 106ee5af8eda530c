using UnityEngine;

public static class DynamicText
{
    /// <summary>
    /// One font size step for every 240 pixels of screen width.
    /// </summary>
    public static int getDynamicFontSize()
    {
        return Screen.width / 240;
    }
}
