/// <summary>
/// The animations of a unit's sprite, by index: idle and run first (the bits 0 and 1 of
/// Units.m_AnimAvailableMask), the remains last, past the tenth (Army keeps corpses only on sprites
/// that have them).
/// </summary>
public enum UNIT_ANIM
{
	Anim_Idle = 0,
	Anim_Run = 1,
	Anim_Fire = 2,
	Anim_RunFight = 3,
	Anim_Dead = 4,
	Anim_Remains = 10
}
