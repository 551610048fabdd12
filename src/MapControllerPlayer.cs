/*
 * Reads local touch or mouse input for the map. Presses are debounced against m_LastInputTime, and
 * presses made while the map rejects input only restart that window. Keyboard keys build a scroll
 * and zoom mask, while mobile pinch gestures are tracked in static state shared by every instance:
 * up to two finger ids, their current and previous positions, and the last distance between them.
 * InitScrollAndZoom resets that gesture state.
 */
using UnityEngine;

public class MapControllerPlayer : MapController 
{
	public const float PRESS_SECURE_TIME = 0.3f;
	public Sprite m_MapSprite;
    public const float PINCH_MOVE_SPEED_STAND = 10.0f;

    private	static Vector2 m_vTouchPoint1;
	private	static Vector2 m_vTouchPoint2;
	private	static Vector2 m_vLastTouchPoint1;
	private	static Vector2 m_vLastTouchPoint2;
	private	static float m_fPinchInitialDistance;
	private	static int m_nTouchId1 = -1;
	private	static int m_nTouchId2 = -1;
	
	public static void InitScrollAndZoom()
	{
		m_nTouchId1 = -1;
		m_nTouchId2 = -1;
		m_fPinchInitialDistance = 0;
	}
	
	public override Vector2 GetInputPosition ()
	{
		if (m_MapSprite == null)
			InitMapSprite();
		
		Vector2 inputPos = Vector2.zero;
		
		// On iPhone a position is read only with exactly one touch; otherwise the result stays
		// Vector2.zero.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (Input.touchCount == 1)
			{
				inputPos = Tools.GetTouchPosition(Input.touches[0].position, true);
			}
		}
		else
		{
			inputPos = Tools.GetTouchPosition (Input.mousePosition, true);
		}
		
