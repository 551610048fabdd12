using UnityEngine;

/// <summary>
/// The online client's input in a battle. The client makes it with Network.Instantiate; on the
/// client it sends each touch (as the touch controller reads them) and the retreat press to the
/// server, where m_Ctrl, the online controller of the client's army, carries them out.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class BattleClientListener : MonoBehaviour
{
	public BattleControllerOnline m_Ctrl;

	void Update()
	{
		if (!GameSingleton.Instance.m_bClientGame)
		{
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			foreach (Touch t in Input.touches)
			{
				SendTouch(Tools.GetTouchPosition(t.position, true), t.phase == TouchPhase.Began);
			}
		}
		else if (Input.GetMouseButton(0))
		{
			SendTouch(Tools.GetTouchPosition((Vector2)(Input.mousePosition), true), Input.GetMouseButtonDown(0));
		}
	}

	private void SendTouch(Vector2 vPos, bool bPress)
	{
		networkView.RPC("RpcTouchAtPos", RPCMode.Server, (Vector3)vPos, bPress);
	}

	public void SendRetreatPress()
	{
		networkView.RPC("RpcRetreatPress", RPCMode.Server);
	}

	// Server side: before the server links the controller, the input is dropped.
	[RPC]
	void RpcTouchAtPos(Vector3 vPos, bool bPress)
	{
		if (m_Ctrl != null)
		{
			m_Ctrl.SetTouchAtPos(vPos, bPress);
		}
	}

	[RPC]
	void RpcRetreatPress()
	{
		if (m_Ctrl != null)
		{
			m_Ctrl.m_bRetreatPress = true;
		}
	}
}
