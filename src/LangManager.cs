/*
 * Loads localized strings for a fixed list of languages from semicolon-separated text resources
 * and serves them by key for the current language. Awake builds the language list and restores the
 * current language index from PlayerPrefs. Then, once per process, it reads the text files and
 * fills one key-to-text dictionary per language. The language list, texts, current index and init
 * flags are static, so every LangManager instance shares them and only the first Awake loads
 * anything. GetInstance creates the persistent object; ChangeCurrentLanguage clamps the index,
 * notifies registered delegates and saves the index back to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using EdbImportSystem;
using UnityEngine;

public class LangManager : MonoBehaviour
{
	/// <summary>
	/// Index into m_langNames, m_langId and m_texts, which all share one ordering.
	/// </summary>
	private static int  m_nCurrentLanguage = 0;
	public  static bool m_bIsInitialized = false;
	static private bool m_bIsInitializing = false;

	private LanguageChangedDelegate	    m_languageDelegate = null;
	private static List<string>         m_langNames = null;
	private static List<SystemLanguage> m_langId = null;
    private static List<Dictionary<string, string>> m_texts = null; //first index is for language, second one to find the text
	private Dictionary<string, Texture>     m_fontsTexture = null;
	private Dictionary<string, TextAsset>   m_fontsText = null;
	private string[] m_sFontsName = {"Edmunds_32", "Edmunds_48", "Eurosti_32", "InGamePopup"};
	private string[] latinLangs = {"EN", "FR", "SP", "GE", "IT", "NL", "PO", "SW"};

	#region static_methods
    private static LangManager m_instance = null;

	//WARNING : languages have to been added in order FOR STABILITY (in GetLanguageIndex functions)
	private void AddLanguage(string sId, SystemLanguage nId)
	{
		m_langNames.Add(sId);
		m_langId.Add(nId);
	}

	/// <summary>
	/// The saved "Language" pref stores a position in this list, so the order decides which
	/// language a saved value means; with NO_NL set, NL (index 5) is left out, and a saved 5 is
	/// then out of range and reset to 0 in Awake.
	/// </summary>
	private void InitLanguageList()
	{
		if (!m_bIsInitialized && !m_bIsInitializing)
		{
			m_langNames = new List<string>();
			m_langId = new List<SystemLanguage>();
			
			
			AddLanguage("EN", SystemLanguage.English); //index MUST be 0
			
			AddLanguage("FR", SystemLanguage.French);
			
			AddLanguage("IT", SystemLanguage.Italian);
			
			AddLanguage("GE", SystemLanguage.German);
			
			AddLanguage("SP", SystemLanguage.Spanish);

            if (!GameSingleton.Instance.m_GameSetting.IsOptions("NO_NL"))
            {
			    AddLanguage("NL", SystemLanguage.Dutch);
            }
		}
	}

	void Awake()
	{
		InitLanguageList();
		
		// Get user language
	    int nLoadedLang = GetLanguageIndex(Application.systemLanguage);
	    if (nLoadedLang < 0)
		    nLoadedLang = GetLanguageIndex(SystemLanguage.English); //default to english language
	    if (nLoadedLang < 0)
		    nLoadedLang = 0; //default to the first possible one !!!

        // A saved pref wins over the detected language; the fallback chain above is system
        // language, then English, then index 0.
        m_nCurrentLanguage = PlayerPrefs.GetInt("Language", nLoadedLang);
		if (m_nCurrentLanguage >= m_langNames.Count)
		{
			m_nCurrentLanguage = 0;  // default to the first language
		}

		if (!m_bIsInitialized && !m_bIsInitializing)
		{
			m_bIsInitializing = true;
			
			m_texts = new List<Dictionary<string, string>>();
			
			m_fontsTexture = new Dictionary<string, Texture>();
			m_fontsText = new Dictionary<string, TextAsset>();
			
            string[] sCommonTextLines = null;
            string[] sSuccesTextLines = null;
            string[] sTutosTextLines = null;
            string[] sTexts_13TextLines = null;

			// Texts/Texts is loaded without an existence check, and its first row is the header
			// whose column names locate each language.
			string[] sTextsTextLines = LoadCSV("Texts/Texts");
            if (Tools.IsTextExist("Texts/common", ".xml"))
            {
                sCommonTextLines = LoadCSV("Texts/common");
            }
            if (Tools.IsTextExist("Texts/succes", ".xml"))
            {
                sSuccesTextLines = LoadCSV("Texts/succes");
            }
			if (Tools.IsTextExist("Texts/Tutos", ".xml"))
			{
				sTutosTextLines = LoadCSV("Texts/Tutos");
			}
			if (Tools.IsTextExist("Texts/Texts_13", ".xml"))
			{
				sTexts_13TextLines = LoadCSV("Texts/Texts_13");
			}

			string[] sTags = sTextsTextLines[0].Split(';');

			// The column index c is found in the Texts/Texts header only and reused for every
			// other file, so all files must put each language in the same column.
			for (int a = 0; a < m_langNames.Count; a++)
			{
				m_texts.Add(new Dictionary<string, string>());
				int c;
				for (c = 0; c < sTags.Length; c++)
				{
					if (m_langNames[a].ToUpper() == sTags[c].ToUpper())
					{
						break;
					}
				}
				
				if ((c < sTags.Length) && (!String.IsNullOrEmpty(sTags[c])))
				{
                    // Files are parsed in this order into one dictionary, and Dictionary.Add
                    // throws on a repeated key, so each key may appear only once across all files
                    // for a language.
                    if (sTutosTextLines != null)
				        ParseCSV(sTutosTextLines, c, m_texts[a]);

					if (sCommonTextLines != null)
					    ParseCSV(sCommonTextLines, c, m_texts[a]);

					if (sSuccesTextLines != null)
						ParseCSV(sSuccesTextLines, c, m_texts[a]);

					if (sTexts_13TextLines != null)
						ParseCSV(sTexts_13TextLines, c, m_texts[a]);

					ParseCSV(sTextsTextLines, c, m_texts[a]);
				}
				else
				{
					// The language keeps an empty dictionary, so GetString returns empty strings
					// for it.
					Debug.LogWarning("WARNING : Can't find langage '" + m_langNames[a] + "' in texts files.");
				}
			}
			
		    m_bIsInitialized = true;
	        // Clamps the restored index into range, e.g. a saved -1 becomes 0.
	        m_nCurrentLanguage = Mathf.Max(0, Mathf.Min(m_nCurrentLanguage, m_langNames.Count - 1));
		}
	}
	
	void Start()
	{
		
	}

	public static int GetLanguageCount()
	{
		if (m_langNames == null)
			return 0;
		return m_langNames.Count;
	}
	
	#endregion
	
	#region Private
	
	private string[] LoadCSV(string sPath)
	{
		bool bFromResource = false;
		string[] sLines = null;

		string sTextsTextFile = Tools.LoadTextFile(sPath, ".txt", ref bFromResource);

		if(string.IsNullOrEmpty(sTextsTextFile))
		{
			Debug.LogError(sPath + " is missing !");
		}
		else
		{
			// Splitting on both characters turns each "\r\n" into a line plus an empty entry;
			// ParseCSV skips that entry because an empty string splits into one element, too few
			// for any column above 0.
			char[] cLinesSplitter = { '\n', '\r' };
			sLines = sTextsTextFile.Split(cLinesSplitter);
		}
		
		return sLines;
	}

	private void ParseCSV(string[] sLineArray, int nColumn, Dictionary<string, string> dictionnary)
	{
		// Starts at 1 to skip the header row; column 0 holds the key, and literal backslash-n
		// pairs in the text become real line breaks.
		for (int a = 1; a < sLineArray.Length; a++)
		{
			string sLine = sLineArray[a].TrimEnd('\r').Replace("\\n", "\n");
			
			string[] sElements = sLine.Split(';');
			// Rows with too few fields for this column are skipped, leaving that key missing for
			// this language.
			if (sElements.Length > nColumn)
			{
				dictionnary.Add(sElements[0], sElements[nColumn]);
			}
		}
	}
	
	
	
	#endregion
	
	#region Interface
	public void SetText(SpriteText spriteText, string sText)
	{
		SetCurrentLangFontForSpriteText(spriteText);
		spriteText.Text = sText;
	}
	
	public string GetString(string sId)
	{
		if ((m_texts == null) || (m_texts.Count <= m_nCurrentLanguage) || String.IsNullOrEmpty(sId))
		{
			Debug.LogWarning("String for " + sId + " not found !");
			return string.Empty;
		}
		
		string sText = string.Empty;
		// TryGetValue sets sText to null when the key is absent, which the check below turns into
		// an empty string.
		m_texts[m_nCurrentLanguage].TryGetValue(sId, out sText);
		
		if (sText == null)
		{
			return string.Empty;
		}
		else
			sText = sText.Replace('œ'.ToString(), "oe");
		return sText;
	}
	
	public static string GetLanguageName(int nIndex)
	{
		if (nIndex < m_langNames.Count)
			return m_langNames[nIndex];
		return string.Empty;
	}
	
	public string GetCurrentLanguageName()
	{
		return GetLanguageName(m_nCurrentLanguage);
	}

    public int GetCurrentLanguageId()
    {
        return m_nCurrentLanguage;
    }
	
	public static int GetLanguageIndex(SystemLanguage nLang)
	{
		for (int a = 0; a < m_langId.Count; a++)
		{
			if (m_langId[a] == nLang)
				return a;
		}
		
		return -1;
	}
	
	//returns the first id corresponding to the name, or -1
	public static int GetLanguageIndex(string sId)
	{
		for (int a = 0; a < m_langNames.Count; a++)
		{
			if (m_langNames[a] == sId)
				return a;
		}
		
		return -1;
	}
	
	//returns the number of languages
	public static int GetLanguageCount(SystemLanguage nLang)
	{
		return m_langId.Count;
	}
	
	/// <summary>
	/// No wrap-around: with six languages, going forward from index 5 asks for 6, which the clamp
	/// keeps at 5.
	/// </summary>
	public void ChangeCurrentLanguage(bool bForward)
	{
		ChangeCurrentLanguage(m_nCurrentLanguage + (bForward ? 1 : -1));
	}
	
	public void ChangeCurrentLanguage(string sId)
	{
		int nID = GetLanguageIndex(sId);
		if (nID != -1)
			ChangeCurrentLanguage(nID);
	}
	
	/// <summary>
	/// The delegate runs after clamping and before saving, and it runs even when the index did not
	/// change.
	/// </summary>
	public void ChangeCurrentLanguage(int nId)
	{
		m_nCurrentLanguage = nId;
		
		if (m_langNames != null)
		{
			m_nCurrentLanguage = Mathf.Max(0, Mathf.Min(m_nCurrentLanguage, m_langNames.Count - 1));
		}
		
		if (m_languageDelegate != null)
			m_languageDelegate();
		
		PlayerPrefs.SetInt("Language", m_nCurrentLanguage);
	}
	
	public TextAsset GetFontText(string sFontName)
	{
		TextAsset font = null;
		m_fontsText.TryGetValue(sFontName, out font);
	
		return font;
	}
	
	public Texture GetFontTexture(string sFontName)
	{
		Texture font = null;
		m_fontsTexture.TryGetValue(sFontName, out font);

		return font;
	}

	public void SetCurrentLangFontForSpriteText(SpriteText spriteText)
	{
	}
	
	#endregion
	
	#region Test_Latin
	
	/// <summary>
	/// Counts how many of the two names are Latin and returns true unless both are; e.g. FR to EN
	/// counts 2 and gives false, while the same Latin name passed twice counts once and gives true.
	/// </summary>
	private bool NeedChangeFont(string sLastLang, string sNewLang)
	{
		int nNbUse = 0;
		foreach (string sLatinLang in latinLangs)
		{
			if (sLatinLang == sLastLang || sLatinLang == sNewLang)
				nNbUse++;
		}
		return (nNbUse < 2) ? true : false;
	}
	
	public bool IsInLatinLangue()
	{
		string sCurrentLang = GetCurrentLanguageName();
		foreach (string sLatinLang in latinLangs)
		{
			if (sLatinLang == sCurrentLang)
				return true;
		}
		return false;
	}
	
	#endregion

	#region Singleton
    public static LangManager GetInstance()
    {
		// AddComponent runs Awake immediately, so the texts are loaded before the first
		// GetInstance returns; m_instance is only set here, so an instance placed in a scene is
		// not the one returned.
		if (m_instance == null)
		{
			GameObject obj = new GameObject("LangManager");
			DontDestroyOnLoad(obj);
			m_instance = obj.AddComponent<LangManager>();

		}
        return m_instance;
    }
	#endregion

	/// <summary>
	/// Replaces every registered handler, unlike Add and Remove below, which attach or detach a
	/// single one.
	/// </summary>
	public void SetLanguageChangedDelegate(LanguageChangedDelegate del)
	{
		m_languageDelegate = del;
	}
	public void AddLanguageChangedDelegate(LanguageChangedDelegate del)
	{
		m_languageDelegate += del;
	}
	public void RemoveLanguageChangedDelegate(LanguageChangedDelegate del)
	{
		m_languageDelegate -= del;
	}

}
