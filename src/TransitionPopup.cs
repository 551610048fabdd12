using UnityEngine;

/// <summary>
/// The banner shown between the steps of the map (and the retreats of a battle): a text for
/// SHOW_TIME seconds. For the map it also tells which fight a transition leads to.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class TransitionPopup : MonoBehaviour
{
	public const float SHOW_TIME = 3.0f;

	public SpriteText m_Text;

	private bool m_bIsEnable;
	private float m_fStartTime;

	/// <summary>
	/// The text of the transition, "str_trans_" and its name: %CAMP% is the side on turn and %GOLD%
	/// the gold that an int data carries; a bool data (a map event's m_bIsSingular) picks the
	/// singular text. sEncodedText is the same for the other player. Gives the scene of the fight
	/// that follows, From_Count for none.
	/// </summary>
	public SceneFrom SetTransitionText(TransitionType TType, object data, ref string sText, MapSpec map, ref string sEncodedText)
	{
		string sId = "str_trans_" + TType.ToString().Substring("Trans_".Length).ToLower();
		if (TType == TransitionType.Trans_IndianResult && map.IsMapAttackAvoid())
			sId += "_avoid";
		if (data is bool && (bool)data)
			sId += "_s";
		sEncodedText = sId + "#%CAMP%;" + ChSidePopup.GetSideTextId(map.GetTurnSide());
		if (data is int)
			sEncodedText += "#%GOLD%;" + data;
		sText = Tools.DecodeText(sEncodedText);

		switch (TType)
		{
			case TransitionType.Trans_Battle:
				return SceneFrom.From_Battle;
			case TransitionType.Trans_FortAttack:
				return SceneFrom.From_Fort;
			case TransitionType.Trans_TrainAttack:
				return SceneFrom.From_Train;
		}
		return SceneFrom.From_Count;
	}

	/// <summary>
	/// The other player's transition, as SetTransitionText encoded it.
	/// </summary>
	public void SetEncodedText(string sTxt)
	{
		StartAnim();
		SetText(Tools.DecodeText(sTxt));
	}

	public void SetText(string text)
	{
		LangManager.GetInstance().SetText(m_Text, text);
	}

	public void StartAnim()
	{
		ShowHide(true);
		m_bIsEnable = true;
		m_fStartTime = Time.time;
	}

	/// <summary>
	/// Hides the banner once it has been shown for SHOW_TIME.
	/// </summary>
	public void UpdateInTime()
	{
		if (m_bIsEnable && Time.time - m_fStartTime >= SHOW_TIME)
		{
			m_bIsEnable = false;
			ShowHide(false);
		}
	}

	/// <summary>
	/// On an online client no map runs the banner (its MapSpec only mirrors the server), so the
	/// other player's transition hides itself in time.
	/// </summary>
	void Update()
	{
		if (Network.isClient)
			UpdateInTime();
	}

	public bool IsEnable()
	{
		return m_bIsEnable;
	}

	public void SetEnable(bool bEnable)
	{
		m_bIsEnable = bEnable;
	}

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}
}
