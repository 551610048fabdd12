/*
 * Gathers a client player's map input and forwards it to the server over Unity networking. Update
 * runs only in client games: it reads a touch or mouse press and its position, limits presses to
 * one per TIME_TO_CLICK seconds, and reads pinch values from MapControllerPlayer. The send methods
 * call RPCs on the server only in online games. On the server, the matching RPC handlers store the
 * values in the public fields, unless m_mapSpec is set and rejects the input.
 */
using UnityEngine;

public class MapClientListener : MonoBehaviour
{
	public const float TIME_TO_CLICK = 0.3f;
	public bool 	m_bPress 		 = false;
	public Vector2	m_vPos			 = Vector2.zero;	
	public bool	 	m_bPinch 		= false;		// pinch gesture detected
	public Vector2	m_vPinchMove	= Vector2.zero;	// delta of pinch gesture
	public float	m_fZoom			= 1.0f;
	public float	m_fLastClickTime= 0.0f;

	public MapSpec  m_mapSpec;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		bool  bPress = false;
		Vector2 vPress = Vector2.zero;

		GameSingleton GameRef = GameSingleton.Instance;

		if (GameRef.m_bClientGame == true)
		{
			float fCurrentTime = Time.time;
			if (GameRef.IsPopupOpen() == true)
			{
				// Pushing the click timer forward while a popup is open means a press only counts
				// once the popup has been closed for more than TIME_TO_CLICK seconds.
				m_fLastClickTime = fCurrentTime;
			}
			else
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					// On iPhone a held touch reads as a press on every frame, so only the
					// TIME_TO_CLICK check below stops it repeating; with a mouse, only the frame
					// the left button goes down counts.
					bPress = (Input.touchCount >= 1);
					if (Input.touchCount > 0)
					{
						vPress = Tools.GetTouchPosition(Input.touches[0].position,true);
					}
				}
				else
				{
					if (Input.GetMouseButtonDown(0))
					{
						bPress = true;
					}
					vPress = Tools.GetTouchPosition(Input.mousePosition,true);
				}
				
				// only detect click every TIME_TO_CLICK
				// avoid sending press on click after zooming fingers 
				if ((bPress == true) && (fCurrentTime - m_fLastClickTime > TIME_TO_CLICK))
				{
					// With TIME_TO_CLICK at 0.3, a press at 10.0 s after one at 9.8 s is dropped
					// and does not restart the timer.
					m_fLastClickTime = fCurrentTime;
					SendPressAndPos(bPress,vPress);
				}
				
				Vector2 vMove = Vector2.zero;
				float fZoom = 1.0f;
				if (MapControllerPlayer.GetPinchValue_static(ref vMove,ref fZoom) == true)
				{
					SendPinchValue(vMove,fZoom);
				}
			}
		}
	}

	void OnPlayerDisconnected(NetworkPlayer player)
	{
		Debug.Log("Clean up after player " + player);
		// Removes the player's buffered RPCs and destroys the network objects they own before the
		// level loader is told the other player left.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
		GameSingleton.Instance.m_NetLvlLoad.OnOtherPlayerLeft();
	}

	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		GameSingleton.Instance.m_NetLvlLoad.OnOtherPlayerLeft();
	}


	// Client function
	private void SendPressAndPos( bool bPress, Vector2 vPos)
	{
		if (GameSingleton.Instance.m_bIsOnlineGame == false)
			return;

		// Sent to the server alone and not buffered: a press is over once the server has read it.
		networkView.RPC("SendPressAndPosRPC",RPCMode.Server, bPress, (Vector3)vPos);
	}	
	
	// Server side only
	[RPC]
	private void SendPressAndPosRPC( bool bPress, Vector3 vPos)
	{
		bool bValidInput = true;
		if (m_mapSpec != null)
		{
			// With no m_mapSpec every input is accepted; a rejected press leaves the previous
			// m_bPress and m_vPos unchanged.
			bValidInput = m_mapSpec.IsValidInput();
		}

		if (bValidInput)
		{
			m_bPress = bPress;
			m_vPos  = vPos;
		}
	}

	private void SendPinchValue( Vector2 vMove, float fZoom)
	{
		if (GameSingleton.Instance.m_bIsOnlineGame == false)
			return;

		// The move is cast to Vector3, with z left at 0, to match the RPC handler's parameter.
		networkView.RPC("SendPinchValueRPC",RPCMode.Server, (Vector3)vMove,fZoom);
	}	
	
	[RPC]
	private void SendPinchValueRPC(Vector3 vMove, float fZoom)
	{
		bool bValidInput = true;
		if (m_mapSpec != null)
		{
			bValidInput = m_mapSpec.IsValidInput();
		}

		Debug.Log ("#### SendPinchValueRPC : " + m_bPinch + " ## " + vMove + " ## " + fZoom + " ## " + bValidInput);

		if (bValidInput)
		{
			m_bPinch = true;
			m_vPinchMove = vMove;
			m_fZoom = fZoom;
		}
	}	

			
}
