using UnityEngine;
using Xunit;

/// <summary>
/// The battle's ground and shots: the battlefield files, the river and its bridges (built from the
/// Battle scene's prefabs), the cannonballs that break a bridge, the shots' flight, pause and retreat.
/// </summary>
public class BattleTests : GameTest
{
	/// <summary>A field from the battlefield file of that map id, with the scene's river and bridge
	/// prefabs, the bridges started.</summary>
	private static BattleField Field(int nBattleMapId)
	{
		GameObject go = new GameObject("Battle");
		go.active = false;
		Battle battle = go.AddComponent<Battle>();
		battle.m_RiverPrefabArray = new PackedSprite[] { Scenes.RiverPrefab() };
		battle.m_BridgePrefabArray = new Bridge[] { Scenes.BridgePrefab("Bridge0", 150f), Scenes.BridgePrefab("Bridge1", -170f) };
		battle.m_PropsPrefabArray = new PackedSprite[] { new GameObject("Tree").AddComponent<PackedSprite>(), new GameObject("Rock").AddComponent<PackedSprite>() };
		BattlefieldInfo info = new BattlefieldInfo();
		Assert.True(info.loadFromFile(Battle.BATTLEFIELD_FILE + nBattleMapId));
		BattleField field = new BattleField(info, battle);
		Player.Frame();
		return field;
	}

	private static BattleShot CannonBall(Vector3 vStart, float fRange)
	{
		BattleAssetHolder holder = BattleSingleton.Instance.AssetHolder;
		return new BattleShot(holder.BattleCannonBall, vStart, new Vector3(1f, 0f, 0f), 300f, fRange / 300f, ARMY_SIDE.AS_Neutral, ShotDamageType.Damage_End, 2f);
	}

	[Fact]
	public void TheSixBattlefieldsHoldRiversBridgesAndProps()
	{
		Start("Title");
		int[] nBridges = { 0, 0, 0, 2, 1, 0 };
		int[] nProps = { 4, 4, 0, 0, 2, 2 };
		for (int nId = 0; nId < 6; nId++)
		{
			BattleField field = Field(nId);
			Assert.Equal(nId == 3 || nId == 4, field.m_PsRiver != null);
			Assert.Equal(nBridges[nId], field.m_BridgeArray.Length);
			Assert.Equal(nProps[nId], field.m_PropsArray.Length);
			field.Destroy();
		}
	}

	[Fact]
	public void TheRiverKillsOffTheDecksAndCannonballsBreakTheBridges()
	{
		Start("Title");
		BattleField field = Field(3);
		Vector2 vPos = new Vector2(0f, 0f);
		Assert.True(field.IsInRiver(vPos));
		Assert.Equal(MapReactor.MapR_Dead, field.ResolveTheRiver(ref vPos, false));
		vPos = new Vector2(-200f, 0f);
		Assert.Equal(MapReactor.MapR_None, field.ResolveTheRiver(ref vPos, false));
		// On the deck of the bridge at y 150, and over its edge: set back on the deck.
		vPos = new Vector2(10f, 150f);
		Assert.Equal(MapReactor.MapR_None, field.ResolveTheRiver(ref vPos, false));
		vPos = new Vector2(10f, 125f);
		Assert.Equal(MapReactor.MapR_None, field.ResolveTheRiver(ref vPos, false));
		Assert.Equal(134f, vPos.y);

		// A cannonball from x -300 that lands in the middle of the bridge breaks it; a second one
		// breaks it down, and the middle of the river has no deck left. A broken bridge's gates
		// let nobody in, once broken or twice.
		RiverSide side = RiverSide.RS_Left;
		Assert.True(field.m_BridgeArray[0].IsInBridgeGate(field.m_BridgeArray[0].GetGatePos(GATE_TYPE.GateLeft), ref side));
		ShotContainer shots = new ShotContainer();
		for (int nShot = 1; nShot <= 2; nShot++)
		{
			shots.AddShot(CannonBall(new Vector3(-300f, 150f, 0f), 300f));
			Run("wait 1.1");
			shots.Update();
			field.ResolveShots(shots);
			shots.DestroyEndedShots();
			Assert.Empty(shots.m_ShotList);
			Assert.Equal(nShot == 1 ? BRIDGE_State.BRI_BROKEN : BRIDGE_State.BRI_BROKEN2, field.m_BridgeArray[0].GetState());
			Assert.False(field.m_BridgeArray[0].IsInBridgeGate(field.m_BridgeArray[0].GetGatePos(GATE_TYPE.GateLeft), ref side));
		}
		Assert.Equal(BRIDGE_State.BRI_NORMAL, field.m_BridgeArray[1].GetState());
		vPos = new Vector2(30f, 150f);
		Assert.Equal(MapReactor.MapR_Dead, field.ResolveTheRiver(ref vPos, false));
		vPos = new Vector2(-80f, 150f);
		Assert.Equal(MapReactor.MapR_None, field.ResolveTheRiver(ref vPos, false));
	}

	[Fact]
	public void ShotsFlyOnFromWhereThePauseStoppedThemAndCannonballsLeaveWithARetreat()
	{
		Start("Title");
		ShotContainer shots = new ShotContainer();
		BattleShot ball = CannonBall(new Vector3(-300f, 0f, 0f), 300f);
		BattleShot bullet = new BattleShot(BattleSingleton.Instance.AssetHolder.BattleBullet, new Vector3(0f, 0f, 0f), new Vector3(-1f, 0f, 0f), 500f, 0.5f, ARMY_SIDE.AS_South, ShotDamageType.Damage_Continue, 1f);
		shots.AddShot(ball);
		shots.AddShot(bullet);
		Run("wait 0.2");
		shots.Update();
		float fBallX = ball.m_Ps.transform.localPosition.x;

		BattleSingleton.Instance.SetPause(true);
		Run("wait 2");
		BattleSingleton.Instance.SetPause(false);
		shots.UpdateStartTime(BattleSingleton.Instance.m_fTimer);
		shots.Update();
		Assert.Equal(fBallX, ball.m_Ps.transform.localPosition.x, 0.01f);
		Assert.False(bullet.m_bIsEnded);

		shots.MoveCannonShootOutside();
		Assert.Same(bullet, Assert.Single(shots.m_ShotList));
		Assert.True(ball.m_Ps.transform.position.y > 384f);
		shots.Destroy();
		Assert.Empty(shots.m_ShotList);
	}
}
