/*
 * Base for map input controllers: subclasses override the virtual methods to supply input
 * position, action press and pinch data, while the control mode decides whether the controller is
 * AI or online.
 */
using UnityEngine;

public class MapController 
{

	/// <summary>
	/// Pinch codes are single bits, so a mask can combine them, such as ZoomP with MoveL giving 5.
	/// </summary>
	public const int PinchCode_ZoomP = 1;						// 1st BIT
	public const int PinchCode_ZoomM = 2;						// 2nd BIT
	public const int PinchCode_MoveL = 4;						// 3rd BIT
	public const int PinchCode_MoveU = 8;						// 4th BIT
	public const int PinchCode_MoveR = 16;						// 5th BIT
	public const int PinchCode_MoveD = 32;						// 6th BIT


    public MapSpec m_mapSpec;
    protected ControllerMode	m_CtrlMode		= ControllerMode.Ctrl_P1;
	/// <summary>
	/// Set from Time.time by ReSetLastInputTime.
	/// </summary>
	protected float 			m_LastInputTime = -1.0f;		// in game time !! not real time.

	public virtual Vector2 GetInputPosition()
	{
		return Vector2.zero;
	}

	public virtual bool IsActionPress()
	{
		return false;
	}

	public void ReSetLastInputTime()
	{
		m_LastInputTime = Time.time;
	}

	public bool IsIA()
	{
		return (m_CtrlMode == ControllerMode.Ctrl_IA);
	}

	public bool IsClient()
	{
		return (m_CtrlMode == ControllerMode.Ctrl_Online);
	}

    /// <summary>
    /// The base controller reports no pinch.
    /// </summary>
    public virtual int GetPinchMask(MapSpec map)
	{
		return 0;
	}

	public virtual bool GetPinchValue(ref Vector2 vMove, ref float fZoom)
	{
		return false;
	}
}