		return inputPos;
	}
		
	private void InitMapSprite ()
	{
		GameObject mapObj = GameObject.Find("BackGround");
		
		if (mapObj != null)
			m_MapSprite = mapObj.GetComponent<Sprite>();
	}
	
	private bool ComputePosWithMapSprite (Vector2 vPos)
	{
		return false;
	}
	
	public override bool IsActionPress ()
	{
        bool bRes = false;
		
		// On iPhone any held touch counts on every frame, so only the debounce limits repeats.
		// Example: with the last press at 4.5, a touch at 5.0 fires, 5.2 does not, and 5.35 fires.
		// Elsewhere only the frame the left button goes down counts.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
            bRes = (Input.touchCount >= 1);
		else
            bRes = Input.GetMouseButtonDown(0);

        if (bRes)
		{
			float fCurrentTime = Time.time;
			
			if (m_mapSpec != null && !m_mapSpec.IsValidInput())
			{
				// Refreshing the time while input is invalid means a press within
				// PRESS_SECURE_TIME of the map becoming valid is still ignored.
				m_LastInputTime = fCurrentTime;
			}
			else
			if ((fCurrentTime - m_LastInputTime) > PRESS_SECURE_TIME)
			{
				m_LastInputTime = fCurrentTime;
				return true;
			}
		}
		
		return false;
	}	
	
	/// <summary>
	/// Z/A zoom, W/C move horizontally and S/X move vertically; within each pair the first key wins
	/// when both are held.
	/// </summary>
	public override int GetPinchMask(MapSpec map)
	{
		int nPinchMask = 0;
		if (Input.GetKey (KeyCode.Z))
		{
			nPinchMask |= PinchCode_ZoomP;
		}
		else
		if (Input.GetKey (KeyCode.A))
		{
			nPinchMask |= PinchCode_ZoomM;
		}
		if (Input.GetKey (KeyCode.W))
		{
			nPinchMask |= PinchCode_MoveL;
		}
		else
		if (Input.GetKey (KeyCode.C))
		{
			nPinchMask |= PinchCode_MoveR;
		}
		if (Input.GetKey (KeyCode.S))
		{
			nPinchMask |= PinchCode_MoveU;
		}
		else
		if (Input.GetKey (KeyCode.X))
		{
			nPinchMask |= PinchCode_MoveD;
		}
		return nPinchMask;
	}
	
	public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
	{
		return GetPinchValue_static(ref vMove, ref fZoom);
	}
	
	public static bool GetPinchValue_static(ref Vector2 vMove, ref float fZoom)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android)
			return ComputePinchValueForMobile(ref vMove, ref fZoom);
		else
			return ComputePinchValueForStandAlone (ref vMove, ref fZoom);
	}

	public static bool ComputePinchValueForMobile(ref Vector2 vMove, ref float fZoom)
	{
		bool bRes = false;
		vMove = Vector2.zero;
		fZoom = 1f;
		
		m_vLastTouchPoint1 = m_vTouchPoint1;
		m_vLastTouchPoint2 = m_vTouchPoint2;
		
		bool bTouchPosDetected = false;
		if (m_nTouchId1 != -1)
		{
			bool bTouch1BeingPressed = false;
			bool bTouch2BeingPressed = false;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				Vector3 vTouchPos = UIManager.RemapInputPosition (t.position);
				if (t.fingerId == m_nTouchId1)
				{
					bTouch1BeingPressed = true;
					if (t.phase == TouchPhase.Moved)
					{
						m_vTouchPoint1 = vTouchPos;
						bTouchPosDetected = true;
					}
				}
				else
				if (t.fingerId == m_nTouchId2)
				{
					bTouch2BeingPressed = true;
					if (t.phase == TouchPhase.Moved)
					{
						m_vTouchPoint2 = vTouchPos;
						bTouchPosDetected = true;
					}
				}
			}
			// If both fingers are lost, the gesture resets. If only the second finger remains, it
			// becomes the first and the distance is cleared so the next two-finger frame does not
			// compute a zoom jump.
			if (!bTouch1BeingPressed && !bTouch2BeingPressed)
			{
				InitScrollAndZoom();
			}
			else
			if (bTouch2BeingPressed)
			{
				if (!bTouch1BeingPressed)
				{
					m_nTouchId1 = m_nTouchId2;
					m_nTouchId2 = -1;
					m_vLastTouchPoint1 = m_vLastTouchPoint2;
					m_vTouchPoint1 = m_vTouchPoint2;
					m_fPinchInitialDistance = 0;
				}
			}
			else
			{
				m_nTouchId2 = -1;
				if (!bTouch1BeingPressed)
				{
					m_nTouchId1 = -1;
				}
				m_fPinchInitialDistance = 0;
			}

		}
		// Free slots are filled from current touches: the first unseen finger becomes finger 1 and
		// a different one finger 2. The last position is set equal to the current one, so picking
		// up a finger produces no movement.
		if (m_nTouchId2 == -1)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				Vector3 vTouchPos = UIManager.RemapInputPosition (t.position);

				if (m_nTouchId1 == -1)
				{
					m_nTouchId1 = t.fingerId;
					m_vLastTouchPoint1 = m_vTouchPoint1 = vTouchPos;
				}
				else
				if (m_nTouchId1 != t.fingerId)
				{
					m_nTouchId2 = t.fingerId;
					m_vLastTouchPoint2 = m_vTouchPoint2 = vTouchPos;
					break ;
				}
			}
		}
		// Output is produced only when a tracked finger moved this frame. One finger gives a pan
		// delta. Two fingers give a zoom ratio against the previous frame's distance, for example
		// 120 / 100 = 1.2, while the first two-finger frame only records the distance.
		if (m_nTouchId1 != -1 && bTouchPosDetected)
		{
			if (m_nTouchId2 == -1)
			{
				vMove = vMove + (m_vTouchPoint1 - m_vLastTouchPoint1);
				bRes = true;
			}
			else
			{
				float fNewCurrentDistance = Vector2.Distance(m_vTouchPoint1, m_vTouchPoint2);

				if (m_fPinchInitialDistance != 0)
				{
					fZoom = fZoom * (fNewCurrentDistance / m_fPinchInitialDistance);
					bRes = true;
				}
				// Stored every frame, so each call reports only that frame's zoom change rather
				// than the change since the gesture began.
				m_fPinchInitialDistance = fNewCurrentDistance;
			}
		}
		return bRes;
	}

	/// <summary>
	/// Stand-alone builds get no pinch values here; their scroll and zoom come from GetPinchMask
	/// instead.
	/// </summary>
	public static bool ComputePinchValueForStandAlone(ref Vector2 vMove, ref float fZoom)
	{
		return false;
	}
}
