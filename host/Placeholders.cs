// Blank placeholders for what a scene's inspector would hold and no file says: every unset public
// field of an engine or kit type (a GameObject or a component) of the game's scripts gets a child
// GameObject named after the field, holding a component of the field's type. A [Serializable] class
// field is never null, as the engine deserializes it, and its fields and those of the elements of a
// [Serializable] class array are filled the same way.
using System;
using System.Reflection;
using UnityEngine;

public static class Placeholders
{
	private static readonly Assembly s_Game = typeof(MNU_Success).Assembly;

	/// <summary>Fills the game's scripts on the object and its children.</summary>
	public static void Fill(GameObject go)
	{
		foreach (MonoBehaviour script in go.GetComponentsInChildren<MonoBehaviour>())
			if (script.GetType().Assembly == s_Game)
				FillFields(script, script.transform, string.Empty);
	}

	private static bool IsEngineOrKit(Type type)
	{
		return (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && type.Assembly != s_Game && !type.IsAbstract;
	}

	private static bool IsSerializableClass(Type type)
	{
		return type.IsClass && type.IsSerializable && type.Assembly == s_Game && !type.IsArray && !typeof(Delegate).IsAssignableFrom(type);
	}

	private static void FillFields(object owner, Transform parent, string sPrefix)
	{
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type type = field.FieldType;
			object value = field.GetValue(owner);
			string sName = sPrefix + field.Name;
			if (IsEngineOrKit(type))
			{
				if (value as UnityEngine.Object == null)
					field.SetValue(owner, Blank(type, sName, parent));
			}
			else if (IsSerializableClass(type))
			{
				if (value == null)
					field.SetValue(owner, value = Activator.CreateInstance(type, true));
				FillFields(value, parent, sName + ".");
			}
			else if (type.IsArray && value != null && IsSerializableClass(type.GetElementType()))
			{
				Array array = (Array)value;
				for (int i = 0; i < array.Length; i++)
				{
					if (array.GetValue(i) == null)
						array.SetValue(Activator.CreateInstance(type.GetElementType(), true), i);
					FillFields(array.GetValue(i), parent, sName + "[" + i + "].");
				}
			}
		}
	}

	private static UnityEngine.Object Blank(Type type, string sName, Transform parent)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent;
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform))
			return go.transform;
		return go.AddComponent(type);
	}
}
