using System;

/// <summary>
/// What a side has done over a game: armies lost, forts and trains won.
/// </summary>
[Serializable]
public class PlayerInfo
{
	public enum InfoType
	{
		DeathArmy,
		FortWin,
		TrainWin
	}

	public int nDeathArmy;
	public int nFortWin;
	public int nTrainWin;

	public void Reset()
	{
		nDeathArmy = 0;
		nFortWin = 0;
		nTrainWin = 0;
	}
}
