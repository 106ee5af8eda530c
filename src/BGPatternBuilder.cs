/*
 * Tiles the background with copies of a numbered tk2d sprite and remembers the chosen number
 * separately for day and night mode in ObscuredPrefs. setPattern turns the number into a two-digit
 * sprite name, and initPattern destroys the old tiles and spawns a new grid under this transform.
 * nextPattern and prevPattern cycle through 1 to numPatterns and save under the current mode's
 * key. setNightMode sets the material's _Invert value and loads that mode's saved pattern.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BGPatternBuilder : MonoBehaviour {

	public int numPatterns = 9;
	public string defaultPattern = "01";
	public ObscuredInt curPattern = 1;

	List<GameObject> sprites;
	public Material invertableShader;
    public Transform Anchor_UL;
    public Transform Anchor_UR;
    public Transform Anchor_LL;
	bool nightMode;
    public tk2dSprite templateSprite;

    private void Awake()
    {
        // Created here so initPattern can clear it when Start or setNightMode first builds tiles.
        sprites = new List<GameObject>();
    }

    // Use this for initialization
    void Start () 
	{
		// Loads the day key with default 1; setNightMode uses the night key with default 2.
		curPattern = ObscuredPrefs.GetInt("bgPattern",1);
		setPattern(curPattern);
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	public void nextPattern()
	{
		curPattern++;
		// Wraps forward, e.g. with 9 patterns, 9 becomes 10 and then 1.
		if (curPattern > numPatterns)
		{
			curPattern = 1;
		}
		setPattern(curPattern);
		if (nightMode)
		{
			ObscuredPrefs.SetInt ("bgPatternNight", curPattern);
		} else {
			ObscuredPrefs.SetInt ("bgPattern", curPattern);
		}
		ObscuredPrefs.Save();
	}

	void prevPattern()
	{
		curPattern--;
		// Wraps backward, e.g. 1 becomes 0 and then numPatterns.
		if (curPattern == 0)
		{
			curPattern = numPatterns;
		}
		setPattern(curPattern);
		if (nightMode)
		{
			ObscuredPrefs.SetInt ("bgPatternNight", curPattern);
		} else {
			ObscuredPrefs.SetInt ("bgPattern", curPattern);
		}
		ObscuredPrefs.Save();
	}

	public void setPattern (int n)
    {
        curPattern = n;
        string patternNumber = n + string.Empty;
        // Pads to two digits, e.g. 3 gives "03" and 12 stays "12".
        if (n < 10)
        {
            patternNumber = "0" + patternNumber;
        }
        initPattern(patternNumber);
	}

	void initPattern(string pattern)
	{
        //begin at top left anchor
        //figure out how many repetitions in x and y direction
        //store a reference to each instance of a pattern for easy destruction

        //clear sprites
        foreach (GameObject s in sprites)
        {
            GameObject.Destroy(s);
        }
        sprites.Clear();

        // The template supplies both the sprite id for the name and the bounds used for spacing.
        int index = templateSprite.GetSpriteIdByName(pattern);
        templateSprite.SetSprite(index);

        Bounds spriteBounds = templateSprite.GetBounds();
        float spriteWidth = spriteBounds.extents.x * 2;
        float spriteHeight = spriteBounds.extents.y * 2;

        //calculate how many patterns fit on the board
        int numPatternsX = Mathf.CeilToInt((Anchor_UR.position.x * 2 - Anchor_UL.position.x) / spriteWidth);
        // E.g. a height span of 10 and sprite height 2 give 10 * 1.5 / 2 = 7.5, rounded up to 8
        // rows.
        int numPatternsY = Mathf.CeilToInt((Anchor_UL.position.y - Anchor_LL.position.y) * 1.5f / spriteHeight);
        numPatternsX *= 2;

        //generate prefabs at top left corner
        for (int i = 0; i < numPatternsX; i++)
        {
            for (int j = 0; j < numPatternsY; j++)
            {
                Vector3 spawnPosition = Anchor_UL.position;
                // Rows start at this object's height, not the anchor's, and step down by one
                // sprite height each.
                spawnPosition.y = this.transform.position.y;
                spawnPosition.x += (i * spriteWidth);
                spawnPosition.y -= (j * spriteHeight);
                spawnPosition.z = 0;
                var g = Instantiate(Resources.Load("PatternSprite"), spawnPosition, Quaternion.identity) as GameObject;
                tk2dSprite s = g.GetComponent<tk2dSprite>();
                s.SetSprite(index);
                g.transform.parent = transform;

                // Copies the template's sorting layer so the tiles draw in the same layer.
                g.GetComponent<Renderer>().sortingLayerID = templateSprite.GetComponent<Renderer>().sortingLayerID;
                sprites.Add(g);
            }
        }
    }

	public void setNightMode(bool nightMode)
	{
		if (nightMode)
		{
			// Changing the material asset affects every renderer that uses it.
			invertableShader.SetFloat ("_Invert", 1);
		} else {
			invertableShader.SetFloat ("_Invert", 0);
		}
		this.nightMode = nightMode;
		if (nightMode)
		{
			curPattern = ObscuredPrefs.GetInt ("bgPatternNight", 2);
		} else {
			curPattern = ObscuredPrefs.GetInt ("bgPattern", 1);
		}
		setPattern (curPattern);
	}
}
