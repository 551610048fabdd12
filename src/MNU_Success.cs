using UnityEngine;

public class MNU_Success: MonoBehaviour
{
	
	public MNU_Success()
	{
	}


	/// <summary>
	/// Returns straight to the title scene without any sound or cleanup.
	/// </summary>
	private void OnBackButton()
	{
		Application.LoadLevel("Title");

	}
}
