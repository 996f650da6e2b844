/*
 * Builds the game scene's object tree through the Scenes helpers and then wires components to one
 * another. Build creates the camera and managers, then the whole UI tree through UI(), then the
 * profile screens and the controllers. Those later steps look up UI children by path, so UI() has
 * to run first. The squares counter is the one piece of shared state: every button and text input
 * takes the next square from it, which gives each one its own place on a 13-column grid. Button
 * presses are tied to screens and controllers through ButtonPressedEvent handlers, which look up
 * the controller instances when the press happens.
 */
using System;
using UnityEngine;

/// <summary>
/// The game scene: camera, menus, map, HUD, result screens, loading screen and the controllers that
/// live for the whole game. The floor's controllers (interaction, patients, doctors, diseases, pathing)
/// come with the location scene. Every clickable object sits on a square of its own, so clicks never
/// hit two buttons; the main menu's background covers the map, which stays active beneath it.
/// Buttons whose inspector message settings opened a screen are joined here (Opens).
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Index of the next free grid square. Square() hands it out and then advances it. Collider
	/// turns it into a position.
	/// </summary>
	static int squares;

	public static void Build()
	{
		// Resets the counter so that every build lays its buttons out from the top-left square
		// again, rather than carrying on from an earlier build.
		squares = 0;
		Scenes.MainCamera();
		Scenes.Object("tk2dUIManager", null, typeof(tk2dUIManager));
		Scenes.Object("AdSystemBridge", null, typeof(AdSystemBridge));
		// UI() must come before Profiles and the Find calls below, because they look up objects
		// that UI() creates.
		HH_UIController ui = UI();
		Scenes.Object("Settings", null, typeof(HH_AudioController), typeof(HH_LocalizationController), typeof(HH_UISwitchFullscreen), typeof(HH_UISwitchCursor));
		Scenes.Object("HH_SaveController", null, typeof(HH_SaveController));
		Profiles(ui.transform);
		HH_GameController game = Scenes.Object("HH_GameController", null, typeof(HH_GameController)).GetComponent<HH_GameController>();
		// Transform.Find walks children whether or not they are active, so path lookups work on
		// inactive windows. btn_minigame is made by Map() under LevelSelectPopUp.
		game.ZumaButton = Find(ui, "LevelSelectPopUp/btn_minigame").GetComponent<tk2dButton>();

		GameObject controllers = Scenes.Object("Controllers", null, typeof(HH_PointsController), typeof(HH_AchievementsController), typeof(HH_UpgradeController),
			typeof(HH_TutorialController), typeof(HH_PauseController), typeof(HH_TimeController), typeof(HH_UITaskVisualizer));
		// The pause controller gets a single-element array holding only the HUD's pause button.
		controllers.GetComponent<HH_PauseController>().pauseButtons = new[] { Find(ui, "HUD/btn_pause").GetComponent<tk2dButton>() };
		// The HUD's Time label was created by Hud() inside UI(), so it already exists here.
		controllers.GetComponent<HH_TimeController>().timeLabel = Find(ui, "HUD/Time").GetComponent<HH_UILabel>();
		// The nurse's task queue on the HUD: one slot a queued task, shown in queue order.
		HH_UITaskVisualizer tasks = controllers.GetComponent<HH_UITaskVisualizer>();
		// The Tasks holder sits under the HUD, so the slots show and hide with it.
		Transform queue = Scenes.Object("Tasks", Find(ui, "HUD")).transform;
		// The slot count comes from the queue's size limit, so there is one slot for each possible
		// queued task. Each slot is built inactive through State.
		tasks.slots = new GameObject[HH_Constants.MaximumActionQueueSize];
		for (int i = 0; i < tasks.slots.Length; i++)
			tasks.slots[i] = State("task_" + (i + 1), queue);

		HH_InAppsController inApps = Scenes.Object("HH_InAppsController", null, typeof(HH_InAppsController)).GetComponent<HH_InAppsController>();
		// The in-app info is built in memory here rather than loaded from an asset.
		inApps.inAppsInfo = ScriptableObject.CreateInstance<HH_InAppsInfo>();
		// Two store entries are made. Each call to Platform builds its own product object, so the
		// stores share no instances.
		inApps.inAppsInfo.platforms = new[] { Platform(HH_Store.Google), Platform(HH_Store.Amazon) };
	}

	static HH_InApps Platform(HH_Store store)
	{
		// The single product is non-consumable and has no offer products. Its id and its type use
		// the same text.
		HH_InAppsProduct product = new HH_InAppsProduct { productType = HH_InAppsProductType.hc_buy_collectors, productId = "hc_buy_collectors", offerProducts = new HH_InAppsOfferProduct[0], consumablePurchase = false };
		return new HH_InApps { store = store, appKey = string.Empty, products = new[] { product } };
	}

	static HH_UIController UI()
	{
		GameObject root = Scenes.Object("HH_UIController", null, typeof(HH_UIController));
		HH_UIController ui = root.GetComponent<HH_UIController>();
		Transform t = root.transform;
		// Starts the controller in the MainMenu state, which matches MainMenu being the screen
		// built active.
		Scenes.Set(ui, "_currentState", HH_UIScreenState.MainMenu);
		// Empty arrays leave the controller with no main-menu-only objects and no screens to
		// preload.
		Scenes.Set(ui, "MainMenuOnlyObjects", new GameObject[0]);
		Scenes.Set(ui, "screensToPreload", new HH_UIScreenState[0]);

		GameObject menu = Window("MainMenu", t, true);
		// The background's collider is made directly, not through Collider, so it takes no grid
		// square. Its 20×20 size covers the whole grid.
		Scenes.Object("background", menu.transform, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		// At z −10 the background is nearer the camera than the map's buttons at z 0, but farther
		// than the menu's own buttons at −20. While the menu is shown, clicks aimed at the map
		// therefore land on the background.
		menu.transform.Find("background").position = new Vector3(0, 0, -10);
		Opens(Button("btn_play", menu.transform, -20), HH_UIScreenState.LevelSelectPopUp);
		Opens(Button("btn_profile", menu.transform, -20), HH_UIScreenState.AccountsPopUp);
		// The restore button is parented under A_Left_Buttons, not directly under the menu. It
		// hands the pressed button to RestoreTransactions.
		Button("btn_restore", Scenes.Object("A_Left_Buttons", menu.transform).transform, -20).ButtonPressedEvent += source => HH_InAppsController.Instance.RestoreTransactions(source);
		// The wallpaper button gets the scroll bar from the sibling object "wallpapers", created
		// in the same statement.
		Button("btn_wallpaper", menu.transform, -20, typeof(HH_Wallpaper)).GetComponent<HH_Wallpaper>().scrollBar = Scenes.Object("wallpapers", menu.transform, typeof(tk2dUIScrollbar)).GetComponent<tk2dUIScrollbar>();
		// The main menu has neither a back nor a forward button.
		Navigator(menu, null, null);
		// The game's logo, one for each edition: the one that is not this edition's hides itself.
		Scenes.Object("logo", menu.transform, typeof(SwapLogoInCollectors)).GetComponent<SwapLogoInCollectors>().Collectors = false;
		Scenes.Object("logo_collectors", menu.transform, typeof(SwapLogoInCollectors)).GetComponent<SwapLogoInCollectors>().Collectors = true;

		Map(t);

		// No decline button is given, so PopUp makes the OK button serve as both the back and the
		// forward action.
		PopUp("InfoPopUp", t, "btn_info_ok", null);
		// The offers shown on the map after a location's last level: buy the next pack, or not.
		PopUp("OfferCongratulationsAPopUp", t, "btn_offer_a_buy", "btn_offer_a_no");
		PopUp("OfferCongratulationsBPopUp", t, "btn_offer_b_buy", "btn_offer_b_no");
		GameObject coins = Window("NotEnoughCoinsPopUp", t);
		// The text is set here directly, unlike the profile label, which goes through a
		// localization key.
		Label("text", coins.transform).text = "Not enough coins.";
		// The coins popup has a back button only and no forward action.
		Navigator(coins, Back("btn_coins_back", coins.transform), null);

		GameObject download = Window("DownloadDLCPopUp", t, false, typeof(HH_UIDownloadDlcPopUp));
		HH_UIDownloadDlcPopUp popup = download.GetComponent<HH_UIDownloadDlcPopUp>();
		// The progress bar, counter and stop button are set by field name on the popup. The stop
		// button sits at depth −60 like the other popup buttons.
		Scenes.Set(popup, "progressBar", Scenes.Object("progress", download.transform, typeof(tk2dClippedSprite)).GetComponent<tk2dClippedSprite>());
		Scenes.Set(popup, "counter", Label("counter", download.transform));
		Scenes.Set(popup, "stopButton", Button("btn_stop", download.transform, -60));

		// Hud must run before LevelEnd only in the sense that Build later finds HUD/btn_pause and
		// HUD/Time. Each of these helpers parents its windows under t.
		Hud(ui, t);
		LevelEnd(ui, t);
		GameObject pause = Window("Pause", t);
		Navigator(pause, Back("btn_resume", pause.transform), null);
		Zuma(t);
		// The loading screen is created at the scene root, not under the UI controller, and is
		// only referenced from it.
		Loading(ui);
		return ui;
	}

	static void Map(Transform t)
	{
		// The map is built active next to the main menu and stays active beneath the menu's
		// background.
		GameObject map = Window("LevelSelectPopUp", t, true, typeof(HH_UILevelSelect));
		Navigator(map, Back("btn_map_back", map.transform), null);
		HH_UILevelSelect select = map.GetComponent<HH_UILevelSelect>();
		// The base pack is a plain object and takes no square. The CE pack is a button and does
		// take one.
		GameObject basePack = Scenes.Object("Pack_Base", map.transform, typeof(HH_UILocationPack));
		GameObject cePack = Button("Pack_CE", map.transform, 0, typeof(HH_UILocationPack), typeof(HH_InAppsProductBehaviour)).gameObject;
		cePack.GetComponent<HH_UILocationPack>().dlcPackCode = HH_DlcPackCode.CE;
		// The location numbers 0 and 1 follow the order of this array. Each location button is
		// parented under its own pack.
		select.Locations = new[] { Location("Australia", 0, basePack.transform), Location("Mexico", 1, cePack.transform) };
		select.LevelsContainer = Scenes.Object("Levels", map.transform);
		// Two level buttons match the levelsNumber of 2 set on each location. Each level button
		// gets the nine named child parts.
		for (int i = 1; i <= 2; i++)
		{
			Transform level = Button("Level_" + i, select.LevelsContainer.transform, 0, typeof(tk2dUIItem), typeof(HH_UILevel)).transform;
			foreach (string part in new[] { "NonActivLvllButton", "BackLvlButton", "ActivLvllButton", "NoobIcon", "NoobStar", "NormalStar", "NormalIcon", "EnabledLabel", "PassedLabel" })
				Scenes.Object(part, level);
		}
		Transform minigame = Button("btn_minigame", map.transform, 0, typeof(HH_ZumaLevelButton)).transform;
		Scenes.Object("mini game_non_activ", minigame);
		// Only the inactive-looking variant starts shown. The active variant is hidden.
		Scenes.Object("mini game_activ", minigame).SetActive(false);
	}

	static HH_UILocation Location(string name, int number, Transform pack)
	{
		GameObject go = Button(name, pack, 0, typeof(tk2dUIHoverItem), typeof(tk2dUIItem), typeof(HH_UILocation)).gameObject;
		HH_UILocation location = go.GetComponent<HH_UILocation>();
		// The number comes from the caller: 0 for Australia and 1 for Mexico.
		location.number = number;
		location.locationName = name;
		location.levelsNumber = 2;
		// The seven state children all start inactive, so nothing shows until the location picks
		// one.
		location.lockedGO = State("locked", go.transform);
		location.unlockedGO = State("unlocked", go.transform);
		location.completedGO = State("completed", go.transform);
		location.starredGO = State("starred", go.transform);
		location.activeGO = State("active", go.transform);
		location.activeCompletedGO = State("active_completed", go.transform);
		location.activeStarredGO = State("active_starred", go.transform);
		return location;
	}

	static GameObject State(string name, Transform parent)
	{
		// State is used for visuals that must start hidden, such as task slots, location states
		// and result faces.
		GameObject go = Scenes.Object(name, parent);
		go.SetActive(false);
		return go;
	}

	static void Profiles(Transform ui)
	{
		GameObject accounts = Window("AccountsPopUp", ui);
		HH_ProfileController profiles = Scenes.Object("HH_ProfileController", null, typeof(HH_ProfileController)).GetComponent<HH_ProfileController>();
		// The current profile is a fresh in-memory instance rather than a loaded one.
		profiles.CurrentProfile = ScriptableObject.CreateInstance<HH_Profile>();
		// Both arrays have three entries, matching the loop bound below. Slot i's select and
		// delete buttons share index i.
		tk2dButton[] select = new tk2dButton[3], delete = new tk2dButton[3];
		for (int i = 0; i < 3; i++)
		{
			// Depth −60 puts profile buttons nearer the camera than the main menu's buttons at
			// −20.
			select[i] = Button("btn_profile_" + i, accounts.transform, -60);
			Label("name", select[i].transform, typeof(HH_LocalizableText)).GetComponent<HH_LocalizableText>().key = "Create Profile";
			delete[i] = Button("btn_delete_" + i, accounts.transform, -60);
		}
		Navigator(accounts, Back("btn_accounts_back", accounts.transform), null);
		Scenes.Set(profiles, "profileButtons", select);
		Scenes.Set(profiles, "profileDeleteButtons", delete);
		// This needs the main menu's btn_profile, which is why Build calls UI() before Profiles.
		Scenes.Set(profiles, "profileScreenButton", ui.Find("MainMenu/btn_profile").GetComponent<tk2dButton>());
		Scenes.Set(profiles, "stateAfterSelect", HH_UIScreenState.MainMenu);
		Scenes.Set(profiles, "createState", HH_UIScreenState.CreateProfilePopUp);
		Scenes.Set(profiles, "deleteState", HH_UIScreenState.DeleteProfilePopUp);

		GameObject create = Window("CreateProfilePopUp", ui);
		// The text input is not a tk2dButton, so it is given a square and collider through
		// Collider directly.
		tk2dUITextInput input = Collider(Scenes.Object("name_input", create.transform, typeof(tk2dUITextInput)), Square(), -60).GetComponent<tk2dUITextInput>();
		HH_UIToggleRadioButton easy = Button("easy_mode", create.transform, -60, typeof(HH_UIToggleRadioButton)).GetComponent<HH_UIToggleRadioButton>();
		easy.onMark = Scenes.Object("on", easy.transform);
		tk2dButton button = Button("btn_create", create.transform, -60, typeof(HH_ProfileCreateButton));
		Scenes.Set(button.GetComponent<HH_ProfileCreateButton>(), "easyModeToggle", easy);
		Scenes.Set(button.GetComponent<HH_ProfileCreateButton>(), "nameInput", input);
		// Back closes the create popup, and forward is the create button itself.
		Navigator(create, Back("btn_create_back", create.transform), button);

		GameObject confirm = Window("DeleteProfilePopUp", ui);
		tk2dButton yes = Back("btn_delete_yes", confirm.transform);
		// The yes button is also a back button, so it closes the popup besides carrying the delete
		// component. The no button only closes.
		yes.gameObject.AddComponent<HH_ProfileDeleteButton>();
		Navigator(confirm, Back("btn_delete_no", confirm.transform), yes);
	}

	static void Hud(HH_UIController ui, Transform t)
	{
		GameObject hud = Window("HUD", t);
		Button("btn_pause", hud.transform, -20);
		Label("Time", hud.transform, typeof(HH_UILabel));
		ui.PatientsLeftTextMesh = Label("PatientsLeft", hud.transform);
		// The Obtained label is a different object from the LevelEnd Obtained label, because its
		// parent is the HUD.
		Scenes.Set(ui, "ObtainedOnLevelCounter", Label("Obtained", hud.transform, typeof(HH_UILabel)).GetComponent<HH_UILabel>());
		Scenes.Set(ui, "TargetProgressBar", Scenes.Object("TargetProgressBar", hud.transform, typeof(tk2dUIProgressBar)).GetComponent<tk2dUIProgressBar>());
		GameObject star = Scenes.Object("StarTarget", hud.transform);
		Scenes.Object("star", star.transform);
		Scenes.Set(ui, "StarTarget", star);
		// The target-reached marker starts hidden.
		Scenes.Set(ui, "targetReach", State("TargetReached", hud.transform));
		// The upgrade screen's play button sends its message to the game controller, as the scene's
		// button settings do.
		GameObject upgrades = Window("UpgradeScreen", t);
		tk2dButton play = Button("btn_upgrades_play", upgrades.transform, -20);
		// The coroutine is started by name on the game controller, and the instance is looked up
		// at press time. A rename of CloseUpgrades would only fail when the button is pressed.
		play.ButtonPressedEvent += source => HH_GameController.Instance.StartCoroutine("CloseUpgrades", null);
		// The upgrade screen has no back button. The play button is its forward action.
		Navigator(upgrades, null, play);
	}

	static void LevelEnd(HH_UIController ui, Transform t)
	{
		GameObject end = Window("LevelEnd", t, false, typeof(HH_UILevelEnd));
		HH_UILevelEnd results = end.GetComponent<HH_UILevelEnd>();
		// Each label's name is also the field name on the UI controller, so the two lists must
		// stay in step.
		foreach (string name in new[] { "LevelNumber", "CuredPatients", "LostPatients", "Obtained", "CurrBalance" })
			Scenes.Set(ui, name, Label(name, end.transform, typeof(HH_UILabel)).GetComponent<HH_UILabel>());
		// Found by path after the loop above, so the labels must already exist. The counters are
		// added to those same label objects.
		results.counter = ui.transform.Find("LevelEnd/Obtained").gameObject.AddComponent<HH_AnimatedCounter>();
		results.balance = ui.transform.Find("LevelEnd/CurrBalance").gameObject.AddComponent<HH_AnimatedCounter>();
		// These four hidden states are also set on the UI controller under their own names.
		foreach (string name in new[] { "VeryHappy", "Happy", "Unhappy", "EndStar" })
			Scenes.Set(ui, name, State(name, end.transform));
		tk2dButton next = Button("btn_continue", end.transform, -20), menu = Button("btn_menu", end.transform, -20), restart = Button("btn_restart", end.transform, -20);
		Scenes.Set(ui, "BtnContinue", next);
		Scenes.Set(ui, "BtnMenu", menu);
		Scenes.Set(ui, "BtnRestart", restart);
		// The results screen gets all three buttons, and restart is also set separately.
		results.buttons = new[] { next, menu, restart };
		results.BtnRestart = restart;
		// Back goes to the menu, and forward continues.
		Navigator(end, menu, next);
	}

	static void Zuma(Transform t)
	{
		// None of the Zuma windows gets a navigator.
		GameObject hud = Window("Zuma_HUD", t);
		Label("points", hud.transform);
		GameObject tutorial = Window("ZumaTutorial", t);
		Button("btn_zuma_tutorial_ok", tutorial.transform, -20, typeof(HH_UIZumaTutorialPlayButton));
		GameObject end = Window("ZumaLevelEnd", t, false, typeof(HH_UIZumaLevelEnd));
		HH_UIZumaLevelEnd results = end.GetComponent<HH_UIZumaLevelEnd>();
		Scenes.Set(results, "TimeLabel", Label("Time", end.transform, typeof(HH_UILabel)).GetComponent<HH_UILabel>());
		Scenes.Set(results, "VirusesLabel", Label("Viruses", end.transform, typeof(HH_UILabel)).GetComponent<HH_UILabel>());
		// Here the animated counter is added when the label is created, whereas LevelEnd adds it
		// afterward through a path lookup.
		Scenes.Set(results, "counter", Label("Obtained", end.transform, typeof(HH_UILabel), typeof(HH_AnimatedCounter)).GetComponent<HH_AnimatedCounter>());
		Scenes.Set(results, "balance", Label("Balance", end.transform, typeof(HH_UILabel), typeof(HH_AnimatedCounter)).GetComponent<HH_AnimatedCounter>());
		tk2dButton next = Button("btn_zuma_continue", end.transform, -20);
		Scenes.Set(results, "buttons", new[] { next });
		Scenes.Set(results, "BtnContinue", next);
	}

	static void Loading(HH_UIController ui)
	{
		GameObject loading = Scenes.Object("LoadingScreen");
		Transform visual = Scenes.Object("Visual", loading.transform).transform;
		GameObject level = Scenes.Object("LoadingLevel", visual);
		Label("Goal_text_2", level.transform);
		Label("Star Goal_text_2", level.transform);
		Scenes.Object("loading_anim", visual);
		// The continue button takes a square at depth −100 but starts hidden.
		Button("btn_continue", visual, -100).gameObject.SetActive(false);
		ui.LoadingScreen = loading;
		Scenes.Set(ui, "LoadingLevelSubscreen", level);
		// The screen is deactivated only after its children are built, so they keep their own
		// active flags underneath.
		loading.SetActive(false);
	}

	/// <summary>A child of HH_UIController named after its state; only the starting screens are active.</summary>
	static GameObject Window(string state, Transform ui, bool active = false, params Type[] components)
	{
		GameObject go = Scenes.Object(state, ui, components);
		go.SetActive(active);
		return go;
	}

	/// <summary>A popup with its text and a confirm button; the other button, if any, declines.</summary>
	static void PopUp(string state, Transform t, string confirm, string decline)
	{
		// Every popup built here carries an HH_UIInfoPopUp and sets its text label.
		GameObject window = Window(state, t, false, typeof(HH_UIInfoPopUp));
		window.GetComponent<HH_UIInfoPopUp>().text = Label("text", window.transform);
		tk2dButton ok = Button(confirm, window.transform, -60);
		Scenes.Set(window.GetComponent<HH_UIInfoPopUp>(), "confirmButton", ok);
		// With decline null, the confirm button fills both navigator roles.
		Navigator(window, decline == null ? ok : Back(decline, window.transform), ok);
	}

	static void Navigator(GameObject window, tk2dButton back, tk2dButton forward)
	{
		// A new navigator is added on each call, so each window must be passed to this method at
		// most once.
		HH_UINavigator navigator = window.AddComponent<HH_UINavigator>();
		navigator.Back = back;
		navigator.Forward = forward;
	}

	static tk2dButton Back(string name, Transform parent)
	{
		tk2dButton button = Button(name, parent, -60);
		// Every back button plays the close-window sound and sits at depth −60.
		button.gameObject.AddComponent<HH_BackButton>().HasCloseWindowSound = true;
		return button;
	}

	/// <summary>A button on a square of its own, at depth z (nearer the camera when lower).</summary>
	static tk2dButton Button(string name, Transform parent, float z, params Type[] components)
	{
		// The tk2dButton is added first, then any extra components, then the collider and grid
		// position.
		GameObject go = Scenes.Object(name, parent, typeof(tk2dButton));
		foreach (Type type in components)
			go.AddComponent(type);
		return Collider(go, Square(), z).GetComponent<tk2dButton>();
	}

	static int Square()
	{
		// Post-increment returns the current value: the first call gives 0 and the second gives 1.
		return squares++;
	}

	static BoxCollider Collider(GameObject go, int square, float z)
	{
		// Square 14 gives x = −6 + 14 % 13 = −5 and y = 4.5 − 14 / 13 = 3.5 (integer division).
		// The 13 columns run from x −6 to 6, one unit apart.
		go.transform.position = new Vector3(-6 + square % 13, 4.5f - square / 13, z);
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Boxes 0.9 wide on a grid one unit apart leave gaps between neighbors, so no two
		// colliders overlap.
		box.size = new Vector3(0.9f, 0.9f, 0.1f);
		return box;
	}

	static tk2dTextMesh Label(string name, Transform parent, params Type[] components)
	{
		GameObject go = Scenes.Object(name, parent, typeof(tk2dTextMesh));
		foreach (Type type in components)
			go.AddComponent(type);
		return go.GetComponent<tk2dTextMesh>();
	}

	/// <summary>The button's message setting in the scene: a press opens the screen.</summary>
	static void Opens(tk2dButton button, HH_UIScreenState state)
	{
		// The lambda captures state, and HH_UIController.Instance is resolved when the button is
		// pressed, not when it is built.
		button.ButtonPressedEvent += source => HH_UIController.Instance.CurrentState = state;
	}

	static Transform Find(HH_UIController ui, string path)
	{
		// Resolves paths relative to the UI controller's root, such as "HUD/btn_pause".
		return ui.transform.Find(path);
	}
}
