using UnityEngine;
using Xunit;

/// <summary>
/// BattleSimulator, which nothing in the game calls: its Init settles a fight between two armies at once and
/// its popups count the losses down to the result.
/// </summary>
public class BattleSimulatorTests : GameTest
{
	[Fact]
	public void TheSimulatorSettlesTheFightAndItsPopupsShowTheSurvivors()
	{
		Random.seed = 2;
		Start("Title", "wait 3", "press CloseButton", "press SoloButton", "press GoButton", "press ScenarioButton#1", "wait 11");
		MapSpec map = (MapSpec)Object.FindObjectOfType(typeof(MapSpec));
		BattleSimulator simulator = new GameObject("BattleSimulator").AddComponent<BattleSimulator>();
		simulator.PopupPrefab = map.InfoPopupPrefab;
		ArmyInfo[] infoArray = { new ArmyInfo { nInf = 8, nCav = 4, nArt = 2 }, new ArmyInfo { nInf = 7, nCav = 3, nArt = 2 } };
		int nAtt = infoArray[0].GetArmyStrength(), nDef = infoArray[1].GetArmyStrength();
		simulator.Init(infoArray);
		Assert.False(simulator.IsEnded());
		Run("wait 4.5");
		Assert.Contains("text ArmyResult: ", Screen);
		Run("wait 1");
		Assert.True(simulator.IsEnded());
		int nAttLeft = infoArray[0].GetArmyStrength(), nDefLeft = infoArray[1].GetArmyStrength();
		Assert.True(nAttLeft < nAtt && nDefLeft < nDef);
		// The fight stops when a side is gone or the ratio of strengths has halved or doubled.
		float fRatio = (float)nAtt / nDef, fLeft = nDefLeft == 0 ? float.MaxValue : (float)nAttLeft / nDefLeft;
		Assert.True(nAttLeft == 0 || nDefLeft == 0 || fLeft <= fRatio / 2 || fLeft >= fRatio * 2);
		Assert.Equal(infoArray[0].nInf, simulator.GetSurvivor(0).nInf);
	}
}
