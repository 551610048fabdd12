/*
 * Shows a text popup in two ways. ShowOnTop brings in a notice that slides down from above the top
 * edge through PopupOpenAnim, stays m_fShowTime once open, slides back up and then shows the next
 * notice queued in m_WaitingAch. Outside that slide, Update hides the popup once m_fShowTime has
 * passed since m_fShowStartTime, which UpdateLastTime refreshes, while UpdatePosition keeps it
 * beside the mouse. SetText, UpdateSkin and UpdateSkinWithIcone size the BoxCollider and PanelSkin
 * to fit the text, icon and post button.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverPopup : MonoBehaviour {
	/// <summary>
	/// A queued notice: sId is the LangManager text id, and nId selects the icon animation, played
	/// as nId - 1 clamped at 0.
	/// </summary>
	public struct PopAchInfo
	{
		public string sId;
		public int nId;
	}	

	public const float WAITTIME = 0.2f;
	public const float ACH_SHOWTIME = 5.0f;

	public SpriteText m_InfoText;
	public BoxCollider m_BoxCollider;
	public PanelSkin m_PanelSkin;
	public PackedSprite m_IconePs;
	public bool m_bIsFBCamera = false;
	public bool m_bIsShown = false;
	/// <summary>
	/// -1 means the open-phase timer has not started; Update sets it on the first frame in
	/// POPST_OPEN, so the show time counts from arrival, not from ShowOnTop.
	/// </summary>
	public float m_fShowStartTime = -1.0f;
	public float m_fShowTime = -1.0f;

	public bool m_bIsPopupAnim = false;

	private PopupOpenAnim m_PopupOpenAnim = new PopupOpenAnim();
	public List<PopAchInfo> m_WaitingAch = new List<PopAchInfo>();
	public PopAchInfo m_ActualAch = new PopAchInfo();

	public UIActionBtn m_PostBtn = null;
	// Use this for initialization
	void Awake () {
		// The icon starts inactive, so ShowHide keeps it hidden until ShowOnTop turns it on.
		if(m_IconePs != null){
			m_IconePs.gameObject.SetActiveRecursively(false);
		}


	}
	void Start () {
		ShowHide(m_bIsShown);

		Tools.SetBtnDelegate(m_PostBtn,OnPost,null);
	}
	
	// Update is called once per frame
	void Update () {
		if(m_bIsShown){
			if(m_bIsPopupAnim){
				bool bEndPopup = false;
				POPUP_ANIM_STATE eState = m_PopupOpenAnim.GetState();
				switch(eState){
				case POPUP_ANIM_STATE.POPST_OPEN:
					if(m_fShowStartTime == -1.0f){
						m_fShowStartTime = Time.time;
					}
					if(Time.time - m_fShowStartTime > m_fShowTime){
						m_PopupOpenAnim.SetState(POPUP_ANIM_STATE.POPST_CLOSING);
					}
					break;
				default:
					Vector3 vPos = gameObject.transform.localPosition;
					// Only a false return with the state now POPST_CLOSE ends the popup; the moved
					// position is written back on every slide frame.
					if(m_PopupOpenAnim.UpdatePosition(ref vPos) == false){
						eState = m_PopupOpenAnim.GetState();
						switch(eState){
						case POPUP_ANIM_STATE.POPST_CLOSE:
							ShowHide(false);
							m_bIsPopupAnim = false;
							bEndPopup = true;
							break;
						}
					}
					gameObject.transform.localPosition = vPos;
					if(bEndPopup){
						UpdateWaitingList();
					}
					break;
				}
			}
			else if(Time.time - m_fShowStartTime > m_fShowTime){
				// In hint mode it hides m_fShowTime after the last UpdateLastTime, for example 0.2
				// s after the last call, then shows a notice that was queued behind the hint.
				ShowHide(false);
				UpdateWaitingList();
			}
		}
	}

	/// <summary>
	/// Notices are shown oldest first, one per finished slide-out or hidden hint.
	/// </summary>
	public void UpdateWaitingList(){
		if(m_WaitingAch.Count > 0){
			ShowOnTop(m_WaitingAch[0].sId,m_WaitingAch[0].nId);
			m_WaitingAch.RemoveAt(0);
		}
	}



	/// <summary>
	/// The icon's active flag is read before SetActiveRecursively, which would switch it on along
	/// with the popup, so the icon and post button are shown only if the icon was already active.
	/// The collider is always left disabled.
	/// </summary>
	public void ShowHide(bool bShow){
		m_bIsShown = bShow;
		if(bShow && !m_bIsFBCamera){


			// Unless m_bIsFBCamera is set, the popup is reparented under the object named Main
			// Camera when shown.
			GameObject gameCamera = GameObject.Find("Main Camera");
			
			if(gameCamera != null){
				Tools.SetParentCamera(gameObject,gameCamera);
			}
		}

		bool bIsShowingIcone = false;
		if(m_IconePs != null){
			bIsShowingIcone = m_IconePs.gameObject.active;
		}
		gameObject.SetActiveRecursively(bShow);
		if(m_IconePs != null){
			m_IconePs.gameObject.SetActiveRecursively(bShow && bIsShowingIcone);
		}
		if(m_PostBtn != null){
			m_PostBtn.gameObject.SetActiveRecursively(bShow && bIsShowingIcone);
		}
		if(!bShow){
			gameObject.transform.localScale= Vector3.one;
		}
		m_BoxCollider.enabled = false;
	}
	public void SetTextId(string sId){
		LangManager a_lang = LangManager.GetInstance();
		SetText(a_lang.GetString(sId));
	}
	public void SetText(string sText){
		if(m_InfoText!=null){
			// Clears the text offset that UpdateSkinWithIcone may have applied for the icon.
			m_InfoText.transform.localPosition = Vector3.zero;
			m_InfoText.pixelPerfect = true;
			m_InfoText.Text = sText;
			// try to resize skin
			if(m_BoxCollider!=null){
				int nRow = m_InfoText.GetDisplayLineCount();
				UpdateSkin(nRow);
			}
		}
	}

	/// <summary>
	/// Width is TotalWidth capped by maxWidth when maxWidth is non-zero; height is rows ×
	/// characterSize × y scale, rounded, e.g. 2 rows × 20 × 1 = 40.
	/// </summary>
	public void UpdateSkin(int nRow){
		float fTotalWidth = 0;
		if(m_InfoText.maxWidth !=0){
			fTotalWidth = (Mathf.Min(m_InfoText.maxWidth,m_InfoText.TotalWidth));
		}else{
			fTotalWidth = m_InfoText.TotalWidth;
		}

		float fcalculateY = Mathf.RoundToInt(nRow * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
		m_BoxCollider.size = new Vector3(fTotalWidth,fcalculateY,m_BoxCollider.size.z);
		if(m_PanelSkin != null){
			Vector3 vSize = m_PanelSkin.GetSize();
			vSize.y = fcalculateY;
			vSize.x = fTotalWidth;
			m_PanelSkin.SetSize(vSize);
			m_PanelSkin.Skin();
		}
	}

	public void UpdatePosition()
	{
		bool bGameScreen = true;
		UpdatePosition(bGameScreen);
	}
	/// <summary>
	/// Places the popup beside the mouse in coordinates centred on the screen, with limits taken
	/// from halved FacebookScreen sizes; the non-game branch centres the mouse on the Screen size
	/// instead.
	/// </summary>
	public void UpdatePosition(bool bGameScreen){

			GameObject gameCamera = GameObject.Find("Main Camera");
			
			Camera mainCam = null;
			
			if(gameCamera != null){
				mainCam = gameCamera.GetComponent<Camera>();
			}
		
			if(mainCam!=null)
			{
				Vector3 vPos = Vector3.zero;
				float fLimitX = 512;
				float fLimitY = 384;
				if(bGameScreen){
						vPos = FacebookScreen.GetMousePosition(Input.mousePosition,0);
						vPos.x -= FacebookScreen.m_fWidth / 2.0f;
						vPos.y -= FacebookScreen.m_FBHeight / 2.0f;

						fLimitX = FacebookScreen.m_fWidth / 2.0f;
						fLimitY = FacebookScreen.m_FBHeight / 2.0f;

				}else{
					fLimitX = FacebookScreen.m_FBWidth / 2.0f;
					fLimitY=  FacebookScreen.m_FBHeight / 2.0f;
					vPos = FacebookScreen.GetMousePosition(Input.mousePosition,0);
					vPos.x -= Screen.width / 2.0f ;
					vPos.y -= Screen.height / 2.0f;


				}

				float fSize = m_BoxCollider.size.x * transform.localScale.x;
				float fMargin = 10.0f;
				if(FacebookScreen.IsFullScreen()){
					fMargin = 30.0f;
				}
				// Goes right of the cursor by half its width plus the margin if its width fits
				// before fLimitX, otherwise left: with fLimitX 512, x 400 and width 200, 600 is
				// past the limit, so x becomes 400 - 110 = 290.
				if((vPos.x + fSize) < fLimitX){
					vPos.x += (fSize / 2) + fMargin;
				} else {
					vPos.x -= (fSize / 2) + fMargin;
				}

				fSize = m_BoxCollider.size.y * transform.localScale.y;
				// Vertically it is clamped so that half its height stays inside ±fLimitY, though
				// the test uses the full height.
				if((vPos.y + fSize ) > fLimitY){
					vPos.y = fLimitY - fSize / 2;
				} else if((vPos.y - fSize) < -fLimitY ){
					vPos.y = -fLimitY + fSize / 2;
				}
				
				gameObject.transform.localPosition = new Vector3(vPos.x,vPos.y,gameObject.transform.localPosition.z);
			}
	}

	/// <summary>
	/// Each call restarts the timer and sets m_fShowTime to WAITTIME, overwriting any time set by
	/// SetShowTime.
	/// </summary>
	public void UpdateLastTime(){
		m_fShowStartTime = Time.time;
			m_fShowTime = WAITTIME;
	}

	public void SetShowTime(float fTime){
		m_fShowTime = fTime;
	}
	public void ShowOnTop(string sId,int nId)
	{
		
		// While the popup is shown, the notice is only queued; UpdateWaitingList shows it after
		// the current one closes.
		if(m_bIsShown){
			PopAchInfo aInfo =new PopAchInfo();
			aInfo.nId = nId;
			aInfo.sId = sId;
		
			m_WaitingAch.Add(aInfo);
		}else{
		
			m_ActualAch.sId = sId;
			m_ActualAch.nId = nId;
			SetTextId(sId);
			if(m_IconePs!=null ){
				m_IconePs.gameObject.SetActiveRecursively(true);
				m_IconePs.PlayAnim(Mathf.Max(0,nId-1));
			}
			float fHeight = m_BoxCollider.size.y;
			if(  m_BoxCollider!=null){
				int nRow = m_InfoText.GetDisplayLineCount();
				UpdateSkinWithIcone(nRow,ref fHeight);
			}
			Debug.Log("#### m_BoxCollider.size : " + m_BoxCollider.size.y + " ## " + fHeight);
			// Starts fHeight above y 384 and opens at 384 - 1.5 × fHeight; with fHeight 60 it
			// slides from 444 down to 294.
			Vector3 vPos = new Vector3(0,384 + fHeight ,gameObject.transform.localPosition.z);
			Vector3 vOpen = new Vector3(0,384 - fHeight * 3f/2,gameObject.transform.localPosition.z);
			gameObject.transform.localPosition = vPos;
			m_bIsPopupAnim = true;
			m_PopupOpenAnim.SetClosePosition(vPos);
			m_PopupOpenAnim.SetOpenPosition(vOpen);
			m_PopupOpenAnim.SetState(POPUP_ANIM_STATE.POPST_OPENING);
			m_fShowStartTime = -1;
			ShowHide(true);
		}
	}


	/// <summary>
	/// Width is 1.5 × the capped text width plus the icon width; height is the larger of the text
	/// and icon heights plus the post button height. The text shifts right by half the icon width
	/// and up by half the button height, the icon sits near the left edge and the button in the
	/// bottom-right corner.
	/// </summary>
	public void UpdateSkinWithIcone(int nRow,ref float fHeight){
		float fTotalWidth = 0;
		if(m_InfoText.maxWidth !=0){
			fTotalWidth = (Mathf.Min(m_InfoText.maxWidth,m_InfoText.TotalWidth)) * 1.5f;
		}else{
			fTotalWidth = m_InfoText.TotalWidth * 1.5f;
		}
		
		fHeight = Mathf.RoundToInt(nRow * m_InfoText.characterSize * m_InfoText.transform.localScale.y) ;

		float fIconeWidth = 0;
		if(m_IconePs != null){
			fIconeWidth = m_IconePs.width * m_IconePs.transform.localScale.x;
			
			m_InfoText.transform.localPosition = new Vector3(fIconeWidth/2.0f,0,0);
			fTotalWidth += fIconeWidth;
			fHeight = Mathf.Max(fHeight,m_IconePs.height * m_IconePs.transform.localScale.y);
			m_IconePs.transform.localPosition = new Vector3(-fTotalWidth/2 + fIconeWidth * 2 /3,0,0);
		}

		float fPostHeight = 0.0f;
		if( m_PostBtn != null){
			fIconeWidth += m_PostBtn.width;
			fPostHeight = m_PostBtn.height;
			fHeight += fPostHeight;
			fTotalWidth = Mathf.Max(fTotalWidth, fIconeWidth);
			Vector3 vPostPos = m_PostBtn.transform.localPosition;
			vPostPos.y = -fHeight/2  + fPostHeight/2;
			vPostPos.x = fTotalWidth/2 - m_PostBtn.width / 2;
			m_PostBtn.transform.localPosition = vPostPos;
		}

		if( m_InfoText!=null){
			Vector3 vPos = m_InfoText.transform.localPosition;
			vPos.y = (fPostHeight/2);
			m_InfoText.transform.localPosition = vPos;

		}

		
		m_BoxCollider.size = new Vector3(fTotalWidth,fHeight,m_BoxCollider.size.z);
		if(m_PanelSkin != null){
			Vector3 vSize = m_PanelSkin.GetSize();
			vSize.y = fHeight;
			vSize.x = fTotalWidth;
			m_PanelSkin.SetSize(vSize);
			m_PanelSkin.Skin();
		}
	}


	
	public void OnPost(IUIObject obj)
	{
	}

	


}
