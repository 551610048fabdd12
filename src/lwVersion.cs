/*
 * Stores a build label in a text file under Assets/Resources and reads it back at run time through
 * Resources.Load. The no-argument WriteVersion uses "Build " plus the local time.
 */
using UnityEngine;
using System;
using System.IO;

public class lwVersion
{
	public lwVersion ()
	{}

	private static string s_sFilePath = "Assets/Resources/";
	/// <summary>
	/// Resources.Load takes this extension-less name, and ".txt" is appended only for the path
	/// written to disk.
	/// </summary>
	private static string s_sFileNameWithoutExt = "Version";
	private static string s_sPathName = s_sFilePath + s_sFileNameWithoutExt;
	private static string s_sCompletePathName = s_sPathName + ".txt"; 

	public static void WriteVersion ()
	{
		string sVersion = "Build " + GetSystemDate ();
		WriteVersion (sVersion);

		Debug.Log ("Write '" + sVersion + "' into " + s_sCompletePathName);
	}
	
	public static void WriteVersion (string sVersion)
	{
		// File.WriteAllText fails when the folder is missing, so the folder is created first.
		if (!Directory.Exists (s_sFilePath)) {
			Directory.CreateDirectory (s_sFilePath);
		}

		File.WriteAllText (s_sCompletePathName, sVersion);
	}

	public static string GetVersion ()
	{
		TextAsset file = Resources.Load (s_sFileNameWithoutExt) as TextAsset; // load read-only resource
		if (file == null) {
			return "Build Unknow";
		}

		return file.ToString ();
	}
	
	private static string GetSystemDate ()
	{
		return DateTime.Now.ToString ("yyyy/MM/dd HH:mm");
	}
}
