/*
 * Holds state for the whole battle in one scene object created on first use: the battle asset
 * holder, a transition popup parented to the main camera, and a pause timer. The first read of
 * Instance builds all of it. OnDestroy clears the static reference, so the next read builds a
 * fresh object.
 */
using UnityEngine;

public class BattleSingleton : MonoBehaviour
{
		private BattleSingleton ()
		{
		}

		private static BattleSingleton _instance = null;
        
		void OnDestroy()
		{
			AssetHolder = null;
			transitionPopup = null;
			_instance = null;
		}
		
		public static BattleSingleton Instance
		{
				get
				{
					if( _instance == null )
					{
						GameObject pGo = new GameObject( );
						_instance = pGo.AddComponent<BattleSingleton>( );

						pGo.name = "BattleSingleton";

						// The popup is made only if the asset holder has a prefab; it starts
						// hidden and disabled, so IsTransitionVisible reports false until
						// SetRetreatTransition starts it.
						_instance.AssetHolder = (BattleAssetHolder)Instantiate( Resources.Load( "BattleAssetHolder", typeof( BattleAssetHolder ) ) );
						if( _instance.AssetHolder.TransitionPopupPrefab != null )
						{
							_instance.transitionPopup = Instantiate( _instance.AssetHolder.TransitionPopupPrefab ) as TransitionPopup;
							GameObject pCamera = GameObject.Find( "Main Camera" );
							if( pCamera != null ) Tools.SetParentCamera( _instance.transitionPopup.gameObject, pCamera );
							_instance.transitionPopup.ShowHide( false );
							_instance.transitionPopup.SetEnable( false );
						}
					}
					return _instance;
				}
		}
		
		public BattleAssetHolder AssetHolder;
		public TransitionPopup transitionPopup;
		public bool m_bPause;
		public float m_fTimer;

		public void Update()
		{
			if( _instance.transitionPopup != null ) _instance.transitionPopup.UpdateInTime();
		}
		
		public void SetRetreatTransition( ARMY_SIDE As )
		{
			// Skipped while a transition is already showing; the localized text has %CAMP%
			// replaced by the name of the retreating side.
			if( _instance.transitionPopup != null && _instance.transitionPopup.IsEnable() == false )
			{
				LangManager langManager = LangManager.GetInstance();
				string text = langManager.GetString( "str_trans_16" );
				string strSide = (As == ARMY_SIDE.SIDE_NORTH)? langManager.GetString( "str_nordistes" ): langManager.GetString( "str_sudistes" );
				text = text.Replace( "%CAMP%", strSide );
				_instance.transitionPopup.SetText( text );
				_instance.transitionPopup.StartAnim();
			}
		}
		
		public bool IsTransitionVisible()
		{
			if( _instance.transitionPopup != null ) return _instance.transitionPopup.IsEnable();
			else return false;
		}

		public void SetPause( bool IsPause )
		{
			m_bPause = IsPause;
			if( m_bPause )
			{
				m_fTimer = Time.time;
			}
			else
			{
				// On resume the stored pause start becomes the paused span: paused at 20 and
				// resumed at 23 gives 3.
				m_fTimer = Time.time - m_fTimer;
			}
		}

		// Attention si le jeu est en pause, les bateaux ne bougeront plus.
		// A voir si on leur dit de bouger sans les Roots
		public bool IsMoveWithoutRoot()
		{
			return true;
		}
}
