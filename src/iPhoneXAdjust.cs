/// <summary>
/// Layout offsets for a screen with a notch; all 0 on a screen without one.
/// </summary>
public static class iPhoneXAdjust
{
    public static float tableauSpacing;
    public static float foundationSpacing;
    public static float boosterSpacing;
    public static float reinforcementSpacing;
    public static float dealPileSpacing;
    public static float topBarY;
    public static float botBarY;
    public static float botBarButtons;
    public static float pauseMenuOverlay;
    public static float gameEndOverlay;
}
