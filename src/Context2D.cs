/*
 * Keeps a scale factor equal to the screen size divided by a reference resolution and applies it
 * to objects it instantiates. GetInstance lazily creates one GameObject carrying the component;
 * Awake and each level load recompute the factor, and both Instantiate2D overloads multiply the
 * clone's local scale by it. For a 2048x1536 screen against the 1024x768 reference the factor is
 * (2, 2, 1).
 */
using System;
using UnityEngine;

public class Context2D : MonoBehaviour {
	public Vector2 v2Reference = new Vector2(1024, 768);
	public Vector3 v3Scale = Vector3.one;

	static Context2D instance = null;
	public static Context2D GetInstance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject("Context2D");
			instance = go.AddComponent<Context2D>();
			
		}
		return instance;
	}
	void Awake () {
		// Kept across scene loads so the lazily created instance stays valid.
		DontDestroyOnLoad(gameObject);
		v3Scale.x = Screen.width/v2Reference.x;
		v3Scale.y = Screen.height/v2Reference.y;
		v3Scale.z = 1f;
	}
	void OnLevelWasLoaded(int nLevel) {
		v3Scale.x = Screen.width/v2Reference.x;
		v3Scale.y = Screen.height/v2Reference.y;
		v3Scale.z = 1f;
	}
	
	public UnityEngine.Object Instantiate2D(UnityEngine.Object original) {
		UnityEngine.Object cloneObj = UnityEngine.Object.Instantiate(original);
		// A clone that is neither a GameObject nor a Component is returned unscaled.
		if(cloneObj is GameObject )
		{
			Transform tr = ((GameObject)cloneObj).transform;
			tr.localScale = Vector3.Scale(tr.localScale,v3Scale);
		}
		else if (cloneObj is Component)
		{
			Transform tr = ((Component)cloneObj).transform;
			tr.localScale = Vector3.Scale(tr.localScale,v3Scale);
		}
		return cloneObj;
	}
	public UnityEngine.Object Instantiate2D(UnityEngine.Object original, Vector3 position, Quaternion rotation) {
		UnityEngine.Object cloneObj = UnityEngine.Object.Instantiate(original, position, rotation);
		if(cloneObj is GameObject )
		{
			Transform tr = ((GameObject)cloneObj).transform;
			tr.localScale = Vector3.Scale(tr.localScale,v3Scale);
		}
		else if (cloneObj is Component)
		{
			Transform tr = ((Component)cloneObj).transform;
			tr.localScale = Vector3.Scale(tr.localScale,v3Scale);
		}
		return cloneObj;
	}
}
