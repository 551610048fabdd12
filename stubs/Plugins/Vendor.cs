// Stand-ins for the outside scripts and services that the game calls, beside the kit. The ad, social,
// test-flight and contact wrappers are plain: an ad shows nothing and a post is not made (each says
// so on standard output). SplineController and FractalNoise do their real maths; NetworkRigidbody sends
// its body's place to the other side.
using System.Collections.Generic;
using UnityEngine;

public static class ASE_ChartBoost
{
	public static void Init(string appId, string appSignature)
	{
	}

	public static void CacheMoreApps()
	{
	}
}

public static class ASE_Facebook
{
	public static void Connect(string appId)
	{
	}

	public static string GetUserId()
	{
		return string.Empty;
	}

	public static void SetCallbackInformations(string objectName, string methodName)
	{
	}

	/// <summary>No post is made here, and no callback comes.</summary>
	public static void Publish(string subject, string caption, string body, string URL_LINK, string URL_ICON)
	{
		Debug.Log("Facebook stand-in: the post is not made.");
	}
}

public static class ASE_Tools
{
	/// <summary>The result code at the head of a service's event message, or -1.</summary>
	public static int GetDataEvent(string sMsg)
	{
		int nResult;
		string sHead = (sMsg ?? string.Empty).Trim().Split(' ', ';', ':')[0];
		return int.TryParse(sHead, out nResult) ? nResult : -1;
	}
}

public static class Lorledor_AdManager
{
	public static void showIntersticial(string placement)
	{
		Debug.Log("Ad stand-in: no interstitial is shown.");
	}
}

public static class Lws_AdManager
{
	public static void createAlternateBanner(bool bTop)
	{
		Debug.Log("Ad stand-in: no banner is shown.");
	}

	public static void destroyBanner()
	{
	}

	public static void end()
	{
	}
}

public static class TestFlightBinding
{
	public static void PassCheckpoint(string sEntry)
	{
	}
}

public static class TallariaGroup
{
	public static EZValueChangedDelegate OnContact = obj => Debug.Log("Contact stand-in: no contact page is opened.");
}

/// <summary>A scrolling caustic effect on a mesh: nothing is drawn here.</summary>
public class CrumbleMesh : MonoBehaviour
{
	public float speed;
	public float scale;
	public float scrollSpeed_x;
	public float scrollSpeed_y;
}

/// <summary>The networking example's body: the view that observes it sends its place in the world
/// (not under its parent, which the other side may lack) to the other side's copy, which takes it at
/// once; nothing is smoothed, so Reset has nothing to clear.</summary>
public class NetworkRigidbody : MonoBehaviour
{
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		stream.Serialize(ref pos);
		stream.Serialize(ref rot);
		if (stream.isReading)
		{
			transform.position = pos;
			transform.rotation = rot;
		}
	}

	public void Reset()
	{
	}
}

/// <summary>A path through the children of SplineRoot (or of its own object), in order: Catmull-Rom
/// curves, each segment taking an equal share of the time 0..1.</summary>
public class SplineController : MonoBehaviour
{
	public GameObject SplineRoot;
	private readonly List<Vector3> m_Points = new List<Vector3>();

	public void Init()
	{
		m_Points.Clear();
		Transform root = SplineRoot != null ? SplineRoot.transform : transform;
		foreach (Transform child in root)
			m_Points.Add(child.position);
	}

	public Vector3 GetPositionAtTime(float fTime)
	{
		if (m_Points.Count == 0)
			Init();
		if (m_Points.Count == 0)
			return transform.position;
		if (m_Points.Count == 1)
			return m_Points[0];
		float fScaled = Mathf.Clamp01(fTime) * (m_Points.Count - 1);
		int nSegment = Mathf.Min((int)fScaled, m_Points.Count - 2);
		float t = fScaled - nSegment;
		Vector3 p0 = m_Points[Mathf.Max(nSegment - 1, 0)];
		Vector3 p1 = m_Points[nSegment];
		Vector3 p2 = m_Points[nSegment + 1];
		Vector3 p3 = m_Points[Mathf.Min(nSegment + 2, m_Points.Count - 1)];
		float t2 = t * t, t3 = t2 * t;
		return 0.5f * (2f * p1 + t * (p2 - p0) + t2 * (2f * p0 - 5f * p1 + 4f * p2 - p3) + t3 * (3f * p1 - p0 - 3f * p2 + p3));
	}
}

/// <summary>Fractal gradient noise: the hybrid multifractal sum of octaves of 2D gradient noise.</summary>
public class FractalNoise
{
	private readonly float[] m_Exponents;
	private readonly float m_fLacunarity;
	private readonly float m_fOctaves;
	private readonly int[] m_Perm = new int[512];

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		m_fLacunarity = inLacunarity;
		m_fOctaves = inOctaves;
		m_Exponents = new float[(int)inOctaves + 1];
		float fFrequency = 1f;
		for (int i = 0; i < m_Exponents.Length; i++)
		{
			m_Exponents[i] = (float)System.Math.Pow(fFrequency, -inH);
			fFrequency *= inLacunarity;
		}
		System.Random random = new System.Random(0);
		int[] perm = new int[256];
		for (int i = 0; i < 256; i++)
			perm[i] = i;
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int nSwap = perm[i];
			perm[i] = perm[j];
			perm[j] = nSwap;
		}
		for (int i = 0; i < 512; i++)
			m_Perm[i] = perm[i & 255];
	}

	private float Gradient(int nHash, float x, float y)
	{
		switch (nHash & 7)
		{
			case 0: return x + y;
			case 1: return x - y;
			case 2: return -x + y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}

	private static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	private static float Mix(float a, float b, float t)
	{
		return a + t * (b - a);
	}

	/// <summary>Gradient noise in about -1..1.</summary>
	private float Noise(float x, float y)
	{
		int xi = (int)System.Math.Floor(x), yi = (int)System.Math.Floor(y);
		float xf = x - xi, yf = y - yi;
		xi &= 255;
		yi &= 255;
		float u = Fade(xf), v = Fade(yf);
		int aa = m_Perm[m_Perm[xi] + yi], ab = m_Perm[m_Perm[xi] + yi + 1];
		int ba = m_Perm[m_Perm[xi + 1] + yi], bb = m_Perm[m_Perm[xi + 1] + yi + 1];
		return Mix(Mix(Gradient(aa, xf, yf), Gradient(ba, xf - 1f, yf), u),
			Mix(Gradient(ab, xf, yf - 1f), Gradient(bb, xf - 1f, yf - 1f), u), v);
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		float fResult = (Noise(x, y) + offset) * m_Exponents[0];
		float fWeight = fResult;
		x *= m_fLacunarity;
		y *= m_fLacunarity;
		int i = 1;
		for (; i < (int)m_fOctaves; i++)
		{
			fWeight = Mathf.Min(fWeight, 1f);
			float fSignal = (Noise(x, y) + offset) * m_Exponents[i];
			fResult += fWeight * fSignal;
			fWeight *= fSignal;
			x *= m_fLacunarity;
			y *= m_fLacunarity;
		}
		float fRemainder = m_fOctaves - (int)m_fOctaves;
		if (fRemainder > 0f)
			fResult += fRemainder * Noise(x, y) * m_Exponents[i];
		return fResult;
	}
}
