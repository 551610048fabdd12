using System;
using UnityEngine;

/// <summary>
/// What a hosted online game offers to a joining player, advertised as a ';'-separated string:
/// ip;bJoinNordist;nEventMask;nServerDiff;nClientDiff;nDate;bNew;nGameVersion.
/// </summary>
public class ServerInfo
{
	public string ip;
	public bool bJoinNordist;
	public int nEventMask;
	public int nServerDiff;
	public int nClientDiff;
	public int nDate;
	public bool bNew;
	public int nGameVersion;

	public ServerInfo(string sIp, bool bJoinNordistSide, int nMask, int nServerDifficulty, int nClientDifficulty, int nStartDate, bool bNew)
	{
		ip = sIp;
		bJoinNordist = bJoinNordistSide;
		nEventMask = nMask;
		nServerDiff = nServerDifficulty;
		nClientDiff = nClientDifficulty;
		nDate = nStartDate;
		this.bNew = bNew;
	}

	public string GetEncodedString()
	{
		return string.Join(";", ip, bJoinNordist, nEventMask, nServerDiff, nClientDiff, nDate, bNew, nGameVersion);
	}

	public static ServerInfo DecodeString(string sServerInfo)
	{
		string[] sValues = sServerInfo.Split(';');
		ServerInfo info = new ServerInfo(sValues[0], bool.Parse(sValues[1]), int.Parse(sValues[2]), int.Parse(sValues[3]), int.Parse(sValues[4]), int.Parse(sValues[5]), bool.Parse(sValues[6]));
		info.nGameVersion = int.Parse(sValues[7]);
		return info;
	}

	/// <summary>
	/// A new online game with random sides, events, difficulties and start year, for a quick game,
	/// with this build's network version, which a joiner checks.
	/// </summary>
	public static string GenerateRandomServerInfo(string sIp)
	{
		int nMask = MapInfo.GetRandomEnvironmentMask() | ((int)MultiMode.Online << MapInfo.nMultiShift);
		ServerInfo info = new ServerInfo(sIp, UnityEngine.Random.Range(0, 2) == 1, nMask, UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 4), true);
		info.nGameVersion = GameSingleton.Instance.m_GameSetting.nNetVersion;
		return info.GetEncodedString();
	}
}
