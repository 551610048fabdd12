// The prefabs that the game loads by name (Resources.Load), with the values that their scripts need.
// They are built outside the scene; the game instantiates them. Each part of the game adds its own.
using UnityEngine;

public static class Prefabs
{
	public static void Register()
	{
	}

	/// <summary>A prefab object holding the script T, its unset fields filled with placeholders.</summary>
	public static T Make<T>(string sName) where T : MonoBehaviour
	{
		bool bBuilding = Player.BuildingPrefabs;
		Player.BuildingPrefabs = true;
		try
		{
			T script = new GameObject(sName).AddComponent<T>();
			Placeholders.Fill(script.gameObject);
			return script;
		}
		finally
		{
			Player.BuildingPrefabs = bBuilding;
		}
	}
}
