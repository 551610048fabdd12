using UnityEngine;

public class MNU_Success: MonoBehaviour
{
	/// <summary>
	/// The achievements of the profile, a line each.
	/// </summary>
	public SpriteText m_AchievementText;

	/// <summary>
	/// The statistics of the profile's war, a line for each side.
	/// </summary>
	public SpriteText m_StatText;
	
	public MNU_Success()
	{
	}

	/// <summary>
	/// Shows the progress of each achievement (the number of sides and levels won for
	/// GC_DifficultyWon, a bit each) and what the war has cost and brought each side.
	/// </summary>
	void Start()
	{
		GameSingleton game = GameSingleton.Instance;
		int[] progressArray = game.saveData.m_AchievementInfo.m_Progress;
		string sText = string.Empty;
		foreach (GameCenterAchievement ach in System.Enum.GetValues(typeof(GameCenterAchievement)))
		{
			int nProgress = progressArray[(int)ach];
			if (ach == GameCenterAchievement.GC_DifficultyWon)
			{
				int nBits = nProgress;
				for (nProgress = 0; nBits != 0; nBits >>= 1)
					nProgress += nBits & 1;
			}
			sText += (sText.Length > 0 ? "\n" : string.Empty) + Tools.DecodeText("str_success_" + ach.ToString().Substring(3).ToLower() + "#%COUNT%;" + nProgress);
		}
		LangManager.GetInstance().SetText(m_AchievementText, sText);

		PlayerInfo[] playerInfoArray = game.GetMapInfo().playerInfoArray;
		sText = string.Empty;
		for (int i = 0; i < playerInfoArray.Length; ++i)
		{
			sText += (i > 0 ? "\n" : string.Empty) + Tools.DecodeText("str_success_stat#%CAMP%;" + ChSidePopup.GetSideTextId((ARMY_SIDE)i) + "#%DEATH%;" + playerInfoArray[i].nDeathArmy + "#%FORT%;" + playerInfoArray[i].nFortWin + "#%TRAIN%;" + playerInfoArray[i].nTrainWin);
		}
		LangManager.GetInstance().SetText(m_StatText, sText);
	}


	/// <summary>
	/// Returns straight to the title scene without any sound or cleanup.
	/// </summary>
	private void OnBackButton()
	{
		Application.LoadLevel("Title");

	}
}
