using UnityEngine;

/// <summary>
/// The title screen: a new game in each mode that GameSingleton allows (solo, two players on one
/// device, hosting or joining an online game), continuing the saved game, the options and the
/// achievements. The free edition offers the full game once, at the first title.
/// </summary>
public class MNU_Title : MNU_Common
{
	public enum SOUNDS
	{
		S_OK = 0
	}

	public UIButton m_ContinueBtn;
	public UIButton m_LocalBtn;
	public UIButton m_HostBtn;
	public UIButton m_JoinBtn;

	void Start()
	{
		GameSingleton gs = GameSingleton.Instance;
		gs.ManageResolution(true);

		MultiMode maxMode = gs.GetMaxMultiModeAvailable();
		Tools.SetBtnActive(m_ContinueBtn, gs.IsSavedGame());
		Tools.SetBtnActive(m_LocalBtn, maxMode >= MultiMode.Local);
		Tools.SetBtnActive(m_HostBtn, maxMode >= MultiMode.Online);
		Tools.SetBtnActive(m_JoinBtn, maxMode >= MultiMode.Online);

		if (GameSingleton.IsFreemiumVersion() && !gs.m_bIsTheOpeningInAppPopupShown)
		{
			gs.m_bIsTheOpeningInAppPopupShown = true;
			gs.ShowFreemiumStart();
		}
	}

	private void NewGame(MultiMode mode)
	{
		GameSingleton gs = GameSingleton.Instance;
		PlaySfx((int)SOUNDS.S_OK);
		gs.SetNewGame();
		gs.GetMapInfo().SetMultiMode(mode);
		gs.LoadScene("Settings");
	}

	void OnSoloButton()
	{
		NewGame(MultiMode.Solo);
	}

	void OnLocalButton()
	{
		NewGame(MultiMode.Local);
	}

	void OnHostButton()
	{
		NewGame(MultiMode.Online);
	}

	void OnJoinButton()
	{
		GameSingleton gs = GameSingleton.Instance;
		PlaySfx((int)SOUNDS.S_OK);
		gs.SetNewGame();
		gs.QuickOnlineGame(gs.saveData.m_OptionsInfo.nSelectedProfile);
	}

	void OnContinueButton()
	{
		GameSingleton gs = GameSingleton.Instance;
		if (gs.IsSavedGame())
		{
			PlaySfx((int)SOUNDS.S_OK);
			// A saved online game is hosted again, from its date, for the other player to join.
			if (gs.GetMapInfo().GetMultiMode() == MultiMode.Online)
				gs.StartOnlineGame(gs.saveData.m_OptionsInfo.nSelectedProfile, false);
			else
				gs.LoadScene("Map");
		}
	}

	void OnOptionsButton()
	{
		GameSingleton gs = GameSingleton.Instance;
		PlaySfx((int)SOUNDS.S_OK);
		gs.gameContext.m_FromScene = SceneFrom.From_Title;
		gs.LoadScene("Options");
	}

	void OnSuccessButton()
	{
		PlaySfx((int)SOUNDS.S_OK);
		GameSingleton.Instance.LoadScene("Success");
	}
}
