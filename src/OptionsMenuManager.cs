/*
 * Holds only a public visible flag; it has no behaviour of its own.
 */
using UnityEngine;

public class OptionsMenuManager : MonoBehaviour
{
    public bool visible;
}
