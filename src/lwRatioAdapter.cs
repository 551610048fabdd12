using UnityEngine;

/// <summary>
/// Whether the 1024x768 layout is stretched over the whole screen: on handheld devices it is, on
/// a desktop it keeps its size.
/// </summary>
public class lwRatioAdapter
{
	public static bool MustBeStretch()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}
}
