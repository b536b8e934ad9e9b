/// <summary>
/// How the game's canvas uses the screen. FullScreen: the game takes the whole screen, Android's navigation bar hidden
/// (immersive mode, DisableSystemUI), as the game scene sets it when it starts and when the app comes back to the front.
/// </summary>
public static class CanvasController
{
	/// <summary>
	/// Read at game start and on regaining focus; false skips hiding Android's bars.
	/// </summary>
	public static bool FullScreen = true;
}
