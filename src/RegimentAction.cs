/// <summary>
/// What a regiment's aim asks of its fire: nothing yet, to hold the fire, or to release it.
/// </summary>
public enum RegimentAction
{
	ActR_None,
	ActR_Fire,
	ActR_Endfire
}
