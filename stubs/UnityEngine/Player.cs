// Stand-in for the engine's player loop, run headless: the scene's objects, messages by reflection,
// the fixed-step frame (Start, Update, Invoke, coroutines, LateUpdate, OnGUI), Destroy at the end of
// the frame and level loading through the scene loader that the host registers. Not an engine API:
// the host (host/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scene headless for the host and the tests. Scripts receive messages by reflection,
	/// and each type's method lookup is cached by name. Each Frame sends Start, runs the host's
	/// input hook, then sends Update, runs due invokes and ready coroutines, runs the frame hook,
	/// and sends LateUpdate and OnGUI. It then carries out destroys, repeating while destroys queue
	/// more, and loads any requested level last. Awake and OnEnable for objects built by the scene
	/// loader wait until the loader returns.
	/// </summary>
	public static class Player
	{
		public const float FrameStep = 1f / 30f;

		/// <summary>While true, new GameObjects are prefabs: outside the scene and never sent messages.</summary>
		public static bool BuildingPrefabs;
		/// <summary>Builds the named scene; objects created inside get Awake once it returns.</summary>
		public static Action<string> SceneLoader;
		/// <summary>The scene names in build order.</summary>
		public static string[] Scenes = new string[0];
		/// <summary>Run every frame after Update (the kit's sprite animations).</summary>
		public static event Action OnFrame;
		/// <summary>Run every frame after Start and before Update: where the host's taps land, as the
		/// kit's input does.</summary>
		public static event Action OnInput;
		/// <summary>Every exception thrown by a message, a coroutine or an invoke, also written to standard error.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static int FrameCount;
		public static bool QuitRequested;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly Dictionary<string, Object> s_Prefabs = new Dictionary<string, Object>();
		private static readonly List<Object> s_PendingDestroy = new List<Object>();
		private static readonly List<Component> s_Deferred = new List<Component>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		private static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		private static bool s_bDeferring;
		private static string s_sPendingLevel;
		private static AsyncOperation s_PendingAsync;
		private static double s_dTime;
		private static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
		private static double s_dNextSlot;
		internal static readonly List<GameObject> s_AllPrefabs = new List<GameObject>();
		/// <summary>True from the scene loader's start until its objects have had Awake.</summary>
		internal static bool LoadingScene;
		internal static int SceneLoadCount;

		/// <summary>Puts the engine back to its state at start: no objects (those there were are
		/// destroyed, so that they equal null), no prefabs, time 0.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_bDestroyed = true;
				go.m_Components.ForEach(c => c.m_bDestroyed = true);
			}
			s_Objects.Clear();
			s_Prefabs.Clear();
			s_AllPrefabs.Clear();
			s_PendingDestroy.Clear();
			s_Deferred.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			Errors.Clear();
			s_sPendingLevel = null;
			s_PendingAsync = null;
			s_dTime = 0;
			Time.time = 0f;
			Time.timeScale = 1f;
			FrameCount = 0;
			QuitRequested = false;
			BuildingPrefabs = false;
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = -1;
			Input.Clear();
			GUI.Clear();
			Network.Reset();
		}

		public static void RegisterPrefab(string name, Object prefab)
		{
			s_Prefabs[name] = prefab;
		}

		/// <summary>The live objects of the scene, those kept by DontDestroyOnLoad included.</summary>
		public static GameObject[] SceneObjects
		{
			get { return s_Objects.FindAll(go => !go.m_bDestroyed).ToArray(); }
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		/// <summary>A prefab by name: one registered for Resources, else one that the host built.</summary>
		internal static Object FindPrefab(string name)
		{
			Object found;
			if (s_Prefabs.TryGetValue(name, out found))
				return found;
			return s_AllPrefabs.FindLast(go => go.name == name);
		}

		/// <summary>True when a level is to load at the end of this frame.</summary>
		internal static bool LevelPending
		{
			get { return s_sPendingLevel != null; }
		}

		/// <summary>Sends the message to every script of the scene (the engine's network messages).</summary>
		internal static void SendToAll(string methodName, object[] args)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_bDestroyed || !go.m_bActive)
					continue;
				foreach (Component comp in go.m_Components.ToArray())
					if (comp is MonoBehaviour b && b.enabled && !comp.m_bDestroyed)
						Send(comp, methodName, args);
			}
		}

		#region Messages
		internal static bool Send(Component comp, string methodName, object[] args)
		{
			MethodInfo method = FindMethod(comp.GetType(), methodName, args == null ? 0 : args.Length);
			if (method == null)
				return false;
			if (method.GetParameters().Length == 0)
				args = null;
			try
			{
				method.Invoke(comp, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
			}
			return true;
		}

		private static MethodInfo FindMethod(Type type, string methodName, int nArgs)
		{
			string key = type.AssemblyQualifiedName + ":" + methodName;
			MethodInfo[] found;
			if (!s_Methods.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == methodName && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				}
				found = list.ToArray();
				s_Methods[key] = found;
			}
			foreach (MethodInfo m in found)
				if (m.GetParameters().Length == nArgs)
					return m;
			return found.Length > 0 && found[0].GetParameters().Length == 0 ? found[0] : null;
		}

		internal static void LogException(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static Type FindType(string className)
		{
			Type type;
			if (!s_Types.TryGetValue(className, out type))
			{
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (Type t in asm.GetTypes())
						if (t.Name == className && typeof(Component).IsAssignableFrom(t))
							type = t;
				}
				s_Types[className] = type;
			}
			return type;
		}
		#endregion

		#region Life cycle
		internal static void ComponentAdded(Component comp)
		{
			if (comp.m_GameObject.m_bIsPrefab)
				return;
			if (s_bDeferring)
				s_Deferred.Add(comp);
			else if (comp.m_GameObject.m_bActive)
				Wake(comp);
		}

		internal static void ComponentsCreated(List<Component> comps)
		{
			if (s_bDeferring)
				s_Deferred.AddRange(comps);
			else
				foreach (Component comp in comps)
					if (comp.m_GameObject.m_bActive && !comp.m_bDestroyed)
						Wake(comp);
		}

		private static void Wake(Component comp)
		{
			if (!comp.m_bAwoken)
			{
				comp.m_bAwoken = true;
				Send(comp, "Awake", null);
			}
			if (comp is Behaviour b && b.enabled && !comp.m_bEnableSent && !comp.m_bDestroyed && comp.m_GameObject.m_bActive)
			{
				comp.m_bEnableSent = true;
				Send(comp, "OnEnable", null);
			}
		}

		internal static void SetActive(GameObject go, bool bActive)
		{
			if (go.m_bActive == bActive)
				return;
			go.m_bActive = bActive;
			if (go.m_bIsPrefab || go.m_bDestroyed || s_bDeferring)
				return;
			foreach (Component comp in go.m_Components.ToArray())
			{
				if (bActive)
					Wake(comp);
				else
					Disable(comp);
			}
		}

		private static void Disable(Component comp)
		{
			s_Coroutines.ForEach(c => { if (c.m_Owner == comp) c.m_bDone = true; });
			if (comp.m_bEnableSent)
			{
				comp.m_bEnableSent = false;
				Send(comp, "OnDisable", null);
			}
		}

		internal static void Destroy(Object obj)
		{
			if (!Object.IsNull(obj) && !s_PendingDestroy.Contains(obj))
				s_PendingDestroy.Add(obj);
		}

		private static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			// Destroying a Transform does nothing in this stub, unlike Unity, which logs an error
			// that it is not allowed.
			if (obj is GameObject go)
			{
				foreach (Transform child in go.m_Transform.m_Children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component comp in go.m_Components.ToArray())
					DestroyComponent(comp);
				go.m_bDestroyed = true;
				if (go.m_Transform.m_Parent != null)
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			}
			else if (obj is Component comp && !(comp is Transform))
			{
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else if (!(obj is Component))
				obj.m_bDestroyed = true;
		}

		private static void DestroyComponent(Component comp)
		{
			Disable(comp);
			s_Invokes.RemoveAll(i => i.m_Owner == comp);
			if (comp.m_bAwoken)
				Send(comp, "OnDestroy", null);
			comp.m_bDestroyed = true;
		}
		#endregion

		#region Finding
		internal static List<Object> FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_Objects)
			{
				if (go.m_bDestroyed || !go.m_bActive)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component comp in go.m_Components)
					if (type.IsInstanceOfType(comp) && !comp.m_bDestroyed)
						found.Add(comp);
			}
			return found;
		}

		internal static GameObject FindGameObject(string name)
		{
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject go in s_Objects)
			{
				if (go.m_bDestroyed || go.name != parts[0])
					continue;
				if (parts.Length == 1)
				{
					if (go.m_bActive && (!name.StartsWith("/") || go.m_Transform.m_Parent == null))
						return go;
				}
				else if (go.m_Transform.m_Parent == null)
				{
					Transform t = go.m_Transform.Find(parts[1]);
					if (t != null && t.gameObject.m_bActive)
						return t.gameObject;
				}
			}
			return null;
		}

		internal static List<GameObject> FindWithTag(string tag)
		{
			return s_Objects.FindAll(go => !go.m_bDestroyed && go.m_bActive && go.m_sTag == tag);
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.m_bActive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Stack.Push(routine);
			Step(c);
			if (!c.m_bDone)
				s_Coroutines.Add(c);
			return c;
		}

		private static void Step(Coroutine c)
		{
			while (c.m_Stack.Count > 0)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool bMore;
				try
				{
					bMore = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					break;
				}
				if (!bMore)
				{
					c.m_Stack.Pop();
					continue;
				}
				object yielded = top.Current;
				c.m_Wait = null;
				c.m_nResumeFrame = FrameCount + 1;
				c.m_fResumeTime = 0f;
				if (yielded is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				if (yielded is WaitForSeconds wait)
					c.m_fResumeTime = Time.time + wait.m_fSeconds;
				else if (yielded is Coroutine || yielded is WWW || yielded is AsyncOperation)
					c.m_Wait = yielded;
				return;
			}
			c.m_bDone = true;
		}

		private static bool IsReady(Coroutine c)
		{
			if (FrameCount < c.m_nResumeFrame || Time.time < c.m_fResumeTime)
				return false;
			if (c.m_Wait is Coroutine other)
				return other.m_bDone;
			if (c.m_Wait is WWW www)
				return www.isDone;
			if (c.m_Wait is AsyncOperation op)
				return op.isDone;
			return true;
		}

		private sealed class PendingInvoke
		{
			public MonoBehaviour m_Owner;
			public string m_sMethod;
			public float m_fTime;
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float time)
		{
			s_Invokes.Add(new PendingInvoke { m_Owner = owner, m_sMethod = methodName, m_fTime = Time.time + time });
		}

		private static void RunInvokes()
		{
			List<PendingInvoke> due = s_Invokes.FindAll(i => i.m_fTime <= Time.time);
			s_Invokes.RemoveAll(due.Contains);
			foreach (PendingInvoke i in due)
				if (i.m_Owner != null && i.m_Owner.gameObject.m_bActive)
					Send(i.m_Owner, i.m_sMethod, null);
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_bDone)
					continue;
				if (c.m_Owner == null || !c.m_Owner.gameObject.m_bActive)
					c.m_bDone = true;
				else if (IsReady(c))
					Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_bDone);
		}
		#endregion

		#region Frame
		/// <summary>Runs one frame of game time.</summary>
		public static void Frame()
		{
			// While a network game is open, a frame runs no sooner than its real-time slot, so that the
			// two programs keep the same pace.
			if (Network.IsOpen)
			{
				double dNow = s_Clock.Elapsed.TotalSeconds;
				if (s_dNextSlot > dNow)
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(s_dNextSlot - dNow));
				s_dNextSlot = Math.Max(s_dNextSlot, dNow) + FrameStep;
			}
			else
				s_dNextSlot = 0;
			Network.Poll();
			if (FrameCount > 0)
				s_dTime += FrameStep * Time.timeScale;
			Time.time = (float)s_dTime;
			// Each frame lasts FrameStep of game time, however long it takes in real time, unlike
			// Unity, whose deltaTime follows the real clock.
			Time.deltaTime = FrameStep * Time.timeScale;

			GameObject[] objects = s_Objects.ToArray();
			// No FixedUpdate is ever sent in this stub, unlike Unity, which calls it at its fixed
			// rate before Update.
			ForEachBehaviour(objects, comp =>
			{
				if (!comp.m_bStarted)
				{
					comp.m_bStarted = true;
					Send(comp, "Start", null);
				}
			});
			OnInput?.Invoke();
			ForEachBehaviour(objects, comp =>
			{
				if (!comp.m_bStarted)
				{
					comp.m_bStarted = true;
					Send(comp, "Start", null);
				}
				Send(comp, "Update", null);
			});
			RunInvokes();
			RunCoroutines();
			OnFrame?.Invoke();
			ForEachBehaviour(s_Objects.ToArray(), comp => Send(comp, "LateUpdate", null));
			GUI.BeginFrame();
			// OnGUI runs once a frame in this stub, unlike Unity, which calls it several times a
			// frame, once for each GUI event such as layout and repaint.
			ForEachBehaviour(s_Objects.ToArray(), comp => Send(comp, "OnGUI", null));
			GUI.EndFrame();

			EndOfFrame();
			Input.EndFrame();
			FrameCount++;
		}

		private static void ForEachBehaviour(GameObject[] objects, Action<Behaviour> action)
		{
			foreach (GameObject go in objects)
			{
				if (go.m_bDestroyed || !go.m_bActive)
					continue;
				foreach (Component comp in go.m_Components.ToArray())
					if (comp is MonoBehaviour b && b.enabled && comp.m_bAwoken && !comp.m_bDestroyed && go.m_bActive)
						action(b);
			}
		}

		private static void EndOfFrame()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] pending = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object obj in pending)
					DestroyNow(obj);
			}
			s_Objects.RemoveAll(go => go.m_bDestroyed);
			if (s_sPendingLevel != null)
			{
				string sLevel = s_sPendingLevel;
				s_sPendingLevel = null;
				LoadScene(sLevel);
			}
		}

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			s_sPendingLevel = name;
			s_PendingAsync = op;
		}

		/// <summary>Loads a scene at once: every object not kept by DontDestroyOnLoad is destroyed, the
		/// scene loader builds the scene, its objects get Awake and OnEnable, then all get OnLevelWasLoaded.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Transform.m_Parent == null && !go.m_bKeepOnLoad)
					DestroyNow(go);
			s_Objects.RemoveAll(go => go.m_bDestroyed);

			int nIndex = Array.IndexOf(Scenes, name);
			Application.loadedLevelName = name;
			Application.loadedLevel = nIndex;
			SceneLoadCount++;
			LoadingScene = true;
			s_bDeferring = true;
			try
			{
				SceneLoader?.Invoke(name);
			}
			finally
			{
				s_bDeferring = false;
			}
			Component[] deferred = s_Deferred.ToArray();
			s_Deferred.Clear();
			foreach (Component comp in deferred)
				if (comp.m_GameObject.m_bActive && !comp.m_bDestroyed)
					Wake(comp);
			LoadingScene = false;
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_bDestroyed || !go.m_bActive)
					continue;
				foreach (Component comp in go.m_Components.ToArray())
					if (comp is MonoBehaviour)
						Send(comp, "OnLevelWasLoaded", new object[] { nIndex });
			}
			if (s_PendingAsync != null)
			{
				s_PendingAsync.isDone = true;
				s_PendingAsync.progress = 1f;
				s_PendingAsync = null;
			}
		}
		#endregion
	}
}
