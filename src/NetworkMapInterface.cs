using UnityEngine;
using System;

/// <summary>
/// Links the map scenes of the two players of an online game. The server mirrors on the client
/// what its map shows (countries, armies, popups, scenes, sounds, the view), and the client sends
/// its requests (ready, skip, menu, help, shop) to the server. Each call goes over the network as
/// an RPC; the [RPC] methods are what the other side runs on receipt. Objects made with
/// Network.Instantiate are named by the viewID of their NetworkView.
/// </summary>
public class NetworkMapInterface : NetworkInterface
{
	public MapSpec m_mapSpec;

	/// <summary>
	/// Set once the server has answered the client's ready call: the client repeats that call every
	/// frame until the answer comes, and answers after the first would set the client up again.
	/// </summary>
	bool m_bServerReady;

	private static int ToInt(bool b)
	{
		return b ? 1 : 0;
	}

	private static NetworkViewID ViewIdOf(GameObject obj)
	{
		return obj.GetComponent<NetworkView>().viewID;
	}

	private static ArmyInfo ToArmyInfo(int nMapId, int nSide, int nAlreadyPlay, int nInf, int nCav, int nArt)
	{
		ArmyInfo info = new ArmyInfo();
		info.nMapId = nMapId;
		info.nSide = (ARMY_SIDE)nSide;
		info.bAlreadyPlay = nAlreadyPlay != 0;
		info.nInf = nInf;
		info.nCav = nCav;
		info.nArt = nArt;
		return info;
	}

	/// <summary>
	/// The client is ready. The server answers once; the client then makes its input listener,
	/// and the map is built when the server knows it (RpcSetMapClientListener).
	/// </summary>
	public void SendServeurImReady()
	{
		SendServer("RpcClientReady");
	}

	[RPC]
	void RpcClientReady()
	{
		if (!m_bServerReady)
		{
			m_bServerReady = true;
			Send("RpcServerReady");
		}
	}

	[RPC]
	void RpcServerReady()
	{
		m_mapSpec.SetNetInitialized();
	}

	/// <summary>
	/// Gives the server the client's input listener (made with Network.Instantiate), then the
	/// server builds its map: its online controller takes the listener in InitController.
	/// </summary>
	public void SetMapClientListener(MapClientListener mapClientListener)
	{
		SendServer("RpcSetMapClientListener", mapClientListener.networkView.viewID);
	}

	[RPC]
	void RpcSetMapClientListener(NetworkViewID viewID)
	{
		m_mapSpec.SetClientListener(NetworkView.Find(viewID).GetComponent<MapClientListener>());
		m_mapSpec.InitMapScene();
	}

	/// <summary>
	/// The treasures, as MapTreasureMng.Init lists them ("mapId;gold" joined by '#').
	/// </summary>
	public void InitTreasure(string sTreasureList)
	{
		Send("RpcInitTreasure", sTreasureList);
	}

	[RPC]
	void RpcInitTreasure(string sTreasureList)
	{
		string[] treasures = sTreasureList.Split(new string[1]{"#"}, StringSplitOptions.RemoveEmptyEntries);
		TreasureInfo[] treasureArray = new TreasureInfo[treasures.Length];

		for (int i = 0; i < treasures.Length; ++i)
		{
			string[] infos = treasures[i].Split(new string[1]{";"}, StringSplitOptions.None);
			treasureArray[i] = new TreasureInfo(int.Parse(infos[1]), int.Parse(infos[0]));
		}

		GameSingleton.Instance.GetMapInfo().TreasureInfoArray = treasureArray;
	}

	public void DeleteTreasure(int nMapId)
	{
		Send("RpcDeleteTreasure", nMapId);
	}

	[RPC]
	void RpcDeleteTreasure(int nMapId)
	{
		GameSingleton.Instance.GetMapInfo().DeleteTreasure(nMapId);
	}

	public void SetParentCamera(NetworkViewID viewID)
	{
		Send("RpcSetParentCamera", viewID);
	}

	[RPC]
	void RpcSetParentCamera(NetworkViewID viewID)
	{
		m_mapSpec.SetParentCamera(NetworkView.Find(viewID).gameObject);
	}

	public void SetParentMap(NetworkViewID viewID)
	{
		Send("RpcSetParentMap", viewID);
	}

