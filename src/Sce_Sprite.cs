/// <summary>
/// The still sprites of the cut-scenes: each value indexes ScenePlayer.m_SceSpriteArray.
/// </summary>
public enum Sce_Sprite
{
	Sce_ArmyMoveBkg
}
