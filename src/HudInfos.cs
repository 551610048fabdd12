using UnityEngine;

/// <summary>
/// A side's battle HUD: the selected regiment's type icon, the cannon's gauge and its ammunition.
/// </summary>
public class HudInfos
{
	public PackedSprite RegIcon;
	public SpriteText CannonAmmunition;
	public SpriteText CannonGauge;

	/// <summary>
	/// The gauge filled to fPercent (0 to 1); -1 hides it.
	/// </summary>
	public void SetHudCannonValue(float fPercent)
	{
		if (CannonGauge == null)
			return;
		CannonGauge.gameObject.SetActiveRecursively(fPercent >= 0.0f);
		if (fPercent >= 0.0f)
			CannonGauge.Text = Mathf.RoundToInt(fPercent * 100.0f) + "%";
	}

	/// <summary>
	/// The cannonballs left; -1 hides them.
	/// </summary>
	public void SetHudCannonAmmunition(int nAmmu)
	{
		if (CannonAmmunition == null)
			return;
		CannonAmmunition.gameObject.SetActiveRecursively(nAmmu >= 0);
		if (nAmmu >= 0)
			CannonAmmunition.Text = nAmmu.ToString();
	}
}
