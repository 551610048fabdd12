/// <summary>
/// The fort capture's tuning tables (CAP_Params).
/// </summary>
public class CAP_Settings : Settings
{
	void Awake()
	{
		m_originalParamsArray = CAP_Params.ORIGINAL;
		m_minParams = CAP_Params.MIN;
		m_maxParams = CAP_Params.MAX;
	}
}
