/*
 * Sets the global volume from a 0–1 slider value remapped into minLevel–maxLevel, with 0 giving
 * silence, and can play a tap sound.
 */
using UnityEngine;

public class AudioSlider : MonoBehaviour {

    public float maxLevel;
    public float minLevel;

    public void setSFXLevel(float vol, bool playSound = true)
    {
        if (vol == 0)
        {
            AUDIO.AudioManager.SetVolume(0);
        } else {
            AUDIO.AudioManager.SetVolume(vol.RemapClamped(0, 1, minLevel, maxLevel));
        }
        if (playSound)
        {
            AUDIO.AudioManager.PlayUITapSound();
        }
    }
}
