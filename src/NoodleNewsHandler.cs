using UnityEngine;

public class NoodleNewsHandler : MonoBehaviour
{
    // True while the data consent notice is on screen.
    public static bool showingGDPR;
}
