/*
 * Holds build-wide tuning values and the edition switch that sets store, pack and title flags.
 * Static field initializers run first. The static constructor then overwrites the mutable flags,
 * and some readonly ones, based on the edition field, so each edition's values come from defaults
 * plus one switch branch. The remaining members are fixed timing, scale, position, animation-name,
 * shader-name and quality-threshold values. ScaleMultiplierOnSelectionDepended is the only
 * computed value: it scales the selection enlargement by sprite size.
 */
using PathologicalGames;
using UnityEngine;

public static class HH_Constants {
	// NOTE: Change this parameter when build is ready to be build
	public static readonly Edition edition = Edition.Android;


	/// <summary>
	/// The static constructor handles these editions in four groups: Standard, Collector's, in-app
	/// stores, and free stores.
	/// </summary>
	public enum Edition {
		PC_Standard,
		PC_Collectors,
		Mac_Standard,
		Mac_Collectors,
		Mac_InApps,
		IOS,
		Android,
		Amazon,
		Win8,
		WP8,
		WSA
	}

	/// <summary>
	/// These flags and counts are defaults. Each switch branch in the static constructor overwrites
	/// some of them.
	/// </summary>
	public static bool isExtras = true;
	public static bool isBuyCoin = true;
	public static bool isBuyingOn = false;

	public static bool facebookOff = true;

	public static bool freeVersion = false;

	/// <summary>
	/// packCount is the total number of packs, and boughtPackCount is how many of them count as
	/// owned. Standard editions set both to 2, Collector's to 3, and in-app editions to 3 and 1.
	/// </summary>
	public static int packCount = 3;
	public static int boughtPackCount = 1;

	public static string WindowTitle  = "Happy Clinic";
	public static string WindowTitleRU = "Весёлая Больница";

	/// <summary>
	/// Stays empty for Amazon, Win8, WP8 and WSA, because their branch never assigns it.
	/// </summary>
	public static string directoryName = string.Empty;

	/// <summary>
	/// Readonly, but the Collector's branch still sets it to true, because a static constructor may
	/// assign static readonly fields.
	/// </summary>
	public static readonly bool isCollectors = false;
//	NOTE SPECIAL THIS CHANGE WITH COUNT OF LEVELS IN GAME (MINUS 1)
	public static readonly int freeLevelForSubscription = 15;
	/// <summary>
	/// For IOS and Android the static constructor lowers these to 14 and 13. Mac_InApps and all
	/// other editions keep 15.
	/// </summary>
	public static readonly int freeLevelForInstall = 15;
	// Temporary variable of debug mode
	public static readonly bool debugMode = true;

	// Temporary parameters of window mode
	public static float WindowedResolutionCoef = 0.8f;

	// Coef is multiplied with manual set volume in settings or default volume
	public static readonly float cutScenesMusicVolumeMultiplier = 1f;

	// Start delay of cutscenes, no matter it is single window or game level cutscene
	public static readonly float cutSceneStartDelay = 0.5f;

	// extra delay of cutscene start, which means that obtaining StartReplay can go throught this much delay
	// very useful for skipping tutorial level, before triggering cutscene
	public static readonly float cutSceneSkipDelay = 0f;

	// Scale settings of buttons
	public static readonly float buttonOnPressScale = 0.9f;
	/// <summary>
	/// A pressed button shrinks to 90% of its size, and a hovered button grows by 2.5%.
	/// </summary>
	public static readonly float buttonOnHoverScale = 1.025f;

	// NOTE: SET THIS FLAG TRUE TO STREAM MUSIC/VOICE (e.g. for handheld platforms, otherwise has no effect)
	public static readonly bool loadSoundsFromStreamingAssets = false; // iphone, android, web

	public static readonly float maxMusicVolumeCoef = 0.2f;

	//	upgraded technologies activation and animation constants
	public static readonly int MinUpgradePoints = 0;
	public static readonly float UpgradeLabelOpenTime = 0.15f;
	public static readonly float UpgradeLabelCloseTime = 0.15f;
	/// <summary>
	/// The left and right anchors differ only in the sign of x, so they mirror each other about the
	/// vertical axis.
	/// </summary>
	public static readonly Vector3 UpgradeMaxLevelLeftAnchor = new Vector3(-16.5f, -1.8f, 0);
	public static readonly Vector3 UpgradeMaxLevelRightAnchor = new Vector3(16.5f, -1.8f, 0);
	public static readonly float UpgradeMaxLevelLeftRotationAngle = 30;
	public static readonly float UpgradeMaxLevelLeftRotationTime = 0.3f;
	public static readonly float UpgradeMaxLevelLeftScaleMultiplier = 2;

