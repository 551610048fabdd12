/*
 * Each frame, picks the label colour that matches the button's control state and sends it to the
 * SpriteText only when it differs from the last colour sent, so SetColor is not called every
 * frame.
 */
using UnityEngine;

public class MenuButtonScript : MonoBehaviour {
	private SpriteText m_spriteText = null;
	private UIButton m_button = null;

	private Color m_LastColor;
	public Color NormalFontColor = new Color(245.0f/255.0f,245.0f/255.0f,245.0f/255.0f,1);
	public Color OverFontColor = Color.red;
	public Color ActiveFontColor = new Color(173.0f/255.0f,0,0,1);
	public Color DisableFontColor = new Color(1,1,1,100.0f/255.0f);
	// Use this for initialization
	void Start () {
		// Magenta is a start value that makes the first state colour that differs from it get
		// applied.
		m_LastColor = Color.magenta;
		m_button = GetComponent<UIButton>();
		if(m_button){
		 	m_spriteText = m_button.spriteText;
		}
		// Falls back to a child SpriteText when there is no UIButton or the button has no
		// spriteText.
		if(!m_spriteText){
		m_spriteText = GetComponentInChildren<SpriteText>();
		}

	}
	
	// Update is called once per frame
	void Update () {	
		if(m_spriteText){
			UIButton.CONTROL_STATE control = UIButton.CONTROL_STATE.NORMAL;
			// Without a UIButton the state stays NORMAL.
			if(m_button){
				control = m_button.controlState;
			 }
			Color fontColor = Color.magenta;

			switch (control) {
			case UIButton.CONTROL_STATE.NORMAL:
				fontColor = NormalFontColor;
				break;
			case UIButton.CONTROL_STATE.OVER:
				fontColor = OverFontColor;
				break;
			case UIButton.CONTROL_STATE.ACTIVE:
				fontColor =ActiveFontColor;
				break;
			case UIButton.CONTROL_STATE.DISABLED:
				fontColor = DisableFontColor;
				break;
			}

			if( fontColor != m_LastColor ){
				m_LastColor = fontColor;
				m_spriteText.SetColor(fontColor);
			}
			
		}



	
	}
}
