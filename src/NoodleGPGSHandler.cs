using UnityEngine;

public class NoodleGPGSHandler : MonoBehaviour
{
    public static NoodleGPGSHandler instance;
    // True while the game service's sign-in is on screen.
    public bool isSigningIn;

    void Awake()
    {
        instance = this;
    }
}
