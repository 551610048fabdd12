using UnityEngine;

/// <summary>
/// One value of the tuning panel: its label, original value, current value and bounds. A variable
/// marked bSameLine shares its line with the next one (a Min and its Max).
/// </summary>
public class TuningVariable
{
	public enum VAR_TYPE
	{
		VT_INT,
		VT_FLOAT
	}

	public string m_sLabel;
	public float m_fOriginal;
	public float m_fValue;
	public float m_fMin;
	public float m_fMax;
	public VAR_TYPE m_Type;
	public bool m_bSameLine;

	public TuningVariable(string sLabel, float fOriginal, float fValue, float fMin, float fMax, VAR_TYPE type, bool bSameLine)
	{
		m_sLabel = sLabel;
		m_fOriginal = fOriginal;
		m_fMin = fMin;
		m_fMax = fMax;
		m_Type = type;
		m_bSameLine = bSameLine;
		SetValue(fValue);
	}

	/// <summary>
	/// Clamped to the bounds, rounded for an int.
	/// </summary>
	public void SetValue(float fValue)
	{
		fValue = Mathf.Clamp(fValue, m_fMin, m_fMax);
		m_fValue = m_Type == VAR_TYPE.VT_INT ? Mathf.RoundToInt(fValue) : fValue;
	}

	/// <summary>
	/// One unit for an int, a twentieth of the range for a float.
	/// </summary>
	public float GetStep()
	{
		return m_Type == VAR_TYPE.VT_INT ? 1f : (m_fMax - m_fMin) / 20f;
	}

	public string GetValueText()
	{
		return m_Type == VAR_TYPE.VT_INT ? ((int)m_fValue).ToString() : m_fValue.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}
}
