using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Keeps the save (every profile, the achievements and the options) in one file under the
/// player's data folder, through the save's own serialization.
/// </summary>
public class SaveLoad
{
	public const string FILE_NAME = "SaveData.bin";

	public static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	/// <summary>
	/// The saved data, or new data (six new profiles) when there is no save or it cannot be read.
	/// </summary>
	public static SaveData Load()
	{
		if (File.Exists(FilePath))
		{
			try
			{
				using (FileStream stream = File.OpenRead(FilePath))
				{
					return (SaveData)new BinaryFormatter().Deserialize(stream);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("The save cannot be read, a new one is made: " + e.Message);
			}
		}
		return new SaveData();
	}

	public static void Save(SaveData saveData)
	{
		using (FileStream stream = File.Create(FilePath))
		{
			new BinaryFormatter().Serialize(stream, saveData);
		}
	}
}
