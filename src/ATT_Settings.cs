/// <summary>
/// The train attack's tuning tables (ATT_Params).
/// </summary>
public class ATT_Settings : Settings
{
	void Awake()
	{
		m_originalParamsArray = ATT_Params.ORIGINAL;
	}
}
