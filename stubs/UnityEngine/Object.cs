// Stand-in for the engine's object model: Object, GameObject and Component, run headless.
// A destroyed object equals null; Destroy takes effect at the end of the frame (see Player).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's Object, GameObject and Component in memory: a destroyed object equals
	/// null and tests false, Destroy and activation go through Player, and each GameObject holds
	/// its Transform first in its component list.
	/// </summary>
	public class Object
	{
		[NonSerialized] internal bool m_bDestroyed;
		[NonSerialized] private string m_sName = string.Empty;

		public string name
		{
			get { return this is Component c && c.m_GameObject != null ? c.m_GameObject.name : m_sName; }
			set
			{
				if (this is Component c && c.m_GameObject != null)
					c.m_GameObject.name = value;
				else
					m_sName = value;
			}
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_bDestroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool bXNull = IsNull(x), bYNull = IsNull(y);
			if (bXNull || bYNull)
				return bXNull && bYNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return m_bDestroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Cloner.Instantiate(original);
			Transform t = clone is GameObject go ? go.transform : (clone as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static void Destroy(Object obj)
		{
			Player.Destroy(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Player.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null)
				go.transform.Root.gameObject.m_bKeepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Player.FindAll(type);
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Player.FindAll(type);
			return found.Count > 0 ? found[0] : null;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_bActive = true;
		[NonSerialized] internal bool m_bIsPrefab;
		[NonSerialized] internal bool m_bKeepOnLoad;
		[NonSerialized] internal string m_sTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_bIsPrefab = Player.BuildingPrefabs;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!m_bIsPrefab)
				Player.Register(this);
			else
				Player.s_AllPrefabs.Add(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_sTag; }
			// Any string is accepted in this stub, unlike Unity, which throws when the tag is not
			// defined.
			set { m_sTag = value; }
		}

		/// <summary>The object's own active flag (the legacy meaning: children keep theirs).</summary>
		public bool active
		{
			get { return m_bActive; }
			set { Player.SetActive(this, value); }
		}

		public void SetActiveRecursively(bool state)
		{
			Player.SetActive(this, state);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.SetActiveRecursively(state);
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = Player.FindType(className);
			return type == null ? null : AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			}
			Component comp = (Component)Activator.CreateInstance(type, true);
			comp.m_GameObject = this;
			m_Components.Add(comp);
			Player.ComponentAdded(comp);
			return comp;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			List<T> all = new List<T>();
			CollectInChildren(all, true);
			return all.Count > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> all = new List<T>();
			CollectInChildren(all, false);
			return all.ToArray();
		}

		internal void CollectInChildren<T>(List<T> list, bool bFirstOnly) where T : Component
		{
			if (m_bActive)
			{
				foreach (Component c in m_Components)
				{
					if (c is T t && !c.m_bDestroyed)
					{
						list.Add(t);
						if (bFirstOnly)
							return;
					}
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.gameObject.CollectInChildren(list, bFirstOnly);
				if (bFirstOnly && list.Count > 0)
					return;
			}
		}

		/// <summary>
		/// No error is logged when no script has the method in this stub, unlike Unity, whose
		/// default SendMessage option requires a receiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour)
					Player.Send(c, methodName, value == null ? null : new object[] { value });
		}

		public static GameObject Find(string name)
		{
			return Player.FindGameObject(name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Player.FindWithTag(tag).ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_bAwoken;
		[NonSerialized] internal bool m_bStarted;
		[NonSerialized] internal bool m_bEnableSent;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject == null ? null : m_GameObject.transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public NetworkView networkView
		{
			get { return GetComponent<NetworkView>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, object value = null)
		{
			m_GameObject.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so setting it sends neither OnEnable nor OnDisable, unlike
		/// Unity's property, which does.
		/// </summary>
		public bool enabled = true;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
