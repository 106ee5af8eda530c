using UnityEngine;

/// <summary>
/// The table's colour palettes; the scene holds them.
/// </summary>
public class ColorPalette : MonoBehaviour
{
}
