/// <summary>
/// The values of the debug tuning panel, by index in the order they were added.
/// </summary>
public class GameTuning
{
	/// <summary>
	/// Fixed at the capacity given to the constructor; slots past m_nCount stay null.
	/// </summary>
	private TuningVariable[] m_variableArray;
	/// <summary>
	/// How many variables have been added, and the index the next one takes.
	/// </summary>
	private int m_nCount = 0;

	public GameTuning(int nCapacity)
	{
		m_variableArray = new TuningVariable[nCapacity];
	}

	/// <summary>
	/// Indices follow the order of the calls; adding one past the capacity throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void AddVariable(string sLabel, float fOriginal, float fValue, float fMin, float fMax, TuningVariable.VAR_TYPE type, bool bSameLine)
	{
		m_variableArray[m_nCount++] = new TuningVariable(sLabel, fOriginal, fValue, fMin, fMax, type, bSameLine);
	}

	public void SetValue(int nIndex, float fOriginal, float fValue)
	{
		m_variableArray[nIndex].m_fOriginal = fOriginal;
		m_variableArray[nIndex].SetValue(fValue);
	}

	public float GetValue(int nIndex)
	{
		return m_variableArray[nIndex].m_fValue;
	}

	public int GetValueInt(int nIndex)
	{
		// The cast truncates toward zero: 2.9 gives 2 and -1.5 gives -1.
		return (int)m_variableArray[nIndex].m_fValue;
	}

	public int GetCount()
	{
		return m_nCount;
	}

	public TuningVariable GetVariable(int nIndex)
	{
		return m_variableArray[nIndex];
	}
}
