using System.Collections;
using UnityEngine;

/// <summary>
/// Carries GameSingleton's shared moments to the other player of an online game: the level to
/// load, the popups and the presses on them, and the free edition's state. Each call goes over the
/// network as an RPC; the [RPC] methods are what the other side runs on receipt.
/// </summary>
public class NetworkLevelLoad : NetworkInterface
{
	private static int ToInt(bool b)
	{
		return b ? 1 : 0;
	}

	/// <summary>
	/// Loads the level here and on the other side.
	/// </summary>
	public void StartLevel(string sName)
	{
		Send("RpcLoadLevel", sName);
		Application.LoadLevel(sName);
	}

	/// <summary>
	/// What follows is for the new level's scripts: the messages wait until it is loaded and its
	/// scripts have started.
	/// </summary>
	[RPC]
	void RpcLoadLevel(string sName)
	{
		Network.isMessageQueueRunning = false;
		Application.LoadLevel(sName);
		StartCoroutine(ResumeMessages());
	}

	private IEnumerator ResumeMessages()
	{
		yield return null;
		yield return null;
		Network.isMessageQueueRunning = true;
	}

	public void ShowHelpPopup(bool bIsShow, SceneFrom Sce, bool bQuitEnable)
	{
		Send("RpcShowHelpPopup", ToInt(bIsShow), (int)Sce, ToInt(bQuitEnable));
	}

