using UnityEngine;

/// <summary>
/// The screen as the game lays it out: its size, whether it is too small to play on, and full
/// screen.
/// </summary>
public class SuperCamera
{
	// The smallest screen the layouts are made for (an iPhone 3GS held sideways).
	public const int MIN_WIDTH = 480;
	public const int MIN_HEIGHT = 320;

	public static bool m_bResolutionError = IsScreenTooSmall();

	private static bool IsScreenTooSmall()
	{
		return Screen.width < MIN_WIDTH || Screen.height < MIN_HEIGHT;
	}

	public static Rect ScreenSize
	{
		get { return new Rect(0, 0, Screen.width, Screen.height); }
	}

	public static void CheckResolution(bool bFullScreen)
	{
		CheckFullScreen(bFullScreen);
		m_bResolutionError = IsScreenTooSmall();
	}

	public static void CheckFullScreen(bool bFullScreen)
	{
		if (Screen.fullScreen != bFullScreen)
			Screen.fullScreen = bFullScreen;
	}
}
