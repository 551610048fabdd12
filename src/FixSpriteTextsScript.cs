/*
 * On its first Update, sets the main camera's orthographic size to half the SuperCamera screen
 * height, nudges the camera scale by 0.001 and calls SetCamera on every SpriteText; m_bIsFixed
 * then stops any repeat.
 */
using UnityEngine;

public class FixSpriteTextsScript : MonoBehaviour {
	bool m_bIsFixed;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( !m_bIsFixed)
		{
			Camera.mainCamera.orthographicSize = SuperCamera.ScreenSize.height * 0.5f;
			Transform camTr = Camera.mainCamera.transform;
			
			Vector3 scale = camTr.localScale;
			scale.x += 0.001f;
			scale.y += 0.001f;
			
			camTr.localScale = scale;
			
			object[] spriteObjs = FindObjectsOfType(typeof(SpriteText));
			
			foreach( SpriteText t in spriteObjs)
			{
				t.SetCamera();	
			}
			
			m_bIsFixed = true;
		}
	}
}
