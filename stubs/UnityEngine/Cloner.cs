// Stand-in for the engine's Instantiate: clones a GameObject with its components and children, field
// by field as the engine serializes them; a reference to an object inside the cloned hierarchy points
// at its clone, a reference outside it stays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				Object copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
				// The copy keeps the original's name, unlike the engine's Instantiate, which adds
				// "(Clone)" to the name of any object it copies, not only a GameObject's.
				copy.name = original.name;
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> created = new List<Component>();
			GameObject clone = CloneTree(root, null, map, created);
			clone.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map, true);
			Player.ComponentsCreated(created);
			return (Object)map[original];
		}

		/// <summary>A new object through its parameterless constructor, so that unserialized fields get their defaults.</summary>
		private static object NewInstance(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> created)
		{
			bool bPrefabs = Player.BuildingPrefabs;
			Player.BuildingPrefabs = false;
			GameObject go = new GameObject(source.name);
			Player.BuildingPrefabs = bPrefabs;
			go.m_sTag = source.m_sTag;
			go.m_bActive = source.m_bActive;
			map[source] = go;
			map[source.m_Transform] = go.m_Transform;
			go.m_Transform.m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(go.m_Transform);
			foreach (Component comp in source.m_Components)
			{
				if (comp is Transform || comp.m_bDestroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(comp.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[comp] = copy;
				created.Add(copy);
			}
			foreach (Transform child in source.m_Transform.m_Children)
				CloneTree(child.gameObject, go.m_Transform, map, created);
			return go;
		}

		/// <summary>Copies the serialized fields: all those of the engine's own types, the public ones of the others.</summary>
		private static void CopyFields(object source, object target, Dictionary<object, object> map, bool bEngineTypes)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool bEngine = bEngineTypes && t.Assembly == typeof(Cloner).Assembly;
				foreach (FieldInfo f in t.GetFields(InstanceFields))
				{
					// Outside this assembly only public fields are copied, so a private field
					// marked SerializeField keeps its constructor default here, while the engine
					// copies it.
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !bEngine) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object value;
					if (TryCopy(f.GetValue(source), map, out value))
						f.SetValue(target, value);
				}
			}
		}

		private static bool TryCopy(object value, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return true;
			if (value is Object obj)
			{
				object mapped;
				if (map.TryGetValue(obj, out mapped))
					copy = mapped;
				return true;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					if (TryCopy(array.GetValue(i), map, out element))
						newArray.SetValue(element, i);
				}
				copy = newArray;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList newList = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					TryCopy(item, map, out element);
					newList.Add(element);
				}
				copy = newList;
				return true;
			}
			if (type.IsValueType)
				return true;
			// A plain serializable object reached twice is copied once and shared through the map,
			// unlike the engine, which writes such objects inline so that each field gets its own
			// copy.
			if (type.IsSerializable)
			{
				object existing;
				if (map.TryGetValue(value, out existing))
				{
					copy = existing;
					return true;
				}
				copy = NewInstance(type);
				map[value] = copy;
				CopyFields(value, copy, map, false);
				return true;
			}
			return false;
		}
	}
}
