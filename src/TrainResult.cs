/// <summary>
/// The result stored in TrainInfo.Tr when a train attack ends.
/// </summary>
public enum TrainResult
{
	TR_Att_Complete,
	TR_Att_Defeat
}