	[RPC]
	void RpcSetParentMap(NetworkViewID viewID)
	{
		m_mapSpec.SetParentMap(NetworkView.Find(viewID).gameObject);
	}

	/// <summary>
	/// Shows or hides the object here, and its copy on the other side.
	/// </summary>
	public void SetObjectActive(GameObject obj, bool bActive)
	{
		obj.renderer.enabled = bActive;
		Send("RpcSetObjectActive", ViewIdOf(obj), ToInt(bActive));
	}

	[RPC]
	void RpcSetObjectActive(NetworkViewID viewID, int nActive)
	{
		NetworkView.Find(viewID).gameObject.renderer.enabled = (nActive != 0);
	}

	public void PlayPsAnim(GameObject obj, int nAnimId)
	{
		Send("RpcPlayPsAnim", ViewIdOf(obj), nAnimId);
	}

	[RPC]
	void RpcPlayPsAnim(NetworkViewID viewID, int nAnimId)
	{
		NetworkView.Find(viewID).GetComponent<PackedSprite>().PlayAnim(nAnimId);
	}

	/// <summary>
	/// The "already played" marker of an army sprite: its child "PlayedArmy".
	/// </summary>
	public void SetArmyPlayed(GameObject armyObj, bool bPlayed)
	{
		Send("RpcSetArmyPlayed", ViewIdOf(armyObj), ToInt(bPlayed));
	}

	[RPC]
	void RpcSetArmyPlayed(NetworkViewID viewID, int nPlayed)
	{
		Transform PlayedArmy = NetworkView.Find(viewID).transform.Find("PlayedArmy");
		if (PlayedArmy != null)
			PlayedArmy.gameObject.SetActiveRecursively(nPlayed != 0);
	}

	public void SetTurnAnimation(ARMY_SIDE side, int nDiff)
	{
		Send("RpcSetTurnAnimation", (int)side, nDiff);
	}

	[RPC]
	void RpcSetTurnAnimation(int nSide, int nDiff)
	{
		m_mapSpec.SetTurn((ARMY_SIDE)nSide, nDiff);
	}

	public void UpdateDate(int nDate, bool bIsInit)
	{
		Send("RpcUpdateDate", nDate, ToInt(bIsInit));
	}

	[RPC]
	void RpcUpdateDate(int nDate, int nIsInit)
	{
		m_mapSpec.UpdateDate(nDate, nIsInit != 0);
	}

	/// <summary>
	/// The highlighted countries, sent as their ids joined by ';'.
	/// </summary>
	public void SetHLCountry(int[] armyArray)
	{
		string sIds = string.Empty;
		for (int i = 0; i < armyArray.Length; ++i)
			sIds += (i != 0 ? ";" : string.Empty) + armyArray[i];

		Send("RpcSetHLCountry", sIds);
	}

	[RPC]
	void RpcSetHLCountry(string sIds)
	{
		string[] ids = sIds.Split(new string[1]{";"}, StringSplitOptions.RemoveEmptyEntries);
		int[] array = new int[ids.Length];

		for (int i = 0; i < ids.Length; ++i)
			array[i] = int.Parse(ids[i]);

		m_mapSpec.SetHLList(array);
	}

	public void HideAllCountry()
	{
		Send("RpcHideAllCountry");
	}

	[RPC]
	void RpcHideAllCountry()
	{
		m_mapSpec.HideAllCountry();
	}

	/// <summary>
	/// The country's owner and colour on the client; the save and the rules stay on the server.
	/// </summary>
	public void SetCountrySide(int nId, ARMY_SIDE As, bool bShow)
	{
		Send("RpcSetCountrySide", nId, (int)As, ToInt(bShow));
	}

	[RPC]
	void RpcSetCountrySide(int nId, int nSide, int nShow)
	{
		Country c = m_mapSpec.GetCountry(nId);
		c.m_Infos.m_ArmySide = (ARMY_SIDE)nSide;
		c.UpdateCountrySide();
		c.ShowHide(nShow != 0);
	}

	public void ShowRailway(int nId, bool bShow, ARMY_SIDE side)
	{
		Send("RpcShowRailway", nId, ToInt(bShow), (int)side);
	}