	// nurse assistance
	public static readonly Vector3 nurseItemAnchorPositionBottomRight = new Vector3(4.5f, 0, -40);
	public static readonly Vector3 nurseItemAnchorPositionBottomLeft = new Vector3(-9.5f, 0.5f, -40);
	public static readonly Vector3 nurseItemAnchorPositionTopRight = new Vector3(5, 8, -24.9f);
	public static readonly Vector3 nurseItemAnchorPositionTopLeft = new Vector3(-9.5f, 8.5f, -25.4f);
	public static readonly Vector3 nurseItemAnchorPositionForward = new Vector3(0.2f, -1.1f, -40);
	/// <summary>
	/// The -1 x scale flips the nurse item horizontally, while the vertical variant keeps its
	/// original orientation.
	/// </summary>
	public static readonly Vector3 nurseItemAnchorScaleHorizontal = new Vector3(-1, 1, 1);
	public static readonly Vector3 nurseItemAnchorScaleVertical = new Vector3(1, 1, 1);

	public static readonly Vector3 fxPatientReturnLocalPosition = new Vector3(0, 0, -100);
	/// <summary>
	/// Quaternion.Euler(90, 0, 0) is a 90-degree turn about the x axis.
	/// </summary>
	public static readonly Quaternion fxPatientReturnLocalRotation = Quaternion.Euler(90, 0, 0);

	public static readonly float healthBarSittingX = 7;
	public static readonly float healthBarSittingY = 17;
	public static readonly float healthBarLyingX = 7.7f;
	public static readonly float healthBarLyingY = 15f;
	public static readonly float healthBarCouchX = 18;
	public static readonly float healthBarCouchY = 22;
	public static readonly float healthBarDefaultX = -1.3f;
	public static readonly float healthBarDefaultY = 18.91f;

	public static readonly float HeightWeightStandMinY = -5.27f;
	public static readonly float HeightWeightStandMaxY = 12.4f;

	public static readonly float HealPointsChangeRate = 60;

	public static readonly float HazardMachineActivationTime = 0.5f;
	public static readonly float HazardMachineAutoActivationTime = 3f;

	public static readonly float ScaleMultiplierOnSelection = 1.085f;
	public static readonly float ScaleMultiplierOnBecameImage = 0.6f;

	/// <summary>
	/// These are integer limits on how many queued actions and waiting patients are allowed, plus a
	/// spawn interval.
	/// </summary>
	public static readonly int MaximumActionQueueSize = 10;
	public static readonly int SpawnPatientsToFreedQueueTime = 3;
	public static readonly int MaxPatientsInQueue = 4;

	public static readonly float ParientAdvanceDelay = 0.25f;

	public static readonly float WindowsFadingTimeMultiplier = 4;
	public static readonly float MinLoadingWindowTime = 0.75f;
	/// <summary>
	/// A literal two-character token, a caret followed by n. It is not an escape sequence.
	/// </summary>
	public static readonly string NewLineSymbol = "^n";

	public static bool DontBanOpeningPossibility = false;

	public static readonly float ResultScreenButtonsDelay = 1f;
	public static readonly string FirstLaunchTutorialLocationName = "Australia";

	/// <summary>
	/// A negative code, presumably so it cannot clash with ordinary non-negative time values.
	/// </summary>
	public static readonly int UpgradeTutorialTimeCode = -111;

	public static readonly float CuredPatientDisappearenceDelay = 20;

	public static readonly float TabletActiveTime = 1.5f;

	/// <summary>
	/// Item IDs used to match the booster and recharger items by string. The boost multiplier of
	/// 0.5 halves operation time.
	/// </summary>
	public static readonly string SRBoostItemID = "booster";
	public static readonly string RechargeItemID = "recharger";
	public static readonly float EmptyWarehouseRechargeTime = 2f;
	public static readonly float SRBoostOperationTimeMultiplier = 0.5f;

	public static readonly float SeatDamageCoefficient = 4f;

	public static readonly float MultipleItemsOrderOffset = 5f;

	public static readonly Vector3 SecondTaskIconOffset = new Vector3(5, 3, 1);
	public static readonly Vector3 DefaultTaskIconOffset = new Vector3(0.33f, 0.33f, 1f);

	public static readonly float DefaultEscalatorSpeed = 23f;
	
	//	Location 04 Horisontal moved as if a=24.6, v=23 after 1.081s <=> ~ escalatorSpeed = 23;

	public static readonly float EscalatorAnimationSpeedMultiplier = 49.52f;
	
