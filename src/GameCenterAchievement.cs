/// <summary>
/// The achievements that the game counts (AchievementInfo).
/// </summary>
public enum GameCenterAchievement
{
	GC_LocalPlayed,
	GC_LocalWon,
	GC_HotseatPlayed,
	GC_GameWon,
	GC_HardGameWon,
	GC_NorthGameWon,
	GC_SoutGameWon,
	GC_DifficultyWon,
	GC_SpeedWin,
	GC_HardGameWonRow,
	GC_CapturedStateCount,
	GC_CapturedFortCount,
	GC_RailMaster,
	GC_BigArmy
}
