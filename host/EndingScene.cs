// The "Ending" scene: MNU_End with the sprites it clones (prefabs, as it instantiates them), the skip
// button that it wires itself and the main camera that the clones go under.
using UnityEngine;

public static partial class Scenes
{
	private static void BuildEnding()
	{
		MNU_End mnu = Root<MNU_End>("MNU_End");
		mnu.BirdSprite = Prefabs.Make<PackedSprite>("BirdSprite", null);
		mnu.NorthLoser = LoserPrefab("NorthLoser");
		mnu.SouthLoser = LoserPrefab("SouthLoser");
		mnu.NorthCav = Prefabs.Make<PackedSprite>("NorthCav", null);
		mnu.NorthInfFg = Prefabs.Make<PackedSprite>("NorthInfFg", null);
		mnu.NorthInfBkg = Prefabs.Make<PackedSprite>("NorthInfBkg", null);
		mnu.SouthCav = Prefabs.Make<PackedSprite>("SouthCav", null);
		mnu.SouthInfFg = Prefabs.Make<PackedSprite>("SouthInfFg", null);
		mnu.SouthInfBkg = Prefabs.Make<PackedSprite>("SouthInfBkg", null);
		// MNU_End wires the button's delegate itself (Tools.SetBtnDelegate).
		mnu.SkipButton = Button<UIActionBtn>("SkipButton", mnu.transform, null, null, "str_menus_continue");
		mnu.ST_Title = Text("Title", mnu.transform);
		mnu.MainCamera = Camera.mainCamera;
	}

	/// <summary>A loser figure: AnimatedSprite plays its animation 0.</summary>
	private static SuperSprite LoserPrefab(string sName)
	{
		return Prefabs.Make<SuperSprite>(sName, loser =>
		{
			SuperSpriteAnim anim = new SuperSpriteAnim();
			anim.name = sName;
			loser.animations = new SuperSpriteAnim[] { anim };
		});
	}
}
