/// <summary>
/// The map's sounds: each value indexes AssetHolder.MapSfxArray. Aud_Count stands for none.
/// </summary>
public enum MapAudio
{
	Aud_Btn,
	Aud_Battle,
	Aud_BlowUpNorth,
	Aud_BlowUpSouth,
	Aud_SelectNorth,
	Aud_SelectSouth,
	Aud_DeathUnit,
	Aud_TrainMove,
	Aud_TrainStop,
	Aud_TrainMoney,
	Aud_CloudRain,
	Aud_Bonus_04,
	Aud_Bonus_05,
	Aud_MexExplode,
	Aud_Bugle,
	Aud_BoatLeft,
	Aud_IndianDance,
	Aud_Shop,
	Aud_Count
}
