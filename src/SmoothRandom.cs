/*
 * Returns smoothly drifting pseudo-random values by sampling one lazily created shared
 * FractalNoise at Time.time × 0.01 × speed; GetVector3 uses a different second argument for each
 * axis.
 */
using UnityEngine;

/**  Utilitaire permettant d'obtenir des nombres 
aleatoires lissés */
public class SmoothRandom 
{
	private static FractalNoise s_Noise = null;

	public static Vector3 GetVector3(float speed)
	{
			float t = Time.time * 0.01f * speed;
			return  new Vector3(
					Get().HybridMultifractal(t, 15.73f, 0.58f),
					Get().HybridMultifractal(t, 63.94f, 0.58f),
					Get().HybridMultifractal(t, 0.2f, 0.58f));
	}

	public static float Get(float speed)
	{
		float t = Time.time * 0.01f * speed;
		// Scales time down by a further factor of 0.01.
		return Get().HybridMultifractal(t * 0.01f, 15.7f, 0.65f);
	}

	static FractalNoise Get()
	{
		if(s_Noise == null)  s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
		
		return s_Noise;
	}
}
