/*
 * Plays the intro movie full screen when the scene starts, then loads the Logo scene. If the
 * camera flagged a resolution error, it skips the movie and instead draws a message with a quit
 * button.
 */
using UnityEngine;
using System.Collections;

public class VideoPlayerScript : MonoBehaviour {
	
	private float m_fStartTime = -1.0f;
	public DelegateOnVideoStop m_EndCbk;
	private float m_DeltaTimeBeforeLaunchVideo = 0.1f;
	public bool m_bWait = false;
	
	// Use this for initialization
	void Start () {
		
		
		GameSingleton singleton = GameSingleton.Instance;
		
		if (SuperCamera.m_bResolutionError) 
			return;
			
		StartCoroutine(PlayAndroidVideo());
	}
	
	public void PlayVideo(){
		print("##### Start video ");
	}
	
	public IEnumerator PlayAndroidVideo() {
		Handheld.PlayFullScreenMovie("BUM_LorleVio.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
		
		// The Logo scene loads half a second after the movie call returns.
		yield return new WaitForSeconds(0.5f);
		
		Application.LoadLevel("Logo");
	}
	
	public void SetWait(){
		print("##### Wait video script ");
		m_bWait = true;
	}
	
	void OnGUI() {
		// Drawn on every GUI pass while the flag is set. Start returned early, so this screen
		// stays until the player quits.
		if (SuperCamera.m_bResolutionError) {
			Screen.showCursor = true;
			GUI.Label(new Rect(Screen.width/2f - 250, 100, 600, 100), LangManager.GetInstance().GetString("MIN_RESOL"));
			if (GUI.Button(new Rect(Screen.width/2f - 100, 200, 200, 40), LangManager.GetInstance().GetString("str_title_btn_quit"))) {
				Application.Quit();
			}
		}
	}
}
