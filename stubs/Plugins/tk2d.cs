// Stand-in for the 2D Toolkit plug-in: a sprite that picks its frame by id from the sprite names
// that the host gives it and is drawn as a blank 2.56 x 2.56 placeholder, and the camera anchor.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public List<string> spriteNames;
    public int spriteId;
    public Color color = Color.white;

    public int GetSpriteIdByName(string spriteName)
    {
        return spriteNames.IndexOf(spriteName);
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(2.56f, 2.56f, 0));
    }
}

public class tk2dCameraAnchor : MonoBehaviour
{
}
