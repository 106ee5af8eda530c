/*
 * Holds the achievements list's content object and a visible flag.
 */
using UnityEngine;

public class AchievementsListManager : MonoBehaviour
{
    public GameObject content;
    public bool visible;
}
