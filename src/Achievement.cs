using System;

/// <summary>
/// One achievement: met when a value reaches goal, or falls to it where lowerIsBetter.
/// </summary>
[Serializable]
public class Achievement
{
    public string id;
    public float goal;
    public bool lowerIsBetter;
    public bool achieved;
}
