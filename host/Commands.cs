// The host's commands, one a line:
//   press NAME   taps the active button named NAME (or presses the GUI button of that caption); with
//                neither, sends the message NAME to the scene's root scripts; then runs a frame.
//                Where several active controls share a name, show calls the second NAME#1, and so on
//   tap X Y      a touch and mouse press at a screen point (1024x768, origin bottom left), released on
//                the next frame
//   key K [S]    presses the key K (a KeyCode name, or a named button such as Fire1) for one frame,
//                or holds it S seconds; K1+K2 presses several together
//   wait S       runs S seconds of game time
//   wait S TEXT  runs at most S seconds, until the screen shows TEXT (for two programs that play
//                together, where the peer's pace decides when a thing shows)
//   show         prints the screen as text
//   quit         ends the program
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Commands
{
	/// <summary>Runs one command line; false for quit.</summary>
	public static bool Run(string sLine, TextWriter output)
	{
		string[] words = sLine.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		string sArg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "press":
				Press(sArg, output);
				break;
			case "tap":
				string[] xy = sArg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				float x, y;
				if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					output.WriteLine("usage: tap X Y");
				else
					Tap(x, y);
				break;
			case "key":
				string[] keyArgs = sArg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				float fHold = 0f;
				if (keyArgs.Length == 0 || (keyArgs.Length > 1 && !float.TryParse(keyArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fHold)))
				{
					output.WriteLine("usage: key K[+K2...] [SECONDS]");
					break;
				}
				string[] keys = keyArgs[0].Split('+');
				foreach (string sKey in keys)
					Input.Set(sKey, true);
				RunFrame();
				Wait(fHold);
				foreach (string sKey in keys)
					Input.Set(sKey, false);
				break;
			case "wait":
				float fSeconds;
				string[] waitArgs = sArg.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
				if (waitArgs.Length == 0 || !float.TryParse(waitArgs[0], NumberStyles.Float, CultureInfo.InvariantCulture, out fSeconds))
					output.WriteLine("usage: wait SECONDS [TEXT]");
				else if (waitArgs.Length == 1)
					Wait(fSeconds);
				else
				{
					for (; fSeconds > 0f && !Player.QuitRequested && !Show().Contains(waitArgs[1]); fSeconds -= 0.25f)
						Wait(0.25f);
					if (fSeconds <= 0f)
						output.WriteLine("still no " + waitArgs[1]);
				}
				break;
			case "show":
				output.Write(Show());
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command " + words[0] + " (press, tap, key, wait, show, quit)");
				break;
		}
		return true;
	}

	public static void Wait(float fSeconds)
	{
		for (int i = (int)Math.Round(fSeconds / Player.FrameStep); i > 0 && !Player.QuitRequested; i--)
			Player.Frame();
	}

	/// <summary>Runs a frame in which, once its new scripts have started, the button is tapped, else
	/// the GUI button is pressed, else the message goes to the root scripts.</summary>
	public static void Press(string sName, TextWriter output)
	{
		Action press = null;
		press = () =>
		{
			Player.OnInput -= press;
			AutoSpriteControlBase control;
			if (Controls().TryGetValue(sName, out control))
			{
				if (!control.Tap())
					output.WriteLine(sName + " does not answer");
			}
			else if (!GUI.Press(sName))
			{
				bool bAnswered = false;
				foreach (MonoBehaviour script in Scenes.RootScripts)
				{
					if (script != null && script.gameObject.active)
					{
						bAnswered |= HasMethod(script, sName);
						script.SendMessage(sName);
					}
				}
				if (!bAnswered)
					output.WriteLine("nothing answers press " + sName);
			}
		};
		Player.OnInput += press;
		RunFrame();
	}

	private static bool HasMethod(MonoBehaviour script, string sName)
	{
		for (Type t = script.GetType(); t != null; t = t.BaseType)
			if (t.GetMethod(sName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null)
				return true;
		return false;
	}

	public static void Tap(float x, float y)
	{
		Vector2 vPos = new Vector2(x, y);
		Input.mousePosition = vPos;
		Input.SetTouches(new Touch { fingerId = 0, position = vPos, phase = TouchPhase.Began });
		Input.Set("mouse0", true);
		RunFrame();
		Input.SetTouches(new Touch { fingerId = 0, position = vPos, phase = TouchPhase.Ended });
		Input.Set("mouse0", false);
		RunFrame();
	}

	/// <summary>A frame; when it loads another scene, also the new scene's first frame, so that
	/// what comes next sees the scene started.</summary>
	private static void RunFrame()
	{
		string sScene = Application.loadedLevelName;
		Player.Frame();
		if (Application.loadedLevelName != sScene)
			Player.Frame();
	}

	/// <summary>The scene's name, each active text, button and slider in hierarchy order, the GUI's labels.</summary>
	public static string Show()
	{
		StringWriter screen = new StringWriter();
		screen.WriteLine("-- " + Application.loadedLevelName + string.Format(CultureInfo.InvariantCulture, " ({0:0.0} s)", Time.time));
		Walk((go, sName) =>
		{
			if (!InSight(go))
				return;
			AutoSpriteControlBase control = go.GetComponent<AutoSpriteControlBase>();
			SpriteText text = go.GetComponent<SpriteText>();
			bool bIsLabel = go.transform.parent != null && go.transform.parent.GetComponent<AutoSpriteControlBase>() != null;
			if (control != null)
			{
				string sLabel = Label(control);
				screen.WriteLine((control is UISlider ? "slider " : "button ") + sName + " [" + control.Describe() + "]"
					+ (sLabel.Length > 0 ? " \"" + sLabel + "\"" : string.Empty) + (control.hidden ? " (hidden)" : string.Empty));
			}
			else if (text != null && !bIsLabel && text.Text.Length > 0)
				screen.WriteLine("text " + go.name + ": " + text.Text.Replace("\n", " / ") + (Hidden(go) ? " (hidden)" : string.Empty));
		});
		foreach (string sDrawn in GUI.Drawn)
			screen.WriteLine("gui " + sDrawn);
		MapScreen.Show(screen);
		BattleScreen.Show(screen);
		FortScreen.Show(screen);
		TrainScreen.Show(screen);
		EditorScreen.Show(screen);
		return screen.ToString();
	}

	/// <summary>The active controls by the names that show prints.</summary>
	private static Dictionary<string, AutoSpriteControlBase> Controls()
	{
		Dictionary<string, AutoSpriteControlBase> controls = new Dictionary<string, AutoSpriteControlBase>();
		Walk((go, sName) =>
		{
			AutoSpriteControlBase control = go.GetComponent<AutoSpriteControlBase>();
			if (control != null)
				controls[sName] = control;
		});
		return controls;
	}

	/// <summary>Visits the active objects in sight in hierarchy order (not those of a dismissed
	/// panel), with their names made unique (NAME#1 for the second of a name, and so on).</summary>
	private static void Walk(Action<GameObject, string> visit)
	{
		Dictionary<string, int> seen = new Dictionary<string, int>();
		Action<Transform> walk = null;
		walk = t =>
		{
			UIPanelBase panel = t.GetComponent<UIPanelBase>();
			if (panel != null && !panel.shown)
				return;
			if (t.gameObject.active)
			{
				int nSeen;
				seen.TryGetValue(t.name, out nSeen);
				seen[t.name] = nSeen + 1;
				visit(t.gameObject, nSeen == 0 ? t.name : t.name + "#" + nSeen);
			}
			foreach (Transform child in t)
				walk(child);
		};
		foreach (GameObject go in Player.SceneObjects)
			if (go.transform.parent == null)
				walk(go.transform);
	}

	private static string Label(AutoSpriteControlBase control)
	{
		SpriteText text = control.spriteText;
		if (text == null)
		{
			foreach (Transform child in control.transform)
				if (child.gameObject.active && (text = child.GetComponent<SpriteText>()) != null)
					break;
		}
		return text == null ? string.Empty : text.Text.Replace("\n", " / ");
	}

	/// <summary>Whether the object stands on the screen (1024x768 around the main camera): a popup
	/// slid out of sight, as the closed shop, is not shown.</summary>
	private static bool InSight(GameObject go)
	{
		Vector3 vCamera = Camera.mainCamera != null ? Camera.mainCamera.transform.position : Vector3.zero;
		Vector3 vPos = go.transform.position - vCamera;
		return Math.Abs(vPos.x) <= 512f && Math.Abs(vPos.y) <= 384f;
	}

	private static bool Hidden(GameObject go)
	{
		return go.renderer != null && !go.renderer.enabled;
	}
}
