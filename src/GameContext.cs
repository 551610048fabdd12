/*
 * Carries state shared across scenes: battle mode and origin scene, per-mode info records, network
 * match details and debug flags, plus helpers that play ambiance clips and build asset bundle
 * URLs. NetInfo holds the two-player network setup with the server at index 0 and the client at
 * index 1; SetInfo must run before the accessors that index PlayerInfoArray directly. Ambiance
 * playback goes through GameSingleton, looking clips up in its AssetHolder.
 */
using System;

using UnityEngine;


/// <summary>
/// Being a struct kept in the m_NetInfo field, calls made through that field change the stored
/// value in place.
/// </summary>
public struct NetInfo {
	
	public NetworkBehavior 	NetBehav;
	private OnlinePlayerInfo[] PlayerInfoArray;
	private int 	nEnvMask;
	public bool 	bIsVersionTest;
	
	public void Init() {
		NetBehav = NetworkBehavior.None;
		bIsVersionTest = false;
	}
	
	// call by client before launch
	public void SetInfo( ServerInfo info, bool bServer )
	{
		// Both slots are filled from one ServerInfo, and the client takes the side opposite the
		// server: bJoinNordist true puts the server on Nordist and the client on Secessionist.
		NetBehav = (bServer) ? NetworkBehavior.Server : NetworkBehavior.Client;
		
		nEnvMask = info.nEventMask;

		PlayerInfoArray = new OnlinePlayerInfo[2];
		
		PlayerInfoArray[0].Difficulty 	=	(GameDifficulty) info.nServerDiff;
		PlayerInfoArray[0].Side 		=	(info.bJoinNordist) ? ARMY_SIDE.AS_Nordist : ARMY_SIDE.AS_Secessionist ;
		PlayerInfoArray[0].bIsFreemiumPlayer = GameSingleton.IsFreemiumVersion();
		PlayerInfoArray[0].nNetVersion = info.nGameVersion;
		
		PlayerInfoArray[1].Difficulty 	=	(GameDifficulty) info.nClientDiff;
		PlayerInfoArray[1].Side 	=	(!info.bJoinNordist) ? ARMY_SIDE.AS_Nordist : ARMY_SIDE.AS_Secessionist ;
		PlayerInfoArray[1].bIsFreemiumPlayer = false;
		PlayerInfoArray[1].nNetVersion = 0;
		
		bIsVersionTest = false;
	}
	
	public ARMY_SIDE GetServerSide( )
	{
		if( PlayerInfoArray != null && PlayerInfoArray.Length > 0) return PlayerInfoArray[0].Side;
		return ARMY_SIDE.AS_Neutral;
	}
	
	public GameDifficulty GetDifficulty( int nId )
	{
		// With no array yet, or an id at or beyond its length, the result falls back to easy
		// difficulty.
		if( PlayerInfoArray != null && PlayerInfoArray.Length > nId) return PlayerInfoArray[nId].Difficulty;
		return GameDifficulty.GDiff_Easy;
	}
	
	public GameDifficulty GetDifficulty( ARMY_SIDE As)
	{	
		// Returns the difficulty of the first player found on the given side.
		if( PlayerInfoArray != null )
			for( int i = 0 ; i < PlayerInfoArray.Length ; i++)
				if( PlayerInfoArray[i].Side == As ) return PlayerInfoArray[i].Difficulty;
	
		return GameDifficulty.GDiff_Easy;
	}
	
	public int GetEnvMask() { return nEnvMask; }
	/// <summary>
	/// These accessors index PlayerInfoArray without a null check, so SetInfo has to run first.
	/// </summary>
	public void SetClientFreemium( bool bIsFreemium ){ PlayerInfoArray[1].bIsFreemiumPlayer = bIsFreemium; }
	public void SetClientVersion( int nVersion ) { PlayerInfoArray[1].nNetVersion = nVersion; }
	public int GetClientVersion(){ return PlayerInfoArray[1].nNetVersion; }
	
	public int GetServerVersion(){ return PlayerInfoArray[0].nNetVersion; }
	public void SetserverFreemium( bool bIsFreemium ){ PlayerInfoArray[0].bIsFreemiumPlayer = bIsFreemium; }
	public bool IsFreemiumPlayer(int nId)
	{
		if( PlayerInfoArray != null && PlayerInfoArray.Length > nId)
			return PlayerInfoArray[nId].bIsFreemiumPlayer;
		return false;	
	}

};

public class GameContext{
	
	// mode field
	public BattleMode 	m_BattleMode	= BattleMode.BM_PLvsPL;
	public SceneFrom 	m_FromScene;
	public bool 		m_bIsBattleReload;
	
	// Infos
	public BattleInfo		m_BattleInfo;
	public FortInfo			m_FortInfo;
	public TrainInfo		m_TrainInfo;
	public int				m_nStartDate;
	public EndInfo			m_EndInfo; 
	public NetInfo 			m_NetInfo;
	public HighRailWay		m_HighRailWayInfo;
	public int				BattleMapId = 1;
	public ScenarioInfo		m_StartScenarioInfo;
	public bool 			m_bIsDebugLaunch = true;
	
	
	public static bool	NET_USE_LOCALCONNECT = true;

	void OnLevelWasLoaded( int level )
	{
	}
	
	public GameContext()
	{
		m_NetInfo.Init();
	}
	
	public void PlayAmbiance( AudioClip clip)
	{
		if( clip == null ) return;
		
		GameSingleton.Instance.PlayAmbiance( clip);
		
	}

	public void PlayAmbiance(AmbScene scene)
	{
		GameSingleton gs 	= GameSingleton.Instance;
		// The scene value indexes MusicIdByScene, whose entry indexes GameAmbArray: scene value 4
		// maps to music id 0, so GameAmbArray[0] plays.
		AudioClip clip 		= gs.AssetHolder.GameAmbArray[gs.gameConfig.MusicIdByScene[(int)scene]];
		if( clip == null ) return;
		
		GameSingleton.Instance.PlayAmbiance( clip);
	}
	
	public void PlayRandomAmbiance()
	{
		AssetHolder holder = GameSingleton.Instance.AssetHolder;
		// Integer Random.Range excludes its upper bound, so for a non-empty array nIndex runs from
		// 0 to Length - 1.
		int nIndex = UnityEngine.Random.Range(0,holder.GameAmbArray.Length);
		
		if( holder.GameAmbArray[nIndex] == null ) return;
		
		PlayAmbiance( holder.GameAmbArray[nIndex]);
	}

	//------------ net system IOS ------------- MEGA IMPORTANT
	public static string GetAssetBundlePath(string sName)
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			return "file://"+ Application.dataPath +"/../"+ sName +".assetbundle";
		if( Application.platform == RuntimePlatform.Android )
			return "jar:file://"+ Application.dataPath +"!/External/"+ sName +".assetbundle";
		return "file://"+ Application.dataPath +"/../External/"+ sName +".assetbundle";
	}

}
