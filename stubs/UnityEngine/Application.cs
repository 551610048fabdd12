// Stand-in for the engine's application services, run headless: levels, paths, resources, player
// preferences in a file, game time, the screen, logging, and file:// downloads (other web requests fail).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Dutch = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Spanish = 34
	}

	public enum DeviceOrientation
	{
		Unknown
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 1
	}

	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static int loadedLevel = -1;

		public static RuntimePlatform platform
		{
			// Always LinuxPlayer here; Unity gives the platform the game runs on.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static SystemLanguage systemLanguage
		{
			// Always English here; Unity gives the device's language.
			get { return SystemLanguage.English; }
		}

		/// <summary>The first folder holding Assets/ from the current directory upward, else the current directory.</summary>
		internal static string RootPath
		{
			get
			{
				for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
						return dir.FullName;
				return Directory.GetCurrentDirectory();
			}
		}

		public static string dataPath
		{
			get { return Path.Combine(RootPath, "Assets"); }
		}

		/// <summary>$GAME_USER_DATA, else UserData beside Assets/.</summary>
		public static string persistentDataPath
		{
			get
			{
				string sPath = Environment.GetEnvironmentVariable("GAME_USER_DATA");
				if (string.IsNullOrEmpty(sPath))
					sPath = Path.Combine(RootPath, "UserData");
				Directory.CreateDirectory(sPath);
				return sPath;
			}
		}

		private static bool IsInBuild(string name)
		{
			if (Array.IndexOf(Player.Scenes, name) >= 0)
				return true;
			Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		public static void LoadLevel(string name)
		{
			if (IsInBuild(name))
				Player.RequestLevel(name, null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (!IsInBuild(name))
				return null;
			AsyncOperation op = new AsyncOperation();
			Player.RequestLevel(name, op);
			return op;
		}

		public static void Quit()
		{
			// Only a flag is set here for Player; Unity's player quits, and the editor ignores the
			// call.
			Player.QuitRequested = true;
		}
	}

	public sealed class AsyncOperation
	{
		public bool isDone;
		public float progress;

		internal AsyncOperation()
		{
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = Player.FrameStep;
		public static float timeScale = 1f;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed but settable here; in Unity width and height are read-only and give the current
		/// screen size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool showCursor = true;
		public static bool fullScreen = true;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			// The context is ignored here; in the Unity editor it picks out the object the message
			// points to.
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public class TextAsset : Object
	{
		private byte[] m_Bytes = new byte[0];

		internal TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		/// <summary>The prefab that the host registered under the path, else a text asset from
		/// Assets/Resources/path with any extension, else null.</summary>
		public static Object Load(string path)
		{
			Object prefab;
			if (Player.s_Prefabs.TryGetValue(path, out prefab))
				return prefab;
			string sFile = Path.Combine(Application.dataPath, "Resources", path);
			string sDir = Path.GetDirectoryName(sFile);
			if (Directory.Exists(sDir))
			{
				foreach (string sCandidate in Directory.GetFiles(sDir, Path.GetFileName(sFile) + ".*"))
					if (Path.GetFileNameWithoutExtension(sCandidate) == Path.GetFileName(sFile))
						return new TextAsset(Path.GetFileName(sFile), File.ReadAllBytes(sCandidate));
			}
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = Load(path);
			if (found is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return go.GetComponent(systemTypeInstance);
			return systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}
	}

	/// <summary>Player preferences kept in the file PlayerPrefs.txt under persistentDataPath, read once
	/// (again when that folder changes) and written at each change.</summary>
	public static class PlayerPrefs
	{
		private static string s_sLoadedFrom;
		private static Dictionary<string, int> s_Values;

		private static Dictionary<string, int> Values
		{
			get
			{
				string sFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_sLoadedFrom != sFile)
				{
					s_sLoadedFrom = sFile;
					s_Values = new Dictionary<string, int>();
					int nValue;
					if (File.Exists(sFile))
						foreach (string sLine in File.ReadAllLines(sFile))
						{
							int nEqual = sLine.IndexOf('=');
							if (nEqual > 0 && int.TryParse(sLine.Substring(nEqual + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
								s_Values[sLine.Substring(0, nEqual)] = nValue;
						}
				}
				return s_Values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int nValue;
			return Values.TryGetValue(key, out nValue) ? nValue : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in s_Values)
				lines.Add(pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture));
			File.WriteAllLines(s_sLoadedFrom, lines);
		}
	}

	public class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		/// <summary>An empty bundle: no asset comes in a download here.</summary>
		public Object[] LoadAll()
		{
			return new Object[0];
		}

		/// <summary>Nothing is held here to release.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	/// <summary>A download: file:// reads the file at once; any other address fails.</summary>
	public sealed class WWW : IDisposable
	{
		private readonly byte[] m_Bytes = new byte[0];
		private readonly string m_sError;

		public WWW(string url)
		{
			if (url.StartsWith("file://"))
			{
				string sPath = url.Substring("file://".Length);
				if (File.Exists(sPath))
					m_Bytes = File.ReadAllBytes(sPath);
				else
					m_sError = "Couldn't open file " + sPath;
			}
			else
				m_sError = "Couldn't resolve host name";
		}

		public bool isDone
		{
			// Always true here, since the constructor reads the file or fails at once; Unity's
			// download finishes later.
			get { return true; }
		}

		public string error
		{
			get { return m_sError; }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public int size
		{
			get { return m_Bytes.Length; }
		}

		public AudioClip audioClip
		{
			// A new clip on each call, made without the downloaded bytes; Unity's is built from
			// the download.
			get { return new AudioClip(); }
		}

		public AssetBundle assetBundle
		{
			get { return m_sError == null ? new AssetBundle() : null; }
		}

		/// <summary>
		/// Leaves the texture as it is; Unity loads the downloaded image into it.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
		}

		public void Dispose()
		{
		}
	}

	public static class Handheld
	{
		/// <summary>No video is played here: it returns at once.</summary>
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
		}
	}
}
