using UnityEngine;

/// <summary>
/// The shooter driven by the local player: a click shoots at its point (once a shoot delay, shorter
/// with the shop's shooting speed), the hide button (a tap down, a tap up) or the held left Ctrl
/// takes cover while the gauge lasts. The gauge empties behind cover and fills up again standing.
/// </summary>
public class CAP_PlayerHumanController : CAP_PlayerActions
{
	private UIButton m_hideButton;
	private UISlider m_gaugeSlider;
	private bool m_bHuman;
	private bool m_bHideByButton = false;
	private float m_fGauge = 1.0f;
	private float m_fLastShootTime = -1000.0f;

	public CAP_PlayerHumanController(CAP_Player player, UIButton hideButton, UISlider gaugeSlider, bool bHuman) : base(player)
	{
		m_hideButton = hideButton;
		m_gaugeSlider = gaugeSlider;
		m_bHuman = bHuman;
		Tools.SetBtnDelegate(m_hideButton, OnHideButton, null);
		if (m_gaugeSlider != null)
			m_gaugeSlider.Value = m_fGauge;
	}

	public override void Destroy()
	{
		Tools.SetBtnDelegate(m_hideButton, null, null);
		m_hideButton = null;
		m_gaugeSlider = null;
		base.Destroy();
	}

	private void OnHideButton(IUIObject obj)
	{
		if (m_bHuman && !m_bDefender)
			m_bHideByButton = !m_bHideByButton;
	}

	public float GetGauge()
	{
		return m_fGauge;
	}

	/// <summary>
	/// The seconds between two shots: the params' delay over one plus the shooting speed bonus.
	/// </summary>
	public float GetShootDelay()
	{
		return CAP_Engine.Instance.Params.m_fPlayerShootDelay / (1 + m_player.GetShootBonusCount());
	}

	public override void UpdateActions()
	{
		base.UpdateActions();
		if (!m_bHuman || m_player == null || m_bWin)
			return;

		CAP_Engine cap = CAP_Engine.Instance;
		CAP_Params param = cap.Params;
		if (m_bHidden)
		{
			m_fGauge -= param.m_fPlayerHideEmptySpeed * Time.deltaTime;
			if (m_fGauge <= 0.0f)
			{
				m_fGauge = 0.0f;
				m_bHideByButton = false;
				cap.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_GAUGE_OVER);
			}
		}
		else
		{
			m_fGauge = Mathf.Min(1.0f, m_fGauge + param.m_fPlayerHideFullSpeed * Time.deltaTime);
		}
		if (m_gaugeSlider != null)
			m_gaugeSlider.Value = m_fGauge;

		if (cap.GetState() != Engine.GAME_STATE.GS_PLAYING)
			return;

		bool bWantHide = !m_bDefender && m_fGauge > 0.0f && (m_bHideByButton || Input.GetKey(KeyCode.LeftControl));
		if (bWantHide && !m_bHidden)
			Action(PLAYER_ACTION.PA_HIDE);
		else if (!bWantHide && m_bHidden)
			Action(PLAYER_ACTION.PA_SHOW);

		if (Input.GetMouseButtonDown(0) && !m_bHidden && Time.time - m_fLastShootTime >= GetShootDelay())
		{
			m_fLastShootTime = Time.time;
			if (!m_bDefender)
				Action(PLAYER_ACTION.PA_SHOOT);
			Vector3 v3Pos = Tools.GetMousePosition();
			Vector2 v2Pos = new Vector2(v3Pos.x, v3Pos.y);
			if (m_playerShootCbk != null)
				m_playerShootCbk(v2Pos, m_bDefender, true);
			if (cap.m_NetBehavior == NetworkBehavior.Client)
				cap.m_NetInterface.SendShoot(v2Pos, m_bDefender);
		}
	}

	public override void OnResume()
	{
		base.OnResume();
		m_fLastShootTime += CAP_Engine.Instance.GetPauseTime();
	}
}
