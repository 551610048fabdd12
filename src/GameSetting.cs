/*
 * Holds app-wide settings (app name, network port and version, achievement prefix, splash and
 * debug flags) and a dictionary of named boolean options.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSetting
{
	public string sAchPrefixe = string.Empty;
	public bool bIsSplash;
	public bool bIsDebugMenu;
	public string sNetPort = "6868";
	public string sAppName;
	public int nNetVersion;
	public Dictionary<string, bool> m_Options;
	
	public GameSetting()
	{	
		bIsSplash 			= false;
		bIsDebugMenu 		= false;	
		
		sAppName 			= "NorthVsSouth";
		sNetPort 			= "6868";
		
		sAchPrefixe			= string.Empty;
		
		nNetVersion			= 0;
		m_Options 			= new Dictionary<string, bool>();
		
		
	}
	
	/// <summary>
	/// An option missing from m_Options counts as false.
	/// </summary>
	public bool IsOptions( string sOptions)
	{
		bool bValue = false;
		if( m_Options.TryGetValue(sOptions, out bValue) ) return bValue;
		
		return false;
		
	}	
	
}