	// Animation names constants
	public static readonly int AnimationActCycles = 2;
	/// <summary>
	/// Animation clip names are matched by exact string, so renaming a clip requires changing the
	/// value here.
	/// </summary>
	public static readonly string AnimationWalk = "walk";
	public static readonly string AnimationIdle = "idle";
	public static readonly string AnimationHeal = "healing";

	public static readonly string AnimationDrag = "drag";
	public static readonly string AnimationSitting = "sitting";
	public static readonly string AnimationLaying = "laying";
	public static readonly string AnimationGrr = "grrr";
	public static readonly string AnimationRecovery = "yayyyy";
	public static readonly string AnimationWork = "work";
	public static readonly string AnimationLongWork = "longwork";
	public static readonly string AnimationLevelWin = "win_level";
	public static readonly string AnimationLevelLose = "fail_level";
	public static readonly string AnimationBadInteraction = "confuse";
	public static readonly string AnimationRemote = "remote";
	public static readonly string AnimationItemGrab = "grab";
	public static readonly string AnimationTablet = "tablet";
	public static readonly string AnimationDiagnosticWork = "lightning_writing";
	public static readonly string AnimationDiagnosticIdle = "idle_diag";
	public static readonly string AnimationDiagnosticWorkFinish = "work_finish";
	public static readonly string AnimationTrashWork = "work_trash";
	public static readonly string AnimationTrashIdle = "idle_trash";
	public static readonly string AnimationCouch = "couch";
	/// <summary>
	/// A suffix string, presumably appended to base animation names. AnimationActCycles above is a
	/// separate repeat count.
	/// </summary>
	public static readonly string AnimationActSuffix = "act";

	// Emotion names constants
	public static readonly string EmotionFine = "fine";
	public static readonly string EmotionSad = "sad";
	public static readonly string EmotionAngry = "angry";
	/// <summary>
	/// The angry emotion has a coefficient cap of 0.25, stored next to its name.
	/// </summary>
	public static readonly float EmotionAngryMaxCoefficient = 0.25f;
	public static readonly string EmotionShake = "shake";
	
	// Animation parameters
	public static readonly float SpeedOfAnimationWalk = 0.043f;

	// everything is dimmed when PAUSE/SPEED_UP/Etc
	public static readonly float dimmingDegree = 0.5f;

	// pinned target bar settings
	public static readonly float TargetBarX0 = 7f;

	// disease sprite animation
	public static readonly float DiseaseSpriteAnimationTime = 0.2f;
	public static readonly float DiseaseSpriteZOffset = -1500;

	public static readonly float tutorialClickToContinueYOffset = -0.1f;
	public static readonly float tutorialClickToContinueTimeOffset = 1f;
	public static readonly Vector3 tutorialQueueAutopositionArrowOffset = new Vector3(0, 26, 1);
	
	public static readonly int AnimationDiagnosticMultiplier = 3;

	/// <summary>
	/// These are localization keys, not display text.
	/// </summary>
	public static readonly string ProfileFileBrokenText = "profile_file_broken_lbl";
	public static readonly string ProfileNameExistText = "msg_nameAlreadyExist";
	
	public static readonly string WallpaperWaitingText = "tutorial_au_1_5";

	/// <summary>
	/// Thresholds for switching to low quality, compared against screen resolution, memory, fill
	/// rate and video memory. Mobile uses its own memory limit.
	/// </summary>
	public static readonly int MinResolutionToLoadLowQuality = 1024;
	public static readonly int MinMemoryToLoadLowQuality = 300;
	public static readonly int MinMemoryToLoadLowQualityMobile = 2000;
	public static readonly int MinPixelFillrateToLoadLowQuality = 1700;
	public static readonly int MinVideoMemoryToLoadLowQuality = 512;

	/// <summary>
	/// Separate frame-rate thresholds for fullscreen and windowed modes.
	/// </summary>
	public static readonly int FPSThreshold = 47;
	public static readonly int WindowFPSThreshold = 20;
	
	/// <summary>
	/// Runtime-mutable screen state, starting at false and zero until set elsewhere.
	/// </summary>
	public static bool is800x600 = false;
	public static int startWidth = 0;
	public static int startHeight = 0;

	public static readonly float AmbientSoundVolumeCoefficient = 0.4f;

	public static readonly float WebPCompressingQualityCoefficient = -1;
	
	/// <summary>
	/// Low and high quality shader names come in pairs: one pair for the normal transparent shader,
	/// one for the outline shader.
	/// </summary>
	public static readonly string LowQualityShaderName = "UnlitA/TransparentLow";
	public static readonly string HighQualityShaderName = "UnlitA/Transparent";

