/*
 * Swings the attached sprite around the Z axis whenever the linked button enters the OVER or
 * ACTIVE state. The swing follows a cosine whose amplitude fades linearly to zero over
 * m_fBalancingDuration seconds.
 */
using UnityEngine;

public class ShopBtn : MonoBehaviour 
{
	public UIActionBtn		Btn;
	public PackedSprite		Ps;
	
	/// <summary>
	/// -1 means the swing has not started; Update then records the start time on its next frame.
	/// </summary>
	float fStartTime = -1;
	float m_fSpeed = 5;
	float m_fMaxAngle = 20.0f;
	float m_fBalancingDuration = 5.0f;
	public float AngleLose = 0.2f;
	float fAngle;
	float fLimite;
	
	bool m_bBalancing;
	UIButton.CONTROL_STATE m_nPrevState;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Restarts the swing at full amplitude and double the hover speed.
	/// </summary>
	public void StartActiveAnim() {
				
		fLimite = 1.0f;
		m_bBalancing = true;
		m_fSpeed = 10;
		fStartTime = -1;
	}
	
	// Update is called once per frame
	void Update () {
		
		if ( Btn != null ) {
			UIButton.CONTROL_STATE nCurState = Btn.controlState;
			
			// Reacts only on a state change, so a held state does not restart the fade each frame.
			if ( nCurState != m_nPrevState ) {
				switch( nCurState ) {
					case UIButton.CONTROL_STATE.OVER:
						fLimite = 0.5f;
						m_bBalancing = true;
						m_fSpeed = 5;
						fStartTime = -1;
						break;
					case UIButton.CONTROL_STATE.ACTIVE:
						StartActiveAnim();
					break;
				}
			}
			m_nPrevState = nCurState;
		}

		if ( Ps != null && m_bBalancing ) {
			float fMovAmount = 0.0f;
			float fActualTime = Time.time;
			
			if ( fStartTime == -1 ) {
				fStartTime = Time.time;
				fMovAmount = 1;
			}
			else {
				float fElapsedTime = fActualTime - fStartTime;
				fMovAmount = 1.0f - Mathf.Clamp01( fElapsedTime / m_fBalancingDuration );
				
				if ( fMovAmount == 0 ) {
					m_bBalancing = false;
				}
			}
			float fCos = Mathf.Cos( fActualTime * m_fSpeed );

			// Example: in the OVER state at 2.5 s into the fade, the amplitude is 0.5 * 0.5 * 20 =
			// 5 degrees.
			fAngle = fCos * fLimite * fMovAmount * m_fMaxAngle;
			Ps.transform.rotation = Quaternion.AngleAxis( fAngle, Vector3.forward );
		}
	}
}
