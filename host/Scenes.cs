// The scene list in build order, and what each scene holds that no file says: its root scripts, the
// inspector values that the code needs, the buttons and toggles that a player presses, the labels
// (texts by id, through TranslationScript), and a blank placeholder for every other unset public
// field of an engine or kit type (see Placeholders). Each scene also holds the main camera (with the
// audio listener) and the kit's UIManager.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Names takes its keys in this order, so a scene's index is its build order, and Boot with no
	/// name loads index 0, "Intro"; Build finds a scene's builder by an exact match on its key.
	/// </summary>
	private static readonly List<KeyValuePair<string, Action>> s_List = new List<KeyValuePair<string, Action>>
	{
		new KeyValuePair<string, Action>("Intro", BuildIntro),
		new KeyValuePair<string, Action>("Logo", BuildLogo),
		new KeyValuePair<string, Action>("Title", BuildTitle),
		new KeyValuePair<string, Action>("Settings", BuildSettings),
		new KeyValuePair<string, Action>("Options", BuildOptions),
		new KeyValuePair<string, Action>("Scenario", BuildScenario),
		new KeyValuePair<string, Action>("Success", BuildSuccess),
		new KeyValuePair<string, Action>("Map", BuildMap),
		new KeyValuePair<string, Action>("Battle", BuildBattle),
		new KeyValuePair<string, Action>("FortCapture", BuildFort),
		new KeyValuePair<string, Action>("TrainAttack", BuildTrain),
		new KeyValuePair<string, Action>("Ending", BuildEnding),
		new KeyValuePair<string, Action>("MapEditor", BuildMapEditor),
	};

	/// <summary>
	/// Root adds each new root script here while a builder runs; Build clears the list before each
	/// scene, so only the current scene's scripts get placeholders.
	/// </summary>
	private static readonly List<MonoBehaviour> s_RootScripts = new List<MonoBehaviour>();

	public static string[] Names
	{
		// A new array is made on every read, so a caller that changes it leaves the scene list as
		// it was.
		get { return s_List.ConvertAll(p => p.Key).ToArray(); }
	}

	/// <summary>The scripts that the scene loader put at the roots of the current scene.</summary>
	public static MonoBehaviour[] RootScripts
	{
		// A copy, for the same reason: callers see the roots but cannot add to or clear the list.
		get { return s_RootScripts.ToArray(); }
	}

	/// <summary>Starts the engine at the named scene (scene 0 when null) and runs its first frame.</summary>
	public static void Boot(string sScene)
	{
		// The player is reset before anything is registered, then the prefabs are registered
		// before the first scene loads, so a script that loads one by name in its first frame
		// finds it.
		Player.Reset();
		Prefabs.Register();
		Player.Scenes = Names;
		// The scene list and the loader are set before LoadScene, which is handed a name from that
		// list and Build as the way to make it.
		Player.SceneLoader = Build;
		Player.LoadScene(sScene ?? Names[0]);
		Player.Frame();
	}

	private static void Build(string sName)
	{
		// Cleared first, or the fill below would run again over the previous scene's scripts.
		s_RootScripts.Clear();
		// Every scene starts with a fresh camera tagged MainCamera, which is the tag that
		// Camera.main looks up, plus an audio listener and a UIManager, all made before the
		// builder runs.
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		new GameObject("UIManager").AddComponent<UIManager>();
		// Runs the named scene's builder, which adds its scripts to s_RootScripts through Root.
		s_List.Find(p => p.Key == sName).Value();
		// Placeholders come last, so only the fields that the builder left unset get blanks; Fill
		// also walks children, which covers the buttons and panels made under each root.
		foreach (MonoBehaviour script in s_RootScripts)
			Placeholders.Fill(script.gameObject);
	}

	#region Building blocks
	/// <summary>A root object holding the script T.</summary>
	public static T Root<T>(string sName) where T : MonoBehaviour
	{
		// A null parent leaves the object at the root of the scene.
		T script = Child(sName, null).AddComponent<T>();
		s_RootScripts.Add(script);
		return script;
	}

	public static GameObject Child(string sName, Transform parent)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>A button that calls method on target when tapped, with a label when sLabelId is set.</summary>
	public static T Button<T>(string sName, Transform parent, MonoBehaviour target, string sMethod, string sLabelId) where T : AutoSpriteControlBase
	{
		// Button does not make the label's id optional for the call: passing null gives no label,
		// and passing an id makes a child named sName + "Label", so "HelpOk" gets "HelpOkLabel".
		T btn = Child(sName, parent).AddComponent<T>();
		btn.scriptWithMethodToInvoke = target;
		// A button made with no method gets an empty method name rather than null.
		btn.methodToInvoke = sMethod ?? string.Empty;
		if (sLabelId != null)
			btn.spriteText = Label(sName + "Label", btn.transform, sLabelId);
		return btn;
	}

	/// <summary>A text that shows the text id in the current language.</summary>
	public static SpriteText Label(string sName, Transform parent, string sTextId)
	{
		// Label is Text plus a TranslationScript that holds the text id.
		SpriteText text = Text(sName, parent);
		text.gameObject.AddComponent<TranslationScript>().m_sTextID = sTextId;
		return text;
	}

	/// <summary>A text that the code fills.</summary>
	public static SpriteText Text(string sName, Transform parent)
	{
		return Child(sName, parent).AddComponent<SpriteText>();
	}

	public static UIPanel Panel(string sName, Transform parent)
	{
		return Child(sName, parent).AddComponent<UIPanel>();
	}

	/// <summary>An on/off switch with its two buttons (sName + On and sName + Off) and a label.</summary>
	public static ToggleButtons Toggle(string sName, Transform parent, string sLabelId, string sOnLabelId = "str_menus_on", string sOffLabelId = "str_menus_off", string sOn = "On", string sOff = "Off")
	{
		// The two buttons are named sName + sOn and sName + sOff: Toggle("Attacks", …) makes
		// AttacksOn and AttacksOff, labelled str_menus_on and str_menus_off; the toggle's own
		// label is made only when sLabelId is set.
		ToggleButtons toggle = Child(sName, parent).AddComponent<ToggleButtons>();
		if (sLabelId != null)
			Label(sName + "Label", toggle.transform, sLabelId);
		toggle.m_OnBtn = Button<UIButton>(sName + sOn, toggle.transform, null, null, sOnLabelId);
		toggle.m_OffBtn = Button<UIButton>(sName + sOff, toggle.transform, null, null, sOffLabelId);
		return toggle;
	}

	/// <summary>Blank sounds, as many as a script's SOUNDS enum names.</summary>
	public static AudioClip[] Clips(int nCount)
	{
		// Each blank clip stands for one sound slot, so nCount must match the length that the
		// script's sounds enum expects.
		AudioClip[] clips = new AudioClip[nCount];
		for (int i = 0; i < nCount; i++)
			clips[i] = new AudioClip();
		return clips;
	}
	#endregion

	#region Front end
	private static void BuildIntro()
	{
		Root<VideoPlayerScript>("VideoPlayer");
	}

	private static void BuildLogo()
	{
		Root<MNU_Logo>("MNU_Logo");
	}

	private static void BuildTitle()
	{
		MNU_Title mnu = Root<MNU_Title>("MNU_Title");
		mnu.m_SoundArray = Clips(1);
		Transform t = mnu.transform;
		// The buttons that the script keeps no field for are reached only through the method name
		// they invoke.
		Button<UIButton>("SoloButton", t, mnu, "OnSoloButton", "str_title_btn_solo");
		mnu.m_LocalBtn = Button<UIButton>("LocalButton", t, mnu, "OnLocalButton", "str_title_btn_local");
		mnu.m_HostBtn = Button<UIButton>("HostButton", t, mnu, "OnHostButton", "str_title_btn_host");
		mnu.m_JoinBtn = Button<UIButton>("JoinButton", t, mnu, "OnJoinButton", "str_title_btn_join");
		mnu.m_ContinueBtn = Button<UIButton>("ContinueButton", t, mnu, "OnContinueButton", "str_title_btn_continue");
		Button<UIButton>("OptionsButton", t, mnu, "OnOptionsButton", "str_title_btn_options");
		Button<UIButton>("SuccessButton", t, mnu, "OnSuccessButton", "str_title_btn_success");
	}

	/// <summary>
	/// Builds one side's block under the main panel; its two toggles share the side's prefix, so
	/// North gets NorthControlHuman/NorthControlComputer and
	/// NorthOnlineControlHuman/NorthOnlineControlOnline.
	/// </summary>
	private static SettingsSideInfo SettingsSide(MNU_Settings mnu, string sSide, string sSideId)
	{
		Transform t = Child(sSide, mnu.m_mainPanel.transform).transform;
		Label(sSide + "Name", t, sSideId);
		SettingsSideInfo side = new SettingsSideInfo();
		side.m_PseudoLabel = Text(sSide + "Player", t);
		side.m_selectToggle = Toggle(sSide + "Control", t, null, "str_set_human", "str_set_computer", "Human", "Computer");
		side.m_selectToggleOnline = Toggle(sSide + "OnlineControl", t, null, "str_set_human", "str_set_online", "Human", "Online");
		side.m_DifficultyLabel = Text(sSide + "Difficulty", t);
		// The difficulty buttons have no target, method or label.
		side.m_levelPrev = Button<UIButton>(sSide + "Easier", t, null, null, null);
		side.m_levelNext = Button<UIButton>(sSide + "Harder", t, null, null, null);
		return side;
	}

	private static void BuildSettings()
	{
		MNU_Settings mnu = Root<MNU_Settings>("MNU_Settings");
		mnu.m_SoundArray = Clips(9);
		mnu.m_mainPanel = Panel("MainPanel", mnu.transform);
		Transform main = mnu.m_mainPanel.transform;
		// North is built first, so index 0 of the side array is North and index 1 is South.
		mnu.m_SideInfoArray = new SettingsSideInfo[] { SettingsSide(mnu, "North", "str_nordistes"), SettingsSide(mnu, "South", "str_sudistes") };
		mnu.m_helpLabel = Text("HelpText", main);
		mnu.m_AdvancedBtn = Button<UIActionBtn>("AdvancedButton", main, mnu, "OnAdvancedButton", "str_settings_advanced");
		Button<UIActionBtn>("GoButton", main, mnu, "OnGoButton", "str_settings_go");
		Button<UIActionBtn>("BackButton", main, mnu, "OnBackButton", "str_menus_back");
		// The gag's button is a child of the gag object, not of the main panel.
		mnu.m_hiddenGagScript = Child("Gag", main).AddComponent<HiddenGagScript>();
		mnu.m_hiddenGagScript.m_Button = Button<UIButton>("GagButton", mnu.m_hiddenGagScript.transform, null, null, null);

		mnu.m_advancedPanel = Panel("AdvancedPanel", mnu.transform);
		Transform adv = mnu.m_advancedPanel.transform;
		mnu.m_attacksToggle = Toggle("Attacks", adv, "str_settings_lbl_indian");
		mnu.m_weatherToggle = Toggle("Weather", adv, "str_settings_lbl_storm");
		mnu.m_treasureToggle = Toggle("Treasure", adv, "str_settings_lbl_treasure");
		mnu.m_reinforcementToggle = Toggle("Reinforcement", adv, "str_settings_lbl_reinforcements");
		mnu.m_automaticToggle = Toggle("Automatic", adv, "str_settings_lbl_resolution");
		// Holds the same button object as the automatic toggle's On button.
		mnu.m_AutimaticOn = mnu.m_automaticToggle.m_OnBtn;
		mnu.m_DateBtn = Button<UIActionBtn>("DateButton", adv, mnu, "OnStartDateButton", "str_settings_lbl_year");
		// The start date text sits inside the date button.
		mnu.m_startDateLabel = Text("StartDate", mnu.m_DateBtn.transform);
		// The help buttons follow the order of the toggles above, with the date's help last.
		mnu.m_HelpButton = new UIButton[]
		{
			Button<UIButton>("AttacksHelp", adv, mnu, "OnAttacksHelpButton", null),
			Button<UIButton>("WeatherHelp", adv, mnu, "OnWeatherHelpButton", null),
			Button<UIButton>("TreasureHelp", adv, mnu, "OnTreasureHelpButton", null),
			Button<UIButton>("ReinforcementHelp", adv, mnu, "OnReinforcementHelpButton", null),
			Button<UIButton>("AutomaticHelp", adv, mnu, "OnAutomaticHelpButton", null),
			Button<UIButton>("DateHelp", adv, mnu, "OnStartDateHelpButton", null),
		};
		Button<UIActionBtn>("ValidateButton", adv, mnu, "OnValidateButton", "str_menus_validate");
		Button<UIActionBtn>("CancelButton", adv, mnu, "OnCancelButton", "str_menus_cancel");
		// The advanced panel waits out of sight until the advanced button brings it in.
		mnu.m_advancedPanel.Dismiss();
	}

	private static void BuildOptions()
	{
		MNU_Options mnu = Root<MNU_Options>("MNU_Options");
		mnu.m_SoundArray = Clips(5);
		mnu.m_mainPanel = Panel("MainPanel", mnu.transform);
		Transform main = mnu.m_mainPanel.transform;

		// The language group is kept as a GameObject, with the flag, the name label and the two
		// arrows under it.
		mnu.m_langGroup = Child("Language", main);
		Label("LanguageTitle", mnu.m_langGroup.transform, "str_options_language");
		mnu.m_flagSprites = Child("Flag", mnu.m_langGroup.transform).AddComponent<PackedSprite>();
		// The language name label starts on the LANGUAGE_EN text id.
		mnu.m_langLabel = Label("LanguageName", mnu.m_langGroup.transform, "LANGUAGE_EN");
		Button<UIButton>("LanguagePrev", mnu.m_langGroup.transform, mnu, "OnLangPrevButton", null);
		Button<UIButton>("LanguageNext", mnu.m_langGroup.transform, mnu, "OnLangNextButton", null);

		// The music group is nested under a Volumes object, while the sfx group below sits
		// straight under the main panel.
		Transform music = Child("MusicGroup", Child("Volumes", main).transform).transform;
		Label("MusicTitle", music, "str_options_music");
		// A slider is made through Button, which UISlider satisfies as an AutoSpriteControlBase;
		// it invokes OnMusicSlider.
		mnu.m_bgmSlider = Button<UISlider>("MusicSlider", music, mnu, "OnMusicSlider", null);
		Button<UIButton>("MusicDown", music, mnu, "OnMusicPrevButton", null);
		Button<UIButton>("MusicUp", music, mnu, "OnMusicNextButton", null);
		Transform sfx = Child("SfxGroup", main).transform;
		Label("SfxTitle", sfx, "str_options_sfx");
		mnu.m_sfxSlider = Button<UISlider>("SfxSlider", sfx, mnu, "OnSfxSlider", null);
		Button<UIButton>("SfxDown", sfx, mnu, "OnSfxPrevButton", null);
		Button<UIButton>("SfxUp", sfx, mnu, "OnSfxNextButton", null);

		// The show-help toggle gets no label from Toggle; its label is made on the next line so
		// the script can keep it.
		mnu.m_showHelpBtn = Toggle("ShowHelp", main, null);
		mnu.m_ShowHelpLabel = Label("ShowHelpLabel", mnu.m_showHelpBtn.transform, "str_options_show_help");
		mnu.m_windowedBtn = Toggle("Windowed", Child("WindowedGroup", main).transform, "str_options_windowed");
		mnu.m_CreditBtn = Button<UIActionBtn>("CreditsButton", main, mnu, "OnCreditsButton", "str_options_credits");
		mnu.m_BackBtn = Button<UIActionBtn>("BackButton", main, mnu, "OnBackButton", "str_menus_back");

		// The credits panel is built like the advanced panel of the settings, and is dismissed
		// once its content and back button are in place.
		mnu.m_creditsPanel = Panel("CreditsPanel", mnu.transform);
		mnu.m_creditsScript = Child("Credits", mnu.m_creditsPanel.transform).AddComponent<CreditsScript>();
		mnu.m_creditsScript.m_Text = Label("CreditsText", mnu.m_creditsScript.transform, "str_credits");
		Button<UIActionBtn>("CreditsBack", mnu.m_creditsPanel.transform, mnu, "OnEndCredits", "str_menus_back");
		mnu.m_creditsPanel.Dismiss();
	}

	private static void BuildScenario()
	{
		ScenarioMng mnu = Root<ScenarioMng>("ScenarioMng");
		mnu.m_SoundArray = Clips(2);
		// The scenario item is a prefab made through Prefabs.Make, so it is filled with
		// placeholders there rather than by this scene's fill; its buttons are built with no
		// target or method.
		mnu.ScenarioitemPrefab = Prefabs.Make<ScenarioItem>("ScenarioItem", item =>
		{
			item.m_Title = Text("ScenarioTitle", item.transform);
			item.ScenarioBtn = Button<UIActionBtn>("ScenarioButton", item.transform, null, null, "str_sce_play");
			item.m_HelpBtn = Button<UIButton>("ScenarioHelp", item.transform, null, null, null);
		});
		// Four slots on one row at y 100, spaced 200 apart, from x -300 to 300.
		mnu.ScenarioPositionArray = new Vector2[] { new Vector2(-300, 100), new Vector2(-100, 100), new Vector2(100, 100), new Vector2(300, 100) };
		// The back button is stored on the script but gets no target or method here.
		mnu.BackBtn = Button<UIButton>("BackButton", mnu.transform, null, null, "str_menus_back");
	}

	private static void BuildSuccess()
	{
		// The success scene holds two texts for the script to fill and a back button that calls
		// OnBackButton.
		MNU_Success mnu = Root<MNU_Success>("MNU_Success");
		mnu.m_AchievementText = Text("AchievementText", mnu.transform);
		mnu.m_StatText = Text("StatText", mnu.transform);
		Button<UIButton>("BackButton", mnu.transform, mnu, "OnBackButton", "str_menus_back");
	}
	#endregion
}