	public static readonly string LowQualityOutlineShaderName = "TSF/BaseOutline1Low";
	public static readonly string HighQualityOutlineShaderName = "TSF/BaseOutline1";
	
	public static readonly string MusicFilesPath = "Music/";
	
	// special shaders to replace HQ to LQ shader
	public static string[] ignorShader = {"chinese_girl eyes", "05_Chn_Wom_eyes"};
	/// <summary>
	/// The address requested to check whether the internet is reachable.
	/// </summary>
	public static readonly string internetCheckingUrl = "https://www.google.com";
	/// <summary>
	/// The in-app product type that stands for buying the full game.
	/// </summary>
	public static readonly HH_InAppsProductType FullGameProductType = HH_InAppsProductType.hc_buy_collectors;

	public static readonly float ButtonPressedSoundDuration = 0.11f;

	public static readonly float MaxDpiForDraggingOffset = 300;

	/// <summary>
	/// Runs once, before the first use of HH_Constants. Field initializers above have already run,
	/// so each branch only overrides the values it assigns.
	/// </summary>
	static HH_Constants() {
		switch (HH_Constants.edition) {
		// Standard desktop editions have no in-app buying, no coin purchase and no extras. They
		// have two packs, both owned.
		case Edition.PC_Standard:
		case Edition.Mac_Standard:
			isBuyingOn = false;
			facebookOff = true;
			freeVersion = false;

			packCount = 2;
			boughtPackCount = 2;
			directoryName = "Standard Edition";

			WindowTitle = "Happy Clinic";
			isBuyCoin = false;
			WindowTitleRU = "Весёлая Больница";
			isExtras = false;
			break;
		// Collector's desktop editions own all three packs and set the readonly isCollectors flag.
		// isExtras keeps its default of true.
		case Edition.PC_Collectors:
		case Edition.Mac_Collectors:
			isBuyingOn = false;
			facebookOff = true;
			freeVersion = false;

			packCount = 3;
			boughtPackCount = 3;
			directoryName = "Collector's Edition";

			WindowTitle = "Happy Clinic: Collector's Edition";
			isBuyCoin = false;
			WindowTitleRU = "Весёлая Больница: Коллекционное Издание";
			isCollectors = true;
			break;
		// In-app editions enable buying and coins. They ship three packs, one owned, and use the
		// Collector's directory name.
		case Edition.Mac_InApps:
		case Edition.IOS:
		case Edition.Android:
			isBuyingOn = true;

			facebookOff = false;
			freeVersion = false;
			packCount = 3;
			boughtPackCount = 1;
			directoryName = "Collector's Edition";

			WindowTitle = "Happy Clinic";
			isBuyCoin = true;

			// Only IOS and Android lower the free levels. Mac_InApps keeps 15 for both.
			if (HH_Constants.edition != Edition.Mac_InApps) {
				freeLevelForSubscription = 14;
				freeLevelForInstall = 13;
			}

			WindowTitleRU = "Весёлая Больница";
			break;
		// Free-version stores: packCount, boughtPackCount, isBuyCoin and isExtras keep their
		// initializer values (3, 1, true, true), and directoryName stays empty.
		case Edition.Amazon:
		case Edition.Win8:
		case Edition.WP8:
		case Edition.WSA:
			isBuyingOn = true;
			
			facebookOff = false;
			freeVersion = true;
			
			WindowTitle = "Happy Clinic";
			WindowTitleRU = "Весёлая Больница";
			break;
		}
	}

//	it is different for some characters (tailors), because such sprites are extremely large. value of ScaleMultiplierOnSelection
//	is too subtle in such cases
	public static float ScaleMultiplierOnSelectionDepended(float maxSize) {
		// Starts from the extra scale above 1, which is 0.085 for 1.085.
		float multiplier = ScaleMultiplierOnSelection - 1;

		// Clamps to the range 15 to 100, so the factor below stays between 0.275 and about 1.186
		// and never goes negative.
		maxSize = Mathf.Clamp(maxSize, 15, 100);

		// Since maxSize is a float, 45 / (maxSize + 20) is float division. For example, with
		// maxSize 25, the factor is 45 / 45 - 0.1 = 0.9, so multiplier = 0.085 × 0.9 = 0.0765.
		multiplier *= 45 / (maxSize + 20) - 0.1f;

		// Adds back the base of 1, so the example gives 1.0765. At maxSize 100 the result is about
		// 1.023, and at 15 it is about 1.101.
		++multiplier;

		return multiplier;
	}
}
