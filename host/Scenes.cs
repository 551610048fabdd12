// The scene list in build order, and what each scene holds that no file says: its root scripts, the
// inspector values that the code needs, the buttons that a player presses, and a blank placeholder
// for every other unset public field of an engine or kit type (see Placeholders). Each scene also
// holds the main camera and the kit's UIManager. A scene enters the list with the part of the game
// that brings its scripts into the build.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	private static readonly List<KeyValuePair<string, Action>> s_List = new List<KeyValuePair<string, Action>>
	{
		new KeyValuePair<string, Action>("Success", BuildSuccess),
	};

	private static readonly List<MonoBehaviour> s_RootScripts = new List<MonoBehaviour>();

	public static string[] Names
	{
		get { return s_List.ConvertAll(p => p.Key).ToArray(); }
	}

	/// <summary>The scripts that the scene loader put at the roots of the current scene.</summary>
	public static MonoBehaviour[] RootScripts
	{
		get { return s_RootScripts.ToArray(); }
	}

	/// <summary>Starts the engine at the named scene (scene 0 when null) and runs its first frame.</summary>
	public static void Boot(string sScene)
	{
		Player.Reset();
		Prefabs.Register();
		Player.Scenes = Names;
		Player.SceneLoader = Build;
		Player.LoadScene(sScene ?? Names[0]);
		Player.Frame();
	}

	private static void Build(string sName)
	{
		s_RootScripts.Clear();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		new GameObject("UIManager").AddComponent<UIManager>();
		s_List.Find(p => p.Key == sName).Value();
		foreach (MonoBehaviour script in s_RootScripts)
			Placeholders.Fill(script.gameObject);
	}

	/// <summary>A root object holding the script T.</summary>
	public static T Root<T>(string sName) where T : MonoBehaviour
	{
		T script = new GameObject(sName).AddComponent<T>();
		s_RootScripts.Add(script);
		return script;
	}

	/// <summary>A button under parent that calls method on target when tapped, with a label.</summary>
	public static T Button<T>(string sName, Transform parent, MonoBehaviour target, string sMethod, string sLabel) where T : UIButton
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent;
		T btn = go.AddComponent<T>();
		btn.scriptWithMethodToInvoke = target;
		btn.methodToInvoke = sMethod ?? string.Empty;
		if (sLabel != null)
			btn.spriteText = Text(sName + "Text", go.transform, sLabel);
		return btn;
	}

	/// <summary>A text under parent.</summary>
	public static SpriteText Text(string sName, Transform parent, string sText)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent;
		SpriteText text = go.AddComponent<SpriteText>();
		text.Text = sText;
		return text;
	}

	private static void BuildSuccess()
	{
		MNU_Success mnu = Root<MNU_Success>("MNU_Success");
		Button<UIButton>("BackButton", mnu.transform, mnu, "OnBackButton", null);
	}
}
