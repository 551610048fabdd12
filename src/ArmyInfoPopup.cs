using UnityEngine;

/// <summary>
/// An army's card on the map: its side and difficulty, where it stands and its troops. During a
/// fight settled on the map, the troops count down to what is left and the result shows.
/// </summary>
public class ArmyInfoPopup : MonoBehaviour
{
	public enum BattleResult
	{
		Win,
		Defeat,
		Retreat
	}

	public SpriteText m_SideText;
	public SpriteText m_PlaceText;
	public SpriteText m_TroopText;
	public SpriteText m_ResultText;

	public ArmyRegimentInfo m_EndInfo;
	private ArmyRegimentInfo m_StartInfo;

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
		if (bShow)
			m_ResultText.gameObject.SetActiveRecursively(false);
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// nFrame is side * 3 + difficulty.
	/// </summary>
	public void SetInfo(ArmyInfo info, Country country, int nFrame)
	{
		SetSide(nFrame);
		// BattleSimulator gives no country.
		LangManager.GetInstance().SetText(m_PlaceText, country != null ? country.m_Infos.m_sName : string.Empty);
		m_StartInfo.nInf = info.nInf;
		m_StartInfo.nCav = info.nCav;
		m_StartInfo.nArt = info.nArt;
		m_EndInfo = m_StartInfo;
		UpdateInfos(0.0f);
	}

	/// <summary>
	/// The defender of a fight: the army on the place, or the fort's garrison.
	/// </summary>
	public void ShowDefender(bool bFortAttack, string fortName, int nFrame)
	{
		ShowHide(true);
		SetSide(nFrame);
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_PlaceText, bFortAttack ? lang.GetString("str_map_fort").Replace("%NAME%", fortName) : lang.GetString("str_map_defender"));
		if (bFortAttack)
			lang.SetText(m_TroopText, string.Empty);
	}

	public void SetEndInfo(ArmyInfo info)
	{
		m_EndInfo.nInf = info.nInf;
		m_EndInfo.nCav = info.nCav;
		m_EndInfo.nArt = info.nArt;
	}

	public void SetBattleResultAnim(BattleResult result)
	{
		m_ResultText.gameObject.SetActiveRecursively(true);
		LangManager lang = LangManager.GetInstance();
		lang.SetText(m_ResultText, lang.GetString("str_map_result_" + result.ToString().ToLower()));
	}

	/// <summary>
	/// The troops shown, fRatio of the way from the start to the end of the fight.
	/// </summary>
	public void UpdateInfos(float fRatio)
	{
		string sTroops = LangManager.GetInstance().GetString("str_map_troops");
		sTroops = sTroops.Replace("%INF%", Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nInf, m_EndInfo.nInf, fRatio)).ToString());
		sTroops = sTroops.Replace("%CAV%", Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nCav, m_EndInfo.nCav, fRatio)).ToString());
		sTroops = sTroops.Replace("%ART%", Mathf.RoundToInt(Mathf.Lerp(m_StartInfo.nArt, m_EndInfo.nArt, fRatio)).ToString());
		LangManager.GetInstance().SetText(m_TroopText, sTroops);
	}

	private void SetSide(int nFrame)
	{
		LangManager.GetInstance().SetText(m_SideText, ChSidePopup.GetSideText(nFrame));
	}
}
