using UnityEngine;

/// <summary>
/// The area of the screen where the game is drawn and its page around it. Here the game fills
/// the whole screen, so both are the screen, and the mouse is read as the engine gives it.
/// </summary>
public class FacebookScreen
{
	public static float m_fWidth
	{
		get { return Screen.width; }
	}

	public static float m_FBWidth
	{
		get { return Screen.width; }
	}

	public static float m_FBHeight
	{
		get { return Screen.height; }
	}

	public static Vector3 GetMousePosition(Vector3 vMouse, int nCamera)
	{
		return vMouse;
	}

	public static bool IsFullScreen()
	{
		return Screen.fullScreen;
	}
}
