/*
 * Plays short sprite-and-sound cutscenes (bank opening and closing, train, battle, fort, army
 * march) as children of the main camera. PlayScene builds the sprites for a scene type in
 * m_PsList, fills a timed sound schedule and resets the scene clock. A caller then polls IsPlaying
 * on the host side, or ClientPlaying on a networked client, each frame until it returns false.
 * Sprites are destroyed by the polling methods, StopScene, ForceStopScene or DestroyPs. When the
 * map's network behaviour is Server, sounds started or stopped here are forwarded through the
 * map's network interface.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScenePlayer : MonoBehaviour
{
	/// <summary>
	/// Number of AudioSource components added in InitializeSoundSource; valid channel indices run
	/// from 0 to SOUND_SOURCES - 1.
	/// </summary>
	public int		SOUND_SOURCES	= 4;
	public float	FORT_ANIM_TIME	 = 3f;
	public float	BANK_ANIM_TIME	 = 2f;
	public float	SOLDIER_SPEED	 = 600;
	public float	FORT_FLAG_MOVE	 = 60.0f;
	public float	GOLD_Z			 = 97f;
	public const float	GOLD_OFFSETX	= 5.0f;
	public const float	GOLD_OFFSETY	= 1.0f;

	public const float ArmyMoveSpeed = 150.0f;
	public const float BkgMoveSpeed = 50.0f;

	/// <summary>
	/// Durations in seconds of the soldier variant of the bank-open scene, in order: wait, start
	/// the soldier animation, then move the soldier down.
	/// </summary>
	public readonly float[] SOLDIER_ANIM_TIME = { 0.6f, 0.13f, 1.27f };
	/// <summary>
	/// Durations in seconds of the fort-complete flag phases: hold, lower, swap animation and
	/// raise, hold.
	/// </summary>
	public readonly float[] FORT_ANIM_TIMEARRAY = { 0.7f, 0.8f, 0.8f, 0.7f };
	public Camera			m_MainCamera;

	/// <summary>
	/// One offset per gold column; GetMoneyPosition picks the entry with nMoneyId % 5.
	/// </summary>
	public Vector2[] m_GoldBagOffset = {
										new Vector2( -19f, 37f ),
										new Vector2(  17f, 37f ),
										new Vector2(  52f, 37f ),
										new Vector2( -11f, -18f ),
										new Vector2(  34f, -18f )
									};

	/// <summary>
	/// Prefabs indexed by (int)Sce_Ps; an index past the end or an empty slot makes InstantiatePs
	/// return null.
	/// </summary>
	public PackedSprite[]	m_SceArray		= new PackedSprite[0];
	public Sprite[]			m_SceSpriteArray	= new Sprite[0];
	public AudioClip[]		m_SoundArray	= new AudioClip[0];
	public bool				m_bIsPirates = false;

	/// <summary>
	/// Sce_Count marks that no scene is active; ClientPlaying returns false at once in that state.
	/// </summary>
	private Sce_Type		m_ActualScene = Sce_Type.Sce_Count;
	/// <summary>
	/// Order matters: the polling code reaches sprites by fixed index, such as 0 for the main
	/// sprite and 2 for the bank background or fort flag, and AddBorder copies element 0's
	/// position.
	/// </summary>
	private List< PackedSprite >	m_PsList	= new List< PackedSprite >();
	private int				m_AnimVariante	= 0;
	/// <summary>
	/// Time.time when the current scene started; every phase and sound time is measured from it.
	/// </summary>
	private float			m_fAnimTimer	= 0.0f;
	private int				m_AnimStep		= 0;
	/// <summary>
	/// World Y recorded at scene set-up. The soldier and flag animations offset from it instead of
	/// accumulating per frame.
	/// </summary>
	private float			m_fStartY		= 0.0f;
	private Sprite			m_SpriteBkg		= null;

	protected AudioSource[]	m_AudioSource;
	private SceneSound[]	m_SceneSoundArray;
	private MapSpec			m_mapSpec = null;

	// Use this for initialization
	void Start () {

		// Audio sources must exist before any PlaySound or StopSound call, because both index
		// m_AudioSource directly.
		InitializeSoundSource();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void			SetMapSpec( MapSpec map ) { m_mapSpec = map; }
	
	/// <summary>
	/// Adds SOUND_SOURCES AudioSource components to this game object, so running it twice adds a
	/// second set.
	/// </summary>
	public void			InitializeSoundSource() {

		m_AudioSource = new AudioSource[ SOUND_SOURCES ];
		for( int i = 0; i < SOUND_SOURCES; i++ )
			m_AudioSource[ i ] = this.gameObject.AddComponent< AudioSource >();
	}

	/// <summary>
	/// Plays clip nSndId on the first idle source and returns that source's index. It returns -1 if
	/// the id is out of range, the clip slot is empty, or every source is busy. Volume comes from
	/// the saved SFX option.
	/// </summary>
	public int			PlaySound( int nSndId, bool bLoop ) {

		if ( nSndId >= 0 && nSndId < m_SoundArray.Length && m_SoundArray[ nSndId ] != null ) {
				
				for( int i = 0; i < SOUND_SOURCES; i++ ) {
				
					if ( m_AudioSource[ i ] != null && !m_AudioSource[ i ].isPlaying ) {
						
						m_AudioSource[ i ].clip = m_SoundArray[ nSndId ];
						m_AudioSource[ i ].volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
						m_AudioSource[ i ].loop = bLoop;
						m_AudioSource[ i ].Play();
						
						// The server sends the chosen channel along so a client can use the
						// three-argument overload on the same index.
						if ( m_mapSpec != null && m_mapSpec.m_NetBehavior == NetworkBehavior.Server )
							m_mapSpec.m_NetInterface.PlaySceSound( nSndId, bLoop, i );
						
						return i;
					}
				}
		}
		
		return -1;
		
	}
	
	/// <summary>
	/// Plays on the given channel even if it is busy, replacing its clip. nChannel must be a valid
	/// source index. This overload sends nothing over the network.
	/// </summary>
	public int PlaySound(int nSndId, bool bLoop, int nChannel) {
		if ( nSndId >= 0 && nSndId < m_SoundArray.Length &&
			m_SoundArray[ nSndId ] != null && m_AudioSource[ nChannel ] != null ) {
			
			m_AudioSource[ nChannel ].clip = m_SoundArray[ nSndId ];
			m_AudioSource[ nChannel ].volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
			m_AudioSource[ nChannel ].loop = bLoop;
			m_AudioSource[ nChannel ].Play();
			return nChannel;
		}
		return -1;
	}

	/// <summary>
	/// The argument is used as an audio source index, not a clip id. With -1 every playing source
	/// is stopped. The server forwards the call before stopping locally.
	/// </summary>
	public void StopSound(int nSndId) {
		
		if ( m_mapSpec != null && m_mapSpec.m_NetBehavior == NetworkBehavior.Server )
			m_mapSpec.m_NetInterface.StopSceSound( nSndId );
		
		if ( nSndId == -1 ) {
			for (int i = 0; i < SOUND_SOURCES; i++) {
				if (m_AudioSource[i] != null && m_AudioSource[i].isPlaying) {
					m_AudioSource[i].Stop();
				}
			}
		}
		else if ( m_AudioSource[nSndId] != null && m_AudioSource[nSndId].isPlaying ) {
			m_AudioSource[nSndId].Stop();
		}
	}
	
	/// <summary>
	/// Destroys a snapshot of the list, so destroying objects never changes the collection being
	/// iterated, then clears the list and destroys the army background sprite if it exists.
	/// </summary>
	private void		DestroyPs() {

		PackedSprite[] PsArray = m_PsList.ToArray();
		
		foreach( PackedSprite rPs in PsArray )
			Destroy( rPs.gameObject );
		
		m_PsList.Clear();

		if ( m_SpriteBkg != null ) {
			Destroy( m_SpriteBkg.gameObject );
			m_SpriteBkg = null;
		}
		
	}
	
	/// <summary>
	/// m_AnimVariante is stored before the Init call because InitOpenBankScene reads it and may
	/// reset it to 0 for pirates. Unknown types build nothing but still become the active scene.
	/// </summary>
	public void		PlayScene( Sce_Type sType, ARMY_SIDE As, int nMoney, int nVariante ) {
		
		m_AnimVariante = nVariante;

		switch( sType ) {
			case Sce_Type.Sce_BankOpen:		InitOpenBankScene( As, nMoney );					break;
			case Sce_Type.Sce_BankClose:	InitCloseBankScene();		break;
			case Sce_Type.Sce_TrainMove:	InitTrainScene();			break;
			case Sce_Type.Sce_TrainAttack:	InitTrainAttack( As );		break;
			case Sce_Type.Sce_Battle:		InitBattle( As );			break;
			case Sce_Type.Sce_FortAttack:	InitFortAttack( As );		break;
			case Sce_Type.Sce_FortComplete:	InitFortComplete( As );		break;
			case Sce_Type.Sce_ArmyMove:		InitArmyMove( As );			break;
			default:														break;				
		}

		// The clock restarts after set-up, so sound start times and phase times count from the end
		// of construction.
		m_fAnimTimer = Time.time;
		m_AnimStep = 0;
		m_ActualScene = sType;

	}
	
	/// <summary>
	/// Only the looping train and army scenes are torn down here; the other scenes clean up when
	/// polled. The scene is then marked inactive in every case.
	/// </summary>
	public void		StopScene() {
	
		switch (m_ActualScene) {
			case Sce_Type.Sce_TrainMove :
			case Sce_Type.Sce_ArmyMove:
				StopSound( -1 );
				DestroyPs();
				break;
		}
		m_ActualScene = Sce_Type.Sce_Count;
	}
	
	/// <summary>
	/// Unlike StopScene, this always stops every channel and destroys every sprite, whatever scene
	/// is running.
	/// </summary>
	public void		ForceStopScene() {

		StopSound( -1 );
		DestroyPs();
		m_ActualScene = Sce_Type.Sce_Count;
	}
	
	/// <summary>
	/// Snapshots the list before adding, so element 0 is the scene's first sprite and not the
	/// border itself. The border takes that sprite's world position; with an empty list it keeps
	/// its prefab position.
	/// </summary>
	public void		AddBorder() {
		
		PackedSprite[]	PsArray = m_PsList.ToArray();
		
		PackedSprite Ps = InstantiatePs( Sce_Ps.Sce_Border );
							
		m_PsList.Add( Ps );
		
		if ( PsArray.Length > 0 )
			Ps.gameObject.transform.position = PsArray[ 0 ].gameObject.transform.position;
		
	}
	
	/// <summary>
	/// List order becomes bank, soldier, background, border, then one gold sprite per coin. The
	/// close scene later reuses element 0.
	/// </summary>
	public void		InitOpenBankScene( ARMY_SIDE As, int nMoney ) {
		
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs( Sce_Ps.Sce_PsBank );
		Ps.PlayAnim( 0 );		
		m_PsList.Add( Ps );
		
		Ps = InstantiatePs( ( As == ARMY_SIDE.ARMY_SELF ? Sce_Ps.Sce_PsSoldier : Sce_Ps.Sce_PsSoldierB ) );
		if ( m_bIsPirates ) {
			m_AnimVariante = 0;
			Ps.PlayAnim( 0 );
		}
		m_PsList.Add( Ps );
		
		Ps = InstantiatePs( Sce_Ps.Sce_PsBankBkg );
		if ( m_bIsPirates ) {
			Ps.PlayAnim( 0 );
		}
		m_PsList.Add( Ps );
		
		AddBorder();
		
		// Ps is the background sprite here. The soldier at index 1 is later positioned relative to
		// this Y.
		m_fStartY = Ps.transform.position.y;				
		
		// -1 means read the army's current money from the game singleton.
		if ( nMoney == -1 ) {
			nMoney = GameSingleton.Instance.GetArmyMoney( As );
		}

		for( int i = 0; i < nMoney; ++i ) {
			AddMoney( i );
		}
		
		// The schedule length is 3 + m_AnimVariante, so only variante 1 adds the fourth entry
		// filled below. The ids index m_SoundArray.
		m_SceneSoundArray = new SceneSound[ 3 + m_AnimVariante ];
		m_SceneSoundArray[ 0 ].nSndId = 6;
		m_SceneSoundArray[ 0 ].bPlayed = false;
		m_SceneSoundArray[ 0 ].bLoop = false;
		m_SceneSoundArray[ 0 ].fStartTime = 0.0f;
		m_SceneSoundArray[ 1 ].nSndId = 7;
		m_SceneSoundArray[ 1 ].bPlayed = false;
		m_SceneSoundArray[ 1 ].bLoop = false;
		m_SceneSoundArray[ 1 ].fStartTime = 0.26f;
		m_SceneSoundArray[ 2 ].nSndId = 8;
		m_SceneSoundArray[ 2 ].bPlayed = false;
		m_SceneSoundArray[ 2 ].bLoop = false;
		m_SceneSoundArray[ 2 ].fStartTime = 0.46f;
		if ( m_AnimVariante == 1 ) {
			m_SceneSoundArray[ 3 ].nSndId = 9;
			m_SceneSoundArray[ 3 ].bPlayed = false;
			m_SceneSoundArray[ 3 ].bLoop = false;
			m_SceneSoundArray[ 3 ].fStartTime = 0.65f;
		}
	}
	
	/// <summary>
	/// Does not rebuild the list. It plays the closing animation on the bank sprite left by
	/// InitOpenBankScene, so that scene must have run and not been destroyed. The close sound times
	/// are ordered differently from the open ones.
	/// </summary>
	public void		InitCloseBankScene() {

		PackedSprite[]	PsArray = m_PsList.ToArray();

		if ( PsArray.Length > 0 ) {
			if ( m_bIsPirates )
				PsArray[ 0 ].PlayAnim( 1 );
			else PsArray[ 0 ].PlayAnimInReverse( 0 );
		}

			
		m_SceneSoundArray = new SceneSound[ 3 ];
		m_SceneSoundArray[ 0 ].nSndId = 6;
		m_SceneSoundArray[ 0 ].bPlayed = false;
		m_SceneSoundArray[ 0 ].bLoop = false;
		m_SceneSoundArray[ 0 ].fStartTime = 0.74f;
		m_SceneSoundArray[ 1 ].nSndId = 7;
		m_SceneSoundArray[ 1 ].bPlayed = false;
		m_SceneSoundArray[ 1 ].bLoop = false;
		m_SceneSoundArray[ 1 ].fStartTime = 0.55f;
		m_SceneSoundArray[ 2 ].nSndId = 8;
		m_SceneSoundArray[ 2 ].bPlayed = false;
		m_SceneSoundArray[ 2 ].bLoop = false;
		m_SceneSoundArray[ 2 ].fStartTime = 0.0f;
		
	}

	/// <summary>
	/// Builds no sound schedule; whatever m_SceneSoundArray holds is left as it is.
	/// </summary>
	public void		InitTrainScene() {

		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs( Sce_Ps.Sce_PsTrain );
		Ps.PlayAnim( 0 );
		m_PsList.Add( Ps );
		
		AddBorder();
		
	}
	
	/// <summary>
	/// The first two sounds loop from 0.1 s, and the third starts at 3.1 s without looping.
	/// IsPlaying stops every channel when the train animation ends.
	/// </summary>
	public void		InitTrainAttack( ARMY_SIDE As ) {
	
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs( ( As == ARMY_SIDE.ARMY_SELF ? Sce_Ps.Sce_PsTrainAliado : Sce_Ps.Sce_PsTrainEnemigo ) );
		Ps.PlayAnim( 0 );
		m_PsList.Add( Ps );
		
		AddBorder();
		
		m_SceneSoundArray = new SceneSound[ 3 ];
		m_SceneSoundArray[ 0 ].nSndId = 1;
		m_SceneSoundArray[ 0 ].bPlayed = false;
		m_SceneSoundArray[ 0 ].bLoop = true;
		m_SceneSoundArray[ 0 ].fStartTime = 0.1f;
		m_SceneSoundArray[ 1 ].nSndId = 2;
		m_SceneSoundArray[ 1 ].bPlayed = false;
		m_SceneSoundArray[ 1 ].bLoop = true;
		m_SceneSoundArray[ 1 ].fStartTime = 0.1f;
		m_SceneSoundArray[ 2 ].nSndId = 3;
		m_SceneSoundArray[ 2 ].bPlayed = false;
		m_SceneSoundArray[ 2 ].bLoop = false;
		m_SceneSoundArray[ 2 ].fStartTime = 3.1f;
	}
	
	/// <summary>
	/// Four marching troop sprites are parented to the scrolling background. The border, added
	/// last, is the only sprite left directly under the camera.
	/// </summary>
	public void		InitArmyMove( ARMY_SIDE As ) {
	
		m_PsList.Clear();

		for ( int i = 0; i < 4; ++i ) {
			PackedSprite Ps = InstantiatePs( ( As == ARMY_SIDE.ARMY_SELF ? Sce_Ps.Sce_EscenaTropaAliados : Sce_Ps.Sce_EscenaTropaEnemigos )  );
			Ps.PlayAnim( 0 );
			m_PsList.Add( Ps );
		}
	
		m_SpriteBkg = InstantiateSprite( Sce_Sprite.Sce_ArmyMoveBkg ); 
		
		AddBorder();

		float fOffSetY = Tools.IsLowResolution() ? 150.0f : 105.0f;
		Vector3 v = new Vector3( 0, fOffSetY, 20 );

		m_SpriteBkg.transform.localPosition = v;

		PackedSprite[]	PsArray = m_PsList.ToArray();
		int nCount = PsArray.Length;

		for ( int i = 0; i < nCount; ++i ) {
			
			// The last element is the border from AddBorder; it takes the background's position
			// rather than a troop placement.
			if ( i == ( nCount - 1 ) ) {
				PsArray[ i ].gameObject.transform.localPosition = v;
			}
			else {
			
				PsArray[ i ].transform.parent = m_SpriteBkg.transform;
				
				// Example: an offset of -30 gives z = -0.4 and scale 0.8, while 15 gives z = 0.05
				// and scale 0.35, so lower troops are drawn larger.
				fOffSetY = UnityEngine.Random.Range( -30f, 15f );
				PsArray[ i ].transform.localPosition = new Vector3( -256, fOffSetY, -0.1f + fOffSetY / 100.0f );
				
				float fScale = 0.5f - fOffSetY / 100.0f;
				
				PsArray[ i ].transform.localScale = new Vector3( fScale, fScale, fScale );

			}
			
		}
		
	}
	/// <summary>
	/// Variant chosen by side. The scene ends when the animation stops (see IsPlaying).
	/// </summary>
	public void		InitBattle( ARMY_SIDE As ) {
		
		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs( ( As == ARMY_SIDE.ARMY_SELF ? Sce_Ps.Sce_PsBattle : Sce_Ps.Sce_PsBattleB ) );
		Ps.PlayAnim( 0 );
		m_PsList.Add( Ps );
		
		AddBorder();
		
		m_SceneSoundArray = new SceneSound[ 2 ];
		m_SceneSoundArray[ 0 ].nSndId = 4;
		m_SceneSoundArray[ 0 ].bPlayed = false;
		m_SceneSoundArray[ 0 ].bLoop = false;
		m_SceneSoundArray[ 0 ].fStartTime = 0.1f;
		m_SceneSoundArray[ 1 ].nSndId = 5;
		m_SceneSoundArray[ 1 ].bPlayed = false;
		m_SceneSoundArray[ 1 ].bLoop = false;
		m_SceneSoundArray[ 1 ].fStartTime = 0.1f;
		
	}
	
	/// <summary>
	/// Order bg, fg, flag, border; the flag is at index 2, which fort-complete animates. Animation
	/// 1 plays for ARMY_SELF and 0 otherwise.
	/// </summary>
	public void		InitFortAttack( ARMY_SIDE As ) {

		m_PsList.Clear();
		
		PackedSprite Ps = InstantiatePs( Sce_Ps.Sce_PsFortBg );
		m_PsList.Add( Ps );
		
		Ps = InstantiatePs( Sce_Ps.Sce_FortFg );
		m_PsList.Add( Ps );
		
		Ps = InstantiatePs( Sce_Ps.Sce_FortFlag );
		Ps.PlayAnim( ( As == ARMY_SIDE.ARMY_SELF ? 1 : 0 ) );
		m_fStartY = Ps.transform.position.y;
		m_PsList.Add( Ps );
		
		AddBorder();
		
		m_SceneSoundArray = new SceneSound[ 1 ];
		m_SceneSoundArray[ 0 ].nSndId = 0;
		m_SceneSoundArray[ 0 ].bPlayed = false;
		m_SceneSoundArray[ 0 ].bLoop = false;
		m_SceneSoundArray[ 0 ].fStartTime = 0.5f;
	}
	
	/// <summary>
	/// Shares the fort-attack set-up; only the polling differs, moving the flag through
	/// FORT_ANIM_TIMEARRAY.
	/// </summary>
	public void		InitFortComplete( ARMY_SIDE As ) {

		InitFortAttack( As );
	}
	
	/// <summary>
	/// Instantiate keeps the world transform when the parent is set, so the prefab's local scale
	/// and position are restored afterwards to act as offsets from the camera.
	/// </summary>
	public PackedSprite		InstantiatePs( Sce_Ps sType ) {
		
		int nIndex = (int) sType;
		
		if ( nIndex < m_SceArray.Length && m_SceArray[ nIndex ] != null ) {
		
			PackedSprite Ps = Instantiate( m_SceArray[ nIndex ] ) as PackedSprite;
			
			Vector3 vScale = Ps.gameObject.transform.localScale;
			Vector3 vPos = Ps.gameObject.transform.localPosition;
			
			if ( m_MainCamera != null ) {
				Ps.gameObject.transform.parent = m_MainCamera.transform;

				Ps.gameObject.transform.localScale = vScale;
				Ps.gameObject.transform.localPosition = vPos;
			}
			
			return Ps;
		}
		
		return null;
	}

	/// <summary>
	/// Same as InstantiatePs but for Sprite prefabs indexed by (int)Sce_Sprite.
	/// </summary>
	public Sprite		InstantiateSprite( Sce_Sprite sType ) {
		
		int nIndex = (int) sType;
		
		if ( nIndex < m_SceSpriteArray.Length && m_SceSpriteArray[ nIndex ] != null ) {
			
			Sprite Ps = Instantiate( m_SceSpriteArray[ nIndex ] ) as Sprite;
			
			Vector3 vScale = Ps.gameObject.transform.localScale;
			Vector3 vPos = Ps.gameObject.transform.localPosition;
			
			if ( m_MainCamera != null ) {
				Ps.gameObject.transform.parent = m_MainCamera.transform;

				Ps.gameObject.transform.localScale = vScale;
				Ps.gameObject.transform.localPosition = vPos;
			}
			
			return Ps;
		}
		
		return null;
	}
	
	/// <summary>
	/// Advances the active scene by one frame and returns true while it runs. On the ending frame
	/// it returns false and sets bDestroyPs when its sprites were destroyed. Bank-open keeps its
	/// sprites for InitCloseBankScene. Scheduled sounds fire before the scene logic.
	/// </summary>
	public bool IsPlaying( ref bool bDestroyPs ) {
					
		float fTimer = Time.time;
		PackedSprite[]	PsArray = m_PsList.ToArray();
		
		bool bFinished = false;
		int nAnim = 0;
		
		float fElapsedTime = fTimer - m_fAnimTimer;
		bDestroyPs = false;
		
		UpdateSound( fElapsedTime );
		
		switch( m_ActualScene ) {
			case Sce_Type.Sce_BankOpen:
			{

				// VERSION VUELAN MONEDAS
				if ( m_AnimVariante == 0 ) {
				
					if ( !PsArray[ 0 ].IsAnimating() )
						bFinished = true;
				}
				else {
				
					// VERSION ENTRA SOLDADO
				
					for ( ; nAnim < SOLDIER_ANIM_TIME.Length && ( fElapsedTime > SOLDIER_ANIM_TIME[ nAnim ] ); ++nAnim )
						fElapsedTime -= SOLDIER_ANIM_TIME[ nAnim ];

					// The loop above subtracts whole phases. At 0.8 s elapsed it removes 0.6 and
					// 0.13, leaving 0.07 in phase 2, so the soldier sits 0.07 * 600 = 42 below
					// m_fStartY. After all three phases nAnim is 3 and nothing moves.
					if ( nAnim < SOLDIER_ANIM_TIME.Length ) {

						switch ( nAnim ) {

							case 1: {
									// The check against m_AnimStep starts the soldier animation
									// only on the first frame of phase 1.
									if ( nAnim != m_AnimStep ) {
										PsArray[ 1 ].PlayAnim( 0 );
										m_AnimStep = nAnim;
									}
								}
								break;
							case 2: {
									Vector3 vPos = PsArray[ 1 ].transform.position;
									vPos.y = m_fStartY - ( fElapsedTime ) * SOLDIER_SPEED;
									PsArray[ 1 ].transform.position = vPos;
								}
								break;
						}
					}

					// The soldier variant ends on a fixed time, while variante 0 ends when the
					// bank animation stops.
					if ( ( fTimer - m_fAnimTimer ) > BANK_ANIM_TIME )
						bFinished = true;
				}
					
				if ( bFinished ) {					
					m_ActualScene = Sce_Type.Sce_Count;
					return false;
				}
				
				return true;
			}

			case Sce_Type.Sce_BankClose:
			case Sce_Type.Sce_TrainAttack:
			case Sce_Type.Sce_Battle:{
				// An empty list also ends the scene, so this branch does not index a missing
				// sprite.
				if ( PsArray.Length == 0 || !PsArray[ 0 ].IsAnimating() ) {
					bDestroyPs = true;
					DestroyPs();
					StopSound( -1 );
					return false;
				}
				
				return true;
			 }
			case Sce_Type.Sce_FortAttack:
			{								
				// Fort attack does not stop sounds on exit, unlike the branch above.
				if ( ( fTimer - m_fAnimTimer ) > FORT_ANIM_TIME ) {
					bDestroyPs = true;
					DestroyPs();
					return false;
				}
				
				return true;
			}
			case Sce_Type.Sce_FortComplete: {

				for ( ; nAnim < FORT_ANIM_TIMEARRAY.Length && ( fElapsedTime > FORT_ANIM_TIMEARRAY[ nAnim ] ); ++nAnim )
					fElapsedTime -= FORT_ANIM_TIMEARRAY[ nAnim ];

				// Example at 1.1 s: subtracting 0.7 leaves 0.4, which is under 0.8, so phase 1
				// lowers the flag by (0.4 / 0.8) * 60 = 30. Phase 2 raises it back the same
				// distance, and phases 0 and 3 leave it at m_fStartY.
				if ( nAnim < FORT_ANIM_TIMEARRAY.Length ) {
										
					Vector3 vPos = PsArray[ 2 ].transform.position;
					float fMovY = 0.0f;
										
					switch ( nAnim ) {
					
					case 1:
						fMovY = -( fElapsedTime / FORT_ANIM_TIMEARRAY[ 1 ] ) * FORT_FLAG_MOVE;
						break;
					case 2:
						{
							if ( nAnim != m_AnimStep ) {
								// Toggles the flag between animations 0 and 1 once, on entering
								// phase 2.
								PsArray[ 2 ].PlayAnim( ( PsArray[ 2 ].CurAnimIndex == 0 ? 1 : 0 ) );
								m_AnimStep = nAnim;
							}
							fMovY = -( 1.0f - fElapsedTime / FORT_ANIM_TIMEARRAY[ 2 ] ) * FORT_FLAG_MOVE;
						}
						break;
					}
										
					vPos.y = m_fStartY + fMovY;						
					PsArray[ 2 ].transform.position = vPos;
					
				}

				
				if ( ( fTimer - m_fAnimTimer ) > FORT_ANIM_TIME ) {
					bDestroyPs = true;
					m_ActualScene = Sce_Type.Sce_Count;
					DestroyPs();
					return false;
				}
				
				return true;				
			}
			case Sce_Type.Sce_ArmyMove: {
				return UpdateArmyMoveScene();
			}
			default:												
				return false;
		}
	}
	
	/// <summary>
	/// Client-side mirror of IsPlaying. It plays no scheduled sounds and destroys no sprites,
	/// because the server sends sounds, and it marks the scene inactive when it ends. Army move
	/// still uses the shared updater.
	/// </summary>
	public bool ClientPlaying()
	{
		if ( m_ActualScene == Sce_Type.Sce_Count )
			return false;

		float fTimer = Time.time;
		PackedSprite[]	PsArray = m_PsList.ToArray();
		
		bool bFinished = false;

		int nAnim = 0;
		float fElapsedTime = fTimer - m_fAnimTimer;
		switch( m_ActualScene ) {
			case Sce_Type.Sce_BankOpen:
			{

				// VERSION VUELAN MONEDAS
				if ( m_AnimVariante == 0 ) {
				
					if ( !PsArray[ 0 ].IsAnimating() )
						bFinished = true;
				}
				else {
				
					// VERSION ENTRA SOLDADO
				
					for ( ; nAnim < SOLDIER_ANIM_TIME.Length && ( fElapsedTime > SOLDIER_ANIM_TIME[ nAnim ] ); ++nAnim )
						fElapsedTime -= SOLDIER_ANIM_TIME[ nAnim ];

					if ( nAnim < SOLDIER_ANIM_TIME.Length ) {

						switch ( nAnim ) {

							case 1: {
									if ( nAnim != m_AnimStep ) {
										PsArray[ 1 ].PlayAnim( 0 );
										m_AnimStep = nAnim;
									}
								}
								break;
							case 2: {
									Vector3 vPos = PsArray[ 1 ].transform.position;
									vPos.y = m_fStartY - ( fElapsedTime ) * SOLDIER_SPEED;
									PsArray[ 1 ].transform.position = vPos;
								}
								break;
						}
					}

					if ( ( fTimer - m_fAnimTimer ) > BANK_ANIM_TIME )
						bFinished = true;
				}
					
				if ( bFinished ) {					
					m_ActualScene = Sce_Type.Sce_Count;
					return false;
				}
				
				return true;
			}

			case Sce_Type.Sce_BankClose:
			case Sce_Type.Sce_TrainAttack:
			case Sce_Type.Sce_Battle:{
				if ( PsArray.Length == 0 || !PsArray[ 0 ].IsAnimating() ) {
					m_ActualScene = Sce_Type.Sce_Count;
					return false;
				}
				
				return true;
			 }
			case Sce_Type.Sce_FortAttack:
			{								
				if ( ( fTimer - m_fAnimTimer ) > FORT_ANIM_TIME ) {
					m_ActualScene = Sce_Type.Sce_Count;
					return false;
				}
				
				return true;
			}
			case Sce_Type.Sce_FortComplete: {

				for ( ; nAnim < FORT_ANIM_TIMEARRAY.Length && ( fElapsedTime > FORT_ANIM_TIMEARRAY[ nAnim ] ); ++nAnim )
					fElapsedTime -= FORT_ANIM_TIMEARRAY[ nAnim ];

				if ( nAnim < FORT_ANIM_TIMEARRAY.Length ) {
										
					Vector3 vPos = PsArray[ 2 ].transform.position;
					float fMovY = 0.0f;
										
					switch ( nAnim ) {
					
					case 1:
						fMovY = -( fElapsedTime / FORT_ANIM_TIMEARRAY[ 1 ] ) * FORT_FLAG_MOVE;
						break;
					case 2:
						{
							if ( nAnim != m_AnimStep ) {
								 PsArray[ 2 ].PlayAnim( ( PsArray[ 2 ].CurAnimIndex == 0 ? 1 : 0 ) );
								m_AnimStep = nAnim;
							}
							fMovY = -( 1.0f - fElapsedTime / FORT_ANIM_TIMEARRAY[ 2 ] ) * FORT_FLAG_MOVE;
						}
						break;
					}
										
					vPos.y = m_fStartY + fMovY;						
					PsArray[ 2 ].transform.position = vPos;
					
				}
											
				if ( ( fTimer - m_fAnimTimer ) > FORT_ANIM_TIME ) {
					m_ActualScene = Sce_Type.Sce_Count;
					return false;
				}
				
				return true;				
			}
			case Sce_Type.Sce_ArmyMove: {
				return UpdateArmyMoveScene();
			}
			default:												
				return false;
		}
	}

	/// <summary>
	/// Starts each schedule entry once, on the first call where elapsed time reaches its start
	/// time, and records the channel (-1 if no source was free). The entry is marked played even
	/// when playback failed.
	/// </summary>
	public void		UpdateSound( float fElapsedTime ) {

		if ( m_SceneSoundArray != null ) {

			for ( int i = 0; i < m_SceneSoundArray.Length; ++i ) {

				if ( !m_SceneSoundArray[ i ].bPlayed && m_SceneSoundArray[ i ].fStartTime <= fElapsedTime ) {
					m_SceneSoundArray[ i ].nChannel = PlaySound( m_SceneSoundArray[ i ].nSndId, m_SceneSoundArray[ i ].bLoop );
					m_SceneSoundArray[ i ].bPlayed = true;
				}

			}
		}
	}	
	
	
	/// <summary>
	/// Position is relative to the bank sprite's parent. Example for coin 12: column 12 % 5 = 2
	/// takes offset (52, 37), and row min(12 / 5, 3) = 2 adds (10, 2). Coins past the fourth row
	/// stack on row 3. It returns zero for an empty list or a negative id.
	/// </summary>
	public Vector2		GetMoneyPosition( int nMoneyId ) {
		
		PackedSprite[] PsArray = m_PsList.ToArray();
		
		if ( PsArray.Length > 0 && nMoneyId >= 0 ) {
			Vector2 vPos = PsArray[ 0 ].transform.localPosition + PsArray[ 0 ].transform.parent.localPosition;
			int	nColumna = nMoneyId % 5;
			int nFila = Mathf.Min( nMoneyId / 5, 3 );
			vPos += m_GoldBagOffset[ nColumna ];
			vPos.x += nFila * GOLD_OFFSETX;
			vPos.y += nFila * GOLD_OFFSETY;
			
			return vPos;
		}
		
		return Vector2.zero;
	}
	
	public void AddMoney( int nMoneyId ) {
		
		PackedSprite Ps = InstantiatePs( Sce_Ps.Sce_PsMoney );
		
		if ( Ps != null ) {
			Vector3 vPos = GetMoneyPosition( nMoneyId );
			vPos.z = GOLD_Z;
			// GetMoneyPosition includes the bank parent's local position, which is subtracted here
			// so the coin is placed under its own parent.
			Ps.transform.localPosition = vPos - Ps.transform.parent.localPosition;
						
			m_PsList.Add( Ps );
		}
	}	
	
	/// <summary>
	/// Scrolls the background texture and marches the troops. It always returns true, so this scene
	/// ends only through StopScene or ForceStopScene.
	/// </summary>
	public bool	UpdateArmyMoveScene() {
	
		float fTimer = Time.time;
		PackedSprite[] PsArray = m_PsList.ToArray();
		
		float fElapsedTime = fTimer - m_fAnimTimer;
	
		Rect rSpriteBkgRect = new Rect( 0, 0, 0, 0 );
		if ( m_SpriteBkg != null ) {

			// Shifts the texture's lower-left pixel by 50 pixels per second of elapsed time. The
			// world rectangle of the background is then computed for clipping.
			float fOffset = fElapsedTime * BkgMoveSpeed;

			m_SpriteBkg.SetLowerLeftPixel( Mathf.FloorToInt( fOffset ), ( int ) m_SpriteBkg.lowerLeftPixel.y );

			rSpriteBkgRect.width = m_SpriteBkg.width * m_SpriteBkg.transform.lossyScale.x;
			rSpriteBkgRect.height = m_SpriteBkg.height * m_SpriteBkg.transform.lossyScale.y;
			rSpriteBkgRect.x = m_SpriteBkg.transform.position.x - rSpriteBkgRect.width / 2;
			rSpriteBkgRect.y = m_SpriteBkg.transform.position.y - rSpriteBkgRect.height / 2;
		}
		
		// Stops before the last element, the border, which does not march.
		for ( int i = 0; i < PsArray.Length - 1; ++i ) {
		
			float fScale = PsArray[ i ].transform.localScale.x;
			
			
			// Uses absolute Time.time rather than scene time, so positions wrap every 512 units
			// between -256 and 256. Example: scale 0.5 at t = 10 gives 750 % 512 - 256 = -18.
			// Larger troops move faster.
			float fPosition = fScale * fTimer * ArmyMoveSpeed % 512 - 256;
			
			PsArray[ i ].transform.localPosition = new Vector3( fPosition, PsArray[ i ].transform.localPosition.y, PsArray[ i ].transform.localPosition.z );
			
			// Clips each troop to the background rectangle; without a background the rectangle is
			// zero-sized.
			PsArray[ i ].ClippingRect = new Rect3D( rSpriteBkgRect );
		}
		
		return true;
	}	
	
}
