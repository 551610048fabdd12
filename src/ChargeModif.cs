/// <summary>
/// How a move order treats the cavalry's charge: left as it is, or charging.
/// </summary>
public enum ChargeModif
{
	None,
	Charge
}