	[RPC]
	void RpcShowRailway(int nId, int nShow, int nSide)
	{
		m_mapSpec.m_MapBoard.ShowHideRailway(nId, nShow != 0, nSide);
	}

	public void SetArmyGoldInfos(int nSide, int nMoney)
	{
		Send("RpcSetArmyGoldInfos", nSide, nMoney);
	}

	[RPC]
	void RpcSetArmyGoldInfos(int nSide, int nMoney)
	{
		m_mapSpec.GetGoldPopup().SetInfos(nSide, nMoney);
	}

	/// <summary>
	/// The bonus icons, in the mask that MapSpec.UpdateItemInfo(int) reads.
	/// </summary>
	public void SetItemInfos(int nItemMask)
	{
		Send("RpcSetItemInfos", nItemMask);
	}

	[RPC]
	void RpcSetItemInfos(int nItemMask)
	{
		m_mapSpec.UpdateItemInfo(nItemMask);
	}

	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		Send("RpcAddBonusInfo", nSide, (int)Si);
	}

	[RPC]
	void RpcAddBonusInfo(int nSide, int nSi)
	{
		m_mapSpec.AddBonusInfo(nSide, (ShopItemList)nSi);
	}

	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		Send("RpcUseBonusInfo", nSide, (int)Si);
	}

	[RPC]
	void RpcUseBonusInfo(int nSide, int nSi)
	{
		m_mapSpec.UseBonusInfo(nSide, (ShopItemList)nSi);
	}

	/// <summary>
	/// The army goes as its fields. A hide may come without an army: an empty one is sent.
	/// </summary>
	public void ShowArmyInfo(bool bShow, MapSpec.PopupArmyInfoPos PosType, ArmyInfo info)
	{
		ArmyInfo sent = (info != null) ? info : new ArmyInfo();
		Send("RpcShowArmyInfo", ToInt(bShow), (int)PosType, sent.nMapId, (int)sent.nSide, ToInt(sent.bAlreadyPlay), sent.nInf, sent.nCav, sent.nArt);
	}

	[RPC]
	void RpcShowArmyInfo(int nShow, int nPosType, int nMapId, int nSide, int nAlreadyPlay, int nInf, int nCav, int nArt)
	{
		m_mapSpec.ShowArmyInfo(nShow != 0, (MapSpec.PopupArmyInfoPos)nPosType, ToArmyInfo(nMapId, nSide, nAlreadyPlay, nInf, nCav, nArt));
	}

	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As, string fortName)
	{
		Send("RpcShowDefenderPopup", ToInt(bFortAttack), (int)As, fortName);
	}

	[RPC]
	void RpcShowDefenderPopup(int nFortAttack, int nSide, string fortName)
	{
		m_mapSpec.ShowDefenderPopup(nFortAttack != 0, (ARMY_SIDE)nSide, fortName);
	}

	public void SetEndArmyInfo(int nId, ArmyInfo info)
	{
		Send("RpcSetEndArmyInfo", nId, info.nMapId, (int)info.nSide, ToInt(info.bAlreadyPlay), info.nInf, info.nCav, info.nArt);
	}

	[RPC]
	void RpcSetEndArmyInfo(int nId, int nMapId, int nSide, int nAlreadyPlay, int nInf, int nCav, int nArt)
	{
		m_mapSpec.SetEndArmyInfo(nId, ToArmyInfo(nMapId, nSide, nAlreadyPlay, nInf, nCav, nArt));
	}

	public void SetArmyInfoResultAnim(int nId, int nResult)
	{
		Send("RpcSetArmyInfoResultAnim", nId, nResult);
	}

	[RPC]
	void RpcSetArmyInfoResultAnim(int nId, int nResult)
	{
		m_mapSpec.SetArmyInfoResultAnim(nId, (ArmyInfoPopup.BattleResult)nResult);
	}

	public void UpdateArmyInfoAnim(int nId, float fCoeff)
	{
		Send("RpcUpdateArmyInfoAnim", nId, fCoeff);
	}

	[RPC]
	void RpcUpdateArmyInfoAnim(int nId, float fCoeff)
	{
		m_mapSpec.UpdateArmyInfoAnim(nId, fCoeff);
	}

	/// <summary>
	/// Shows the attack popup with its chance and roll, or hides it (bShow false).
	/// </summary>
	public void ShowAttackPopup(bool bShow, ARMY_SIDE As, float fChance, float fValue)
	{
		Send("RpcShowAttackPopup", ToInt(bShow), (int)As, fChance, fValue);
	}

	[RPC]
	void RpcShowAttackPopup(int nShow, int nSide, float fChance, float fValue)
	{
		if (nShow != 0)
		{
			m_mapSpec.LaunchAttackPopup((ARMY_SIDE)nSide, fChance, fValue);
		}
		else
		{
			AttackPopup attackPopup = m_mapSpec.GetAttackPopup();
			if (attackPopup != null)
				attackPopup.ShowHide(false);
		}
	}

	public void UpdateAttackInfo(float fCoeff)
	{
		Send("RpcUpdateAttackInfo", fCoeff);
	}

	[RPC]
	void RpcUpdateAttackInfo(float fCoeff)
	{
		AttackPopup attackPopup = m_mapSpec.GetAttackPopup();
		if (attackPopup != null)
			attackPopup.SetAnimTime(fCoeff);
	}

	/// <summary>
	/// The train attack's attacker, for the client's TrainAttack scene.
	/// </summary>
	public void SetAttInfo(ARMY_SIDE AttackerSide, bool bIsDebugLaunch)
	{
		Send("RpcSetAttInfo", (int)AttackerSide, ToInt(bIsDebugLaunch));
	}

	[RPC]
	void RpcSetAttInfo(int nSide, int nIsDebugLaunch)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_TrainInfo.AttackerSide = (ARMY_SIDE)nSide;
		gameContext.m_bIsDebugLaunch = nIsDebugLaunch != 0;
	}

	/// <summary>
	/// The fort attack's attacker, for the client's FortCapture scene.
	/// </summary>
	public void SetFortInfo(ARMY_SIDE AttackerSide, bool bIsDebugLaunch)
	{
		Send("RpcSetFortInfo", (int)AttackerSide, ToInt(bIsDebugLaunch));
	}

	[RPC]
	void RpcSetFortInfo(int nSide, int nIsDebugLaunch)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_FortInfo.AttackerSide = (ARMY_SIDE)nSide;
		gameContext.m_bIsDebugLaunch = nIsDebugLaunch != 0;
	}

	/// <summary>
	/// The battlefield, for the client's Battle scene.
	/// </summary>
	public void SetBattleMapId(int nBattleMapId)
	{
		Send("RpcSetBattleMapId", nBattleMapId);
	}

	[RPC]
	void RpcSetBattleMapId(int nBattleMapId)
	{
		GameSingleton.Instance.gameContext.BattleMapId = nBattleMapId;
	}

	/// <summary>
	/// The end of the war as the client sees it, for its Ending scene.
	/// </summary>
	public void SetEndParamters(bool bIsWin, ARMY_SIDE ArmySide, GameDifficulty Diff, int nMonths)
	{
		Send("RpcSetEndParamters", ToInt(bIsWin), (int)ArmySide, (int)Diff, nMonths);
	}

	[RPC]
	void RpcSetEndParamters(int nIsWin, int nSide, int nDiff, int nMonths)
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		gameContext.m_EndInfo.bIsWin = nIsWin != 0;
		gameContext.m_EndInfo.ArmySide = (ARMY_SIDE)nSide;
		gameContext.m_EndInfo.Diff = (GameDifficulty)nDiff;
		gameContext.m_EndInfo.nMonths = nMonths;
	}

	public void InitMapEvent(ARMY_SIDE side, int nActualEvent, int nEventMapId, Vector2 v)
	{
		Send("RpcInitMapEvent", (int)side, nActualEvent, nEventMapId, (Vector3)v);
	}

	[RPC]
	void RpcInitMapEvent(int nSide, int nActualEvent, int nEventMapId, Vector3 vPos)
	{
		m_mapSpec.InitMapEvent((ARMY_SIDE)nSide, nActualEvent, nEventMapId, (Vector2)vPos);
	}

	public void PlayMapEvent(bool bLoop)
	{
		Send("RpcPlayMapEvent", ToInt(bLoop));
	}

	[RPC]
	void RpcPlayMapEvent(int nLoop)
	{
		m_mapSpec.PlayMapEvent(nLoop != 0);
	}

	public void StopMapEvent()
	{
		Send("RpcStopMapEvent");
	}

	[RPC]
	void RpcStopMapEvent()
	{
		m_mapSpec.StopMapEvent();
	}

	/// <summary>
	/// Plays the scene on the client's ScenePlayer with the server's side, money and variant.
	/// </summary>
	public void PlayScene(Sce_Type Sce, ARMY_SIDE armySide, int nMoney, int nVariante)
	{
		Send("RpcPlayScene", (int)Sce, (int)armySide, nMoney, nVariante);
	}

	[RPC]
	void RpcPlayScene(int nSce, int nSide, int nMoney, int nVariante)
	{
		m_mapSpec.m_ScenePlayer.PlayScene((Sce_Type)nSce, (ARMY_SIDE)nSide, nMoney, nVariante);
	}

	public void StopScene()
	{
		Send("RpcStopScene");
	}

	[RPC]
	void RpcStopScene()
	{
		m_mapSpec.StopScene();
	}

	public void AddScenePlayerMoney(int nMoneyId)
	{
		Send("RpcAddScenePlayerMoney", nMoneyId);
	}

	[RPC]
	void RpcAddScenePlayerMoney(int nMoneyId)
	{
		m_mapSpec.m_ScenePlayer.AddMoney(nMoneyId);
	}

	public void PlaySceSound(int nSndId, bool bLoop, int nChannel)
	{
		Send("RpcPlaySceSound", nSndId, ToInt(bLoop), nChannel);
	}

	[RPC]
	void RpcPlaySceSound(int nSndId, int nLoop, int nChannel)
	{
		m_mapSpec.m_ScenePlayer.PlaySound(nSndId, nLoop != 0, nChannel);
	}

	public void StopSceSound(int nSndId)
	{
		Send("RpcStopSceSound", nSndId);
	}

	[RPC]
	void RpcStopSceSound(int nSndId)
	{
		m_mapSpec.m_ScenePlayer.StopSound(nSndId);
	}

	/// <summary>
	/// The client's skip, menu and shop buttons, and whether its menu may open.
	/// </summary>
	public void EnableButtons(bool bEnable, bool bIsClientMenuPresent)
	{
		Send("RpcEnableButtons", ToInt(bEnable), ToInt(bIsClientMenuPresent));
	}

	[RPC]
	void RpcEnableButtons(int nEnable, int nIsClientMenuPresent)
	{
		m_mapSpec.EnableButtons(nEnable != 0, nIsClientMenuPresent != 0, false);
	}

	/// <summary>
	/// The text of the transition popup, which the client finds by its viewID.
	/// </summary>
	public void SetTransitionText(NetworkViewID viewID, string sTxt)
	{
		Send("RpcSetTransitionText", viewID, sTxt);
	}

	[RPC]
	void RpcSetTransitionText(NetworkViewID viewID, string sTxt)
	{
		m_mapSpec.SetTransitionText(viewID, sTxt);
	}

	/// <summary>
	/// Makes the client's button of that name blink.
	/// </summary>
	public void AddBlinkButton(string sBtnName)
	{
		Send("RpcAddBlinkButton", sBtnName);
	}

	[RPC]
	void RpcAddBlinkButton(string sBtnName)
	{
		m_mapSpec.AddBlinkButton(GameObject.Find(sBtnName).GetComponent<UIButton>());
	}

	public void RemoveBlinkButton(string sBtnName)
	{
		Send("RpcRemoveBlinkButton", sBtnName);
	}

	[RPC]
	void RpcRemoveBlinkButton(string sBtnName)
	{
		m_mapSpec.RemoveBlinkButton(GameObject.Find(sBtnName).GetComponent<UIButton>());
	}

	/// <summary>
	/// The zoom and pan of the map, as MapPinchManager.GetPinchValue gives them, put on the client's
	/// map background.
	/// </summary>
	public void SendPinchValues(Vector3 zoom, Vector3 pos)
	{
		Send("RpcSendPinchValues", zoom, pos);
	}

	[RPC]
	void RpcSendPinchValues(Vector3 zoom, Vector3 pos)
	{
		Transform map = m_mapSpec.m_MapBoard.BackGroundMap.transform;
		map.localScale = new Vector3(zoom.x, zoom.y, map.localScale.z);
		map.localPosition = pos;
	}

	/// <summary>
	/// The client's skip press, played by the server if it is the client's turn.
	/// </summary>
	public void OnSkipButtonPress()
	{
		SendServer("RpcOnSkipButtonPress");
	}

	[RPC]
	void RpcOnSkipButtonPress()
	{
		m_mapSpec.OnClientSkipButtonPress();
	}

	/// <summary>
	/// Opens the menu on the other side, where the player who pressed it is not the owner.
	/// </summary>
	public void OpenMenu()
	{
		Send("RpcOpenMenu");
	}

	[RPC]
	void RpcOpenMenu()
	{
		m_mapSpec.OpenMenu(false);
	}

	/// <summary>
	/// The client's help request from the menu, run by the server.
	/// </summary>
	public void OnTuto()
	{
		SendServer("RpcOnTuto");
	}

	[RPC]
	void RpcOnTuto()
	{
		m_mapSpec.OnTuto();
	}

	/// <summary>
	/// Opens or closes the shop on the other side, which only watches it.
	/// </summary>
	public void ShowHideShop(bool bShow, ARMY_SIDE TurnSide)
	{
		Send("RpcShowHideShop", ToInt(bShow), (int)TurnSide);
	}

	[RPC]
	void RpcShowHideShop(int nShow, int nSide)
	{
		ARMY_SIDE As = (ARMY_SIDE)nSide;
		m_mapSpec.GetShopPopup().ShowHide(nShow != 0, false, false, GameSingleton.Instance.GetArmyMoney(As), As);
	}

	/// <summary>
	/// The client wants to open the shop: the server answers with TellClientMoney.
	/// </summary>
	public void AskServerAboutMyMoney()
	{
		SendServer("RpcAskServerAboutMyMoney");
	}

	[RPC]
	void RpcAskServerAboutMyMoney()
	{
		m_mapSpec.AskServerAboutMyMoney();
	}

	/// <summary>
	/// The gold and stock (bit i: the item of ShopItemList value i) of the side on turn, and the
	/// client's shop opens.
	/// </summary>
	public void TellClientMoney(int nMoney, ARMY_SIDE TurnSide, int nMask)
	{
		Send("RpcTellClientMoney", nMoney, (int)TurnSide, nMask);
	}

	[RPC]
	void RpcTellClientMoney(int nMoney, int nSide, int nMask)
	{
		m_mapSpec.ShowHideClientShop(nMoney, (ARMY_SIDE)nSide, nMask);
	}

	/// <summary>
	/// The client's purchase, made by the server's shop: it spends the gold and applies the item.
	/// </summary>
	public void AskServerToBuy(ShopItemList ItemType)
	{
		SendServer("RpcAskServerToBuy", (int)ItemType);
	}

	[RPC]
	void RpcAskServerToBuy(int nItemType)
	{
		m_mapSpec.GetShopPopup().BuyItem((ShopItemList)nItemType);
	}

	public void SetItemBlinking(ShopItemList Si)
	{
		Send("RpcSetItemBlinking", (int)Si);
	}

	[RPC]
	void RpcSetItemBlinking(int nSi)
	{
		m_mapSpec.GetShopPopup().SetItemBlinking((ShopItemList)nSi);
	}

	/// <summary>
	/// The shop owner's scroll, followed by the other side.
	/// </summary>
	public void SetShopScrollPosition(float fLastScrollPosition)
	{
		Send("RpcSetShopScrollPosition", fLastScrollPosition);
	}

	[RPC]
	void RpcSetShopScrollPosition(float fScrollPosition)
	{
		m_mapSpec.GetShopPopup().SetScrollPosition(fScrollPosition);
	}

	/// <summary>
	/// The client's press on an item's help, shown by the server to both players.
	/// </summary>
	public void ShowItemHelp(ShopItemList ItemType)
	{
		SendServer("RpcShowItemHelp", (int)ItemType);
	}

	[RPC]
	void RpcShowItemHelp(int nItemType)
	{
		m_mapSpec.ShowItemHelp((ShopItemList)nItemType);
	}
}
