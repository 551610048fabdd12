/// <summary>
/// Where a sliding popup stands. POPST_COUNT stands for none.
/// </summary>
public enum POPUP_ANIM_STATE
{
	POPST_CLOSE,
	POPST_OPENING,
	POPST_OPEN,
	POPST_CLOSING,
	POPST_COUNT
}
