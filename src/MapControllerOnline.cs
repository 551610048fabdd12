/*
 * Reports map input received over the network, read from a MapClientListener set through
 * SetListener. Press and pinch flags are cleared when read, so each received event yields a single
 * true result, and no input is reported without a listener.
 */
using UnityEngine;

public class MapControllerOnline : MapController
{
	private const float PRESS_SECURE_TIME = 0.6f;

	private MapClientListener m_MapListener;
	
	public MapControllerOnline() : base()
	{
		m_CtrlMode = ControllerMode.Ctrl_Online;
	}
	
	public override Vector2 GetInputPosition ()
	{
		if (m_MapListener != null)
		{
			return m_MapListener.m_vPos;
		}
		return Vector2.zero;
	}
	
	public override bool IsActionPress ()
	{
		if (m_MapListener != null)
		if (m_MapListener.m_bPress)
		{
			m_MapListener.m_bPress = false;
			return true;
		}

		return false;
	}
	
	public override bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
	{
		if (m_MapListener != null)
		if (m_MapListener.m_bPinch)
		{
			m_MapListener.m_bPinch = false; 
			vMove = m_MapListener.m_vPinchMove;
			fZoom = m_MapListener.m_fZoom;
			return true;
		}
		return false;
	}
	
	public void SetListener(MapClientListener listener)
	{
		m_MapListener = listener;
	}
	
}
