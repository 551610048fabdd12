// What a player sees of a battle, for show: the field (river, bridges and their state, props), each
// army (side, attacker or defender, soldiers with the reserve) and each of its regiments (type,
// soldiers on the field, its formation's id, selected or not, retiring, and the point that `tap X Y`
// takes to touch it), each side's HUD (the selected type's icon, the cannon's gauge and ammunition)
// and the pause. An online client runs no fight of its own: it shows the server's soldiers, the copies
// made over the network, by side and type (the standing ones and the point to tap one of them).
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class BattleScreen
{
	private static readonly string[] TYPES = { "infantry", "cavalry", "artillery" };

	public static void Show(TextWriter screen)
	{
		Battle battle = (Battle)Object.FindObjectOfType(typeof(Battle));
		if (battle == null)
			return;
		BattleField field = battle.GetBattleField();
		if (field != null)
		{
			string sLine = "field " + GameSingleton.Instance.gameContext.BattleMapId + ": " + (field.m_PsRiver != null ? "river" : "no river");
			for (int i = 0; i < field.m_BridgeArray.Length; i++)
				sLine += ", bridge at y " + field.m_BridgeArray[i].transform.localPosition.y.ToString("0", CultureInfo.InvariantCulture) + " " + State(field.m_BridgeArray[i].GetState());
			screen.WriteLine(sLine + ", " + field.m_PropsArray.Length + " props");
		}
		if (battle.m_NetBehavior == NetworkBehavior.Client)
			ShowServerSoldiers(screen);
		for (BATTLE_SIDE bs = BATTLE_SIDE.BS_Left; bs <= BATTLE_SIDE.BS_Right; bs++)
		{
			Army army = battle.GetArmy(bs);
			if (army != null)
			{
				screen.WriteLine("army " + (bs == BATTLE_SIDE.BS_Left ? "left (attacker) " : "right (defender) ") + Side(army.GetArmySide())
					+ ": " + army.GetSoldiersCount() + " soldiers" + (army.m_bIsIA ? ", computer" : string.Empty) + (army.IsRetiring() ? ", retreating" : string.Empty));
				Regiment reg;
				for (int i = 0; (reg = army.GetRegimentById(i)) != null; i++)
				{
					Vector2 vTap = TapPoint(reg);
					screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "  regiment {0}: {1} soldiers, formation {6}{2}{3}; tap {4:0} {5:0}",
						TYPES[(int)reg.m_UType], reg.GetSurvivorCount(), i == army.GetActualRegiment() ? ", selected" : string.Empty,
						reg.GetMoveMode() == RegMoveMode.Move_Retire ? ", retiring" : string.Empty, vTap.x + 512f, vTap.y + 384f, FormationId(reg)));
				}
			}
			HudInfos hud = battle.GetHud(bs);
			string sHud = "hud " + (bs == BATTLE_SIDE.BS_Left ? "left" : "right") + ": ";
			int nIcon = hud.RegIcon.CurAnimIndex;
			sHud += (nIcon >= 0 && nIcon < TYPES.Length) ? TYPES[nIcon] : "no regiment";
			if (hud.CannonGauge.gameObject.active)
				sHud += ", cannon gauge " + hud.CannonGauge.Text;
			if (hud.CannonAmmunition.gameObject.active)
				sHud += ", cannonballs " + hud.CannonAmmunition.Text;
			screen.WriteLine(sHud);
		}
		if (BattleSingleton.Instance.m_bPause)
			screen.WriteLine("paused");
	}

	/// <summary>The client's copies of the server's soldiers: the prefab's name tells the side and the
	/// type, Anim_Dead (played over the network) a fallen one; the tap point is the standing soldier
	/// nearest the middle of its kind.</summary>
	private static void ShowServerSoldiers(TextWriter screen)
	{
		string[] sides = { "North", "South" }, prefabs = { "Inf", "Cav", "Art" };
		foreach (string sSide in sides)
		{
			for (int i = 0; i < prefabs.Length; i++)
			{
				System.Collections.Generic.List<Vector2> standing = new System.Collections.Generic.List<Vector2>();
				foreach (PackedSprite ps in Object.FindObjectsOfType(typeof(PackedSprite)))
				{
					if (ps.name == sSide + prefabs[i] + "(Clone)" && ps.CurAnimIndex != (int)UNIT_ANIM.Anim_Dead && ps.CurAnimIndex != (int)UNIT_ANIM.Anim_Remains)
						standing.Add(ps.transform.position);
				}
				if (standing.Count == 0)
					continue;
				Vector2 vMiddle = Vector2.zero;
				foreach (Vector2 vPos in standing)
					vMiddle += vPos;
				vMiddle = (1f / standing.Count) * vMiddle;
				Vector2 vTap = standing[0];
				foreach (Vector2 vPos in standing)
				{
					if (Vector2.Distance(vPos, vMiddle) < Vector2.Distance(vTap, vMiddle))
						vTap = vPos;
				}
				screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2} soldiers; tap {3:0} {4:0}", sSide, TYPES[i], standing.Count, vTap.x + 512f, vTap.y + 384f));
			}
		}
	}

	/// <summary>The middle of the hit box of a soldier that the regiment answers to (the one nearest
	/// the regiment's middle first), in field coordinates.</summary>
	private static Vector2 TapPoint(Regiment reg)
	{
		Units[] units = (Units[])typeof(Regiment).GetField("m_UnitArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reg);
		Vector2 vMiddle = Vector2.zero;
		int nCount = 0;
		foreach (Units unit in units ?? new Units[0])
		{
			if (unit != null)
			{
				vMiddle += HitCenter(unit);
				nCount++;
			}
		}
		if (nCount == 0)
			return vMiddle;
		vMiddle = (1f / nCount) * vMiddle;
		Vector2 vBest = vMiddle;
		float fBest = float.MaxValue;
		foreach (Units unit in units)
		{
			if (unit != null && reg.IsSelected(HitCenter(unit)) && Vector2.Distance(HitCenter(unit), vMiddle) < fBest)
			{
				vBest = HitCenter(unit);
				fBest = Vector2.Distance(vBest, vMiddle);
			}
		}
		return vBest;
	}

	/// <summary>The id of the formation that the regiment holds (GameConfig's formations of its type).</summary>
	private static int FormationId(Regiment reg)
	{
		return (int)typeof(Regiment).GetField("m_nFormationId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reg);
	}

	/// <summary>The hit box runs from the top left corner to the bottom right one around the unit.</summary>
	private static Vector2 HitCenter(Units unit)
	{
		return new Vector2(unit.GetPosX(), unit.GetPosY()) + 0.5f * (unit.GetHitTopLeft() + unit.GetHitBottomRight());
	}

	private static string State(BRIDGE_State state)
	{
		return state == BRIDGE_State.BRI_NORMAL ? "standing" : state == BRIDGE_State.BRI_BROKEN ? "broken" : "broken down";
	}

	private static string Side(ARMY_SIDE side)
	{
		return side == ARMY_SIDE.AS_North ? "North" : "South";
	}
}
