using UnityEngine;

/// <summary>
/// The logo screen: shown for a moment, then the title.
/// </summary>
public class MNU_Logo : MonoBehaviour
{
	public float m_fShowTime = 2.0f;

	void Start()
	{
		Invoke("LoadTitle", m_fShowTime);
	}

	void LoadTitle()
	{
		Application.LoadLevel("Title");
	}
}
