using UnityEngine;

/// <summary>
/// The computer's pace for a regiment type: the seconds between two moves (slot 0) and two shots
/// (slot 1), -1 for no wait, and when each slot last acted.
/// </summary>
public class IABattleTimer
{
	public float[] fTimerArray;
	public float[] fUpdateTimerArray;

	public IABattleTimer(float[] timerArray)
	{
		fTimerArray = timerArray;
		fUpdateTimerArray = new float[timerArray.Length];
	}

	public void Destroy()
	{
		fTimerArray = null;
		fUpdateTimerArray = null;
	}
}