	[RPC]
	void RpcShowHelpPopup(int nShow, int nSce, int nQuitEnable)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (nShow != 0)
			gs.ShowHelp(true, (SceneFrom)nSce, gs.helpPopup != null ? gs.helpPopup.m_OnHelpDlg : null, nQuitEnable != 0);
		else if (gs.helpPopup != null)
			gs.helpPopup.PlayPressAction(true);
	}

	public void ShowTuto(bool bIsShow, SceneFrom Sce, int nChar, ARMY_SIDE As)
	{
		Send("RpcShowTuto", ToInt(bIsShow), (int)Sce, nChar, (int)As);
	}

	[RPC]
	void RpcShowTuto(int nShow, int nSce, int nChar, int nSide)
	{
		GameSingleton gs = GameSingleton.Instance;
		if (nShow != 0)
			gs.ShowTuto(true, (SceneFrom)nSce, null, nChar, (ARMY_SIDE)nSide);
		else if (gs.tutoPopup != null)
			gs.tutoPopup.PlayPressAction();
	}

	public void ShowInfoText(bool bIsShow, string sTxt, int nPopupMask)
	{
		Send("RpcShowInfoText", ToInt(bIsShow), sTxt, nPopupMask);
	}

	[RPC]
	void RpcShowInfoText(int nShow, string sTxt, int nPopupMask)
	{
		GameSingleton.Instance.ShowInfoTextWithOwnerAndDifferentTextForClient(nShow != 0, null, sTxt, sTxt, nPopupMask);
	}

	public void ShowYesNoPopup(bool bIsShow, string sTxt, int nPopupMask)
	{
		Send("RpcShowYesNoPopup", ToInt(bIsShow), sTxt, nPopupMask);
	}

	[RPC]
	void RpcShowYesNoPopup(int nShow, string sTxt, int nPopupMask)
	{
		GameSingleton.Instance.ShowYesNoPopupWithSeparateTextForClient(nShow != 0, sTxt, sTxt, null, null, nPopupMask);
	}

	public void SetInfoTextAlignement(int nAlignment)
	{
		Send("RpcSetInfoTextAlignement", nAlignment);
	}

	[RPC]
	void RpcSetInfoTextAlignement(int nAlignment)
	{
		GameSingleton.Instance.SetInfoPopupTextAlignement((SpriteText.Alignment_Type)nAlignment);
	}

	public void ChangeInfoPopupBtnText(string sTxtId, int nBtnId)
	{
		Send("RpcChangeInfoPopupBtnText", sTxtId, nBtnId);
	}

	[RPC]
	void RpcChangeInfoPopupBtnText(string sTxtId, int nBtnId)
	{
		GameSingleton.Instance.ChangeInfoPopupBtnText(sTxtId, nBtnId);
	}

	/// <summary>
	/// A client's press on the info popup, counted by the server.
	/// </summary>
	public void AddOnePopupPress(bool bConfirm)
	{
		Send("RpcAddOnePopupPress", ToInt(bConfirm));
	}

	[RPC]
	void RpcAddOnePopupPress(int nConfirm)
	{
		GameSingleton.Instance.ServerCheckOnePressOnInfoPopup(nConfirm != 0, false);
	}

	/// <summary>
	/// A client's press on the help or tutorial popup, counted by the server.
	/// </summary>
	public void AddOneHelpPopupPress(bool bConfirm)
	{
		Send("RpcAddOneHelpPopupPress", ToInt(bConfirm));
	}

	[RPC]
	void RpcAddOneHelpPopupPress(int nConfirm)
	{
		GameSingleton.Instance.ServerCheckOnePressOnHelpPopup(nConfirm != 0, false);
	}

	/// <summary>
	/// Asks the other side, the owner of the popup, to open the purchase offer.
	/// </summary>
	public void OpenInAppPopup(bool bCancelAccept)
	{
		Send("RpcOpenInAppPopup", ToInt(bCancelAccept));
	}

	[RPC]
	void RpcOpenInAppPopup(int nCancelAccept)
	{
		GameSingleton.Instance.OpenInAppPopup(nCancelAccept != 0);
	}

	public void SendClientFreemiumState()
	{
		Send("RpcClientFreemiumState", ToInt(GameSingleton.IsFreemiumVersion()));
	}

	[RPC]
	void RpcClientFreemiumState(int nFreemium)
	{
		GameSingleton.Instance.gameContext.m_NetInfo.SetClientFreemium(nFreemium != 0);
	}

	public void SendInAppPopupClose()
	{
		Send("RpcInAppPopupClose");
	}

	[RPC]
	void RpcInAppPopupClose()
	{
		GameSingleton.Instance.OnClientInAppClose();
	}

	/// <summary>
	/// Tells the other side's options screen who pressed Back (false: the other player).
	/// </summary>
	public void SetInfoMultiClick(bool bIsMe)
	{
		Send("RpcSetInfoMultiClick", ToInt(bIsMe));
	}

	[RPC]
	void RpcSetInfoMultiClick(int nIsMe)
	{
		MNU_Options options = (MNU_Options)FindObjectOfType(typeof(MNU_Options));
		if (options != null)
			options.ShowMultiInfo(nIsMe != 0);
	}

	/// <summary>
	/// The client's free edition state and its network version, for the server.
	/// </summary>
	public void SendClientFreemiumStateAndNetVersion()
	{
		Send("RpcClientFreemiumStateAndNetVersion", ToInt(GameSingleton.IsFreemiumVersion()), GameSingleton.Instance.m_GameSetting.nNetVersion);
	}

	[RPC]
	void RpcClientFreemiumStateAndNetVersion(int nFreemium, int nVersion)
	{
		RpcClientFreemiumState(nFreemium);
		GameSingleton.Instance.gameContext.m_NetInfo.SetClientVersion(nVersion);
	}

	/// <summary>
	/// A sound of the map played on the server, played on the same channel by the client.
	/// </summary>
	public void PlayMapSfx(int nId, bool bLoop, int nChannel)
	{
		Send("RpcPlayMapSfx", nId, ToInt(bLoop), nChannel);
	}

	[RPC]
	void RpcPlayMapSfx(int nId, int nLoop, int nChannel)
	{
		MapSpec.PlaySfx((MapAudio)nId, nLoop != 0, nChannel);
	}

	public void StopMapSfx(int nChannel)
	{
		Send("RpcStopMapSfx", nChannel);
	}

	[RPC]
	void RpcStopMapSfx(int nChannel)
	{
		MapSpec.StopSfx(nChannel);
	}

	/// <summary>
	/// An achievement won by the client's side, recorded on the client.
	/// </summary>
	public void SendAchievement(GameCenterAchievement Ach, int nAdd)
	{
		Send("RpcAchievement", (int)Ach, nAdd);
	}

	[RPC]
	void RpcAchievement(int nAch, int nAdd)
	{
		GameSingleton.Instance.AddAchievement((GameCenterAchievement)nAch, nAdd);
	}

	/// <summary>
	/// A sprite's animation started on the server, started on the client's copy.
	/// </summary>
	public void PlayPsAnim(GameObject obj, int nAnim)
	{
		if (GameSingleton.Instance.m_bIsOnlineGame)
			Send("RpcPlayPsAnim", obj.GetComponent<NetworkView>().viewID, nAnim);
	}

	[RPC]
	void RpcPlayPsAnim(NetworkViewID viewID, int nAnim)
	{
		NetworkView.Find(viewID).GetComponent<PackedSprite>().PlayAnim(nAnim);
	}

	/// <summary>
	/// An object that the server parented under the main camera, parented the same way on the client.
	/// </summary>
	public void SetChildrenToMainCamera(NetworkViewID viewID)
	{
		Send("RpcSetChildrenToMainCamera", viewID);
	}

	[RPC]
	void RpcSetChildrenToMainCamera(NetworkViewID viewID)
	{
		Tools.SetParentCamera(NetworkView.Find(viewID).gameObject, Camera.mainCamera.gameObject);
	}

	/// <summary>
	/// The other player has left the online game (its program quit or the connection was lost):
	/// the map stops, the server repairs and saves the game as it stands, the network is closed
	/// and the player is told, then goes back to the title. A disconnection that the game made
	/// itself (the end of the war, a cancelled wait) has already turned the online flag off.
	/// </summary>
	public void OnOtherPlayerLeft()
	{
		GameSingleton gs = GameSingleton.Instance;
		if (!gs.m_bIsOnlineGame)
			return;
		gs.m_bDirtyGame = true;
		if (gs.IsServer())
		{
			gs.CleanSaveWithDisconnect();
			gs.Save(true);
		}
		gs.CleanOnlineDisconnect();
		gs.ShowInfoText(true, OnOtherPlayerLeftPress, "Multi_Disconnect", GameSingleton.POPUPMASK_TXTID);
	}

	void OnOtherPlayerLeftPress()
	{
		GameSingleton.OnClosePopup();
		GameSingleton.Instance.LoadScene("Title");
	}
}
