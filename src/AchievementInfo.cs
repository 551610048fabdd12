using System;

/// <summary>
/// The progress of each achievement, saved with the profiles. Most count up; GC_DifficultyWon
/// keeps one bit for each side and difficulty won (bit side * 3 + difficulty), and
/// GC_HardGameWonRow counts hard wins in a row (a negative step ends the row).
/// </summary>
[Serializable]
public class AchievementInfo
{
	public int[] m_Progress = new int[Enum.GetValues(typeof(GameCenterAchievement)).Length];

	public void AddAchievement(GameCenterAchievement GC_Ach, int nAdd)
	{
		int nId = (int)GC_Ach;
		switch (GC_Ach)
		{
			case GameCenterAchievement.GC_DifficultyWon:
				m_Progress[nId] |= 1 << nAdd;
				break;
			case GameCenterAchievement.GC_HardGameWonRow:
				m_Progress[nId] = nAdd < 0 ? 0 : m_Progress[nId] + nAdd;
				break;
			default:
				m_Progress[nId] += nAdd;
				break;
		}
	}
}
