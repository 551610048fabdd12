/*
 * Keeps a child SpriteText showing the localized string for a text ID. Start finds the label,
 * subscribes to language changes and renders the text once. Setting TextID to a new non-empty
 * value, or a language change, renders it again through UpdateText.
 */
using UnityEngine;

public class TranslationScript : MonoBehaviour{
	
	public string m_sTextID;
	SpriteText m_spriteText;
	
	public bool m_bSetPixelPerfect = true;
	
	public string TextID
	{
		get { return m_sTextID; }
		// Null, empty or unchanged IDs are ignored, so the label keeps its current text.
		set { 
			if (!string.IsNullOrEmpty(value) && m_sTextID != value) {
				m_sTextID = value;
				UpdateText();
			}
		}
	}
	
	void Start(){	
		m_spriteText = GetComponentInChildren<SpriteText>();
		// Subscribes, until OnDestroy, so the label refreshes whenever the language changes.
		LangManager.GetInstance().AddLanguageChangedDelegate(new LanguageChangedDelegate(LanguageChangeDelegate));
		if (!string.IsNullOrEmpty(m_sTextID)) {
			string sText = LangManager.GetInstance().GetString(m_sTextID);
			if (sText == string.Empty) {
				Debug.Log("## TranslationScript ## Wrong textId in " + name, this);
			}
		}
		UpdateText();
	}
	void OnDestroy(){
		LangManager.GetInstance().RemoveLanguageChangedDelegate(new LanguageChangedDelegate(LanguageChangeDelegate));
	}
	private void LanguageChangeDelegate() {
		UpdateText();
	}
	/// <summary>
	/// Does nothing if the lookup returns null or no SpriteText was found. Before Start runs,
	/// m_spriteText is null, so setting TextID then only stores the ID until Start renders it.
	/// </summary>
	private void UpdateText() {
		string sText = LangManager.GetInstance().GetString(m_sTextID);
		if (sText != null && m_spriteText != null) {
			LangManager.GetInstance().SetText(m_spriteText, sText);
			if ( m_bSetPixelPerfect ) 
				m_spriteText.pixelPerfect = true; 
			m_spriteText.SetCamera();
		}
	}
}
