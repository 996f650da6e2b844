/*
 * Runs the hospital game's level lifecycle and the cutscenes and Zuma mini-game around it. A load
 * reads the level data and the previous level's data from text resources. It then adds the
 * location scene, or a prefab from a DLC asset bundle, and holds the loading screen until its
 * continue button is pressed. SetLevel then either starts play at once or leaves the location's
 * Upgrades object up for an upgrade phase. While State is Game, FixedUpdate releases tutorials,
 * hazards and patients against a pause-adjusted clock until every spawned patient is cured or
 * lost. EndLevel and the nurse-animation callback then write results and achievements to the
 * profile. Coroutines hand data back through the loadingLevel and canStartLevel fields.
 * isCutscenePlaying blocks new level and cutscene loads while it is set.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime;

public class HH_GameController : MonoBehaviour
{
    /// <summary>
    /// Last focus value handled by OnApplicationFocus; repeated notifications carrying the same
    /// value are ignored because of this comparison.
    /// </summary>
    public static bool FocusStatus = true;
    /// <summary>
    /// Raised by UpdateCallingStatus with false when the phone starts ringing and true when it
    /// stops.
    /// </summary>
    public static event Action<bool> OnIncommingCallEvent;

    /// <summary>
    /// Assigned in Awake, so the last controller to awake is the one other code reaches.
    /// </summary>
    public static HH_GameController Instance;
    public HH_Level CurrentLevel;
    /// <summary>
    /// Time.time captured in StartLevel; FixedUpdate measures level progress as GameTime minus this
    /// value.
    /// </summary>
    private float levelStartTime;

    /// <summary>
    /// Next unreleased entry in CurrentLevel.Patients, HarmfulConditions and Tutorials
    /// respectively. Each index only moves forward, so entries must be stored in ascending time
    /// order; an earlier entry placed after a later one waits behind it.
    /// </summary>
    private int currentPatientIndex;
    private int currentHazardIndex;
    private int currentTutorialIndex;

	/// <summary>
	/// Remembered so RestartLevel can reload the same location and level number.
	/// </summary>
	private string CurrentLevelLocation;

    public GameState State;
	
	public tk2dButton ZumaButton;
	
	/// <summary>
	/// Root of the loaded Zuma scene; RestartLevel and OnApplicationFocus branch on whether it is
	/// set.
	/// </summary>
	private GameObject zumaGO;
    /// <summary>
    /// The location's Upgrades child while the upgrade phase is open; StartLevel destroys it and
    /// UpgradeScreen reports whether it is still set.
    /// </summary>
    private GameObject upgradesGO;

    /// <summary>
    /// Hooks raised with null checks: OnLevelStartLoading in LoadLevel, OnBeforeLoadLevel before
    /// the location scene loads, OnLevelSet at the end of SetLevel, OnLevelStart in StartLevel,
    /// OnStartEndingLevel in EndLevel, and OnLevelEnd after the nurse animation or a Zuma result.
    /// </summary>
    public Action OnLevelStart, OnLevelSet, OnBeforeLoadLevel, OnLevelStartLoading, OnLevelEnd, OnStartEndingLevel;
    private bool paused;

    /// <summary>
    /// Total seconds spent paused since StartLevel cleared it; GameTime subtracts it.
    /// </summary>
    private float timePaused;
    private float pauseStartTime;

    /// <summary>
    /// GameTime at the moment Pause was called, returned unchanged for as long as the game stays
    /// paused.
    /// </summary>
    private float pauseStartGameTime;

    /// <summary>
    /// Set only when a scene is loaded from the asset bundle; UnloadLocation uses it to decide
    /// whether sprites must be unloaded.
    /// </summary>
    private string lastLevelLocation = string.Empty;

    /// <summary>
    /// Level number passed to LoadLevel; CheckForCongratulations compares it with the location's
    /// level count.
    /// </summary>
    public int CurrentLevelNumber
    {
        get;
        private set;
    }

    /// <summary>
    /// Root object tagged "Location" after a load; it can be null, and FindGameObject searches
    /// beneath it.
    /// </summary>
    public GameObject locationGO
    {
        get;
        private set;
    }

    public float GameTime
    {
        get
        {
            // The clock freezes during a pause and then resumes without a jump. Example: Pause at
            // Time.time 20 with nothing paused yet returns 20; Unpause at 26 adds 6 to timePaused;
            // at Time.time 30 GameTime is 24.
            return paused ? pauseStartGameTime : Time.time - timePaused;
        }
    }

    /// <summary>
    /// Tutorials found under the location, keyed by ID; Dictionary.Add throws if two children share
    /// an ID.
    /// </summary>
    Dictionary<string, HH_Tutorial> tutorials = new Dictionary<string, HH_Tutorial>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Result slot for LoadLevelFromPath and LoadLevelFromWWW, since coroutines cannot return
    /// values.
    /// </summary>
    private HH_Level loadingLevel;
    /// <summary>
    /// Set by OnContinuePressed, or directly when there is no continue button; loadLevel spins on
    /// it.
    /// </summary>
    private bool canStartLevel;

    private void Start()
    {
        // Keeps the player updating while unfocused, so Update and its call-state polling
        // continue.
        Application.runInBackground = true;
        SetupDlcs();
        if (HH_UISwitchFullscreen.Instance != null)
        {
            HH_UISwitchFullscreen.Instance.AltEnterPressed += OnAltEnterPressed;
        }
        OnDefaultMenu();
    }

    private void OnDestroy()
    {
        if (btnContinue) btnContinue.ButtonPressedEvent -= OnContinuePressed;
        if (HH_UISwitchFullscreen.Instance != null)
        {
            HH_UISwitchFullscreen.Instance.AltEnterPressed -= OnAltEnterPressed;
        }
        StopAllCoroutines();
    }

    public void LoadLevel(string locationName, int levelNumber)
    {
        // Requests made while a cutscene is playing are dropped. Location and number are stored
        // before the coroutine starts so RestartLevel can repeat them.
        if (isCutscenePlaying) return;
        CurrentLevelLocation = locationName;
        CurrentLevelNumber = levelNumber;
        if (OnLevelStartLoading != null)
            OnLevelStartLoading();
        StartCoroutine(loadLevel(locationName, levelNumber));
    }

    private tk2dButton btnContinue;

    private System.Collections.IEnumerator loadLevel(string locationName, int levelNumber)
    {
        HH_UIController.Instance.ShowLoadingScreen(true);

        // Collects IDs disabled in the previous level but not in this one. Example: the previous
        // level disables A and B and this level disables B, so the list holds A. Level 1 skips the
        // lookup and leaves it empty.
        List<string> BlockedToUpgrade = new List<string>();
        BlockedToUpgrade.Clear();
        // Resource path of the form "Levels/NewYork 3", with one space between location and
        // number.
        string filePath = "Levels/" + locationName + " " + levelNumber;
        yield return StartCoroutine(LoadLevelFromPath(filePath));
        // Kept because the second LoadLevelFromPath overwrites loadingLevel with the previous
        // level's data.
        HH_Level realLevel = loadingLevel;

        if (levelNumber > 1)
        {
            filePath = "Levels/" + locationName + " " + (levelNumber - 1);
            // false keeps the loading screen showing this level's targets rather than the previous
            // level's.
            yield return StartCoroutine(LoadLevelFromPath(filePath, false));
            BlockedToUpgrade.AddRange(loadingLevel.ObjectIDsToDisable);
        }
        loadingLevel = realLevel;
        if (BlockedToUpgrade.Count > 0)
        {
            // List.Remove drops only the first match, so an ID listed twice in the previous level
            // survives one removal.
            for (int i = 0; i < loadingLevel.ObjectIDsToDisable.Length; i++)
                BlockedToUpgrade.Remove(loadingLevel.ObjectIDsToDisable[i]);
        }
        yield return new WaitForSeconds(0.1f);
        // Start of the timed part of the load, used to pad the loading screen to a minimum
        // duration.
        var timeOfLoading = Time.realtimeSinceStartup;
        if (OnBeforeLoadLevel != null)
            OnBeforeLoadLevel();

            yield return StartCoroutine(LoadLevelAsync(locationName, true));

        // Becomes the time still owed. Example: if MinLoadingWindowTime is 2 and loading took 0.5
        // s, it waits 1.5 s; after 3 s it is negative and there is no wait.
        timeOfLoading = timeOfLoading + HH_Constants.MinLoadingWindowTime - Time.realtimeSinceStartup;
        if (timeOfLoading > 0)
            yield return new WaitForSeconds(timeOfLoading);

        locationGO = GameObject.FindGameObjectWithTag("Location");
        if (locationGO)
        {
            HH_PointsController.Instance.StarTargetParticleAnchor = locationGO.transform;
            HH_PointsController.Instance.TargetParticleAnchor = locationGO.transform;
        }

        if (HH_LocationSounds.Instance)
        {
            HH_LocationSounds.Instance.OnPlay();
        }

        tutorials.Clear();
        // With no location object there are no tutorials, and FixedUpdate's lookups fall through
        // to NoTutorial.
        var ts = locationGO != null ? locationGO.GetComponentsInChildren<HH_Tutorial>() : new HH_Tutorial[0];
        foreach (var t in ts)
        {
            tutorials.Add(t.ID, t);
        }

        HH_LocationConfigController.LoadConfig(locationName);

        HH_UIController.Instance.UpdateMoneyCounter("0");
        // true means play can start right after the continue press; false means the upgrade screen
        // opens instead.
        bool canCallStart = SetLevel(loadingLevel, BlockedToUpgrade);
        yield return null;

        canStartLevel = false;
        if (HH_UIController.Instance.LoadingScreen)
        {
            // The button is looked up by path under the loading screen; when it is missing, the
            // load proceeds without waiting for input.
            var btnContinueTransform = HH_UIController.Instance.LoadingScreen.transform.Find("Visual/btn_continue");
            if (btnContinueTransform)
            {
                btnContinue = btnContinueTransform.GetComponent<tk2dButton>();
                if (btnContinue)
                {
                    btnContinue.ButtonPressedEvent += OnContinuePressed;
                    // Clears held input so the press that started the load is not read as a
                    // continue press.
                    Input.ResetInputAxes();
                    btnContinue.gameObject.SetActive(true);
                }
            }

            var cardioGram = HH_UIController.Instance.LoadingScreen.transform.Find("Visual/loading_anim");
            if (cardioGram)
            {
                // The loading animation is hidden while the continue button is up;
                // OnContinuePressed turns it back on.
                cardioGram.gameObject.SetActive(false);
            }
        }
        if (!btnContinue)
        {
            canStartLevel = true;
        }
        // Checked once per frame until OnContinuePressed sets the flag.
        while (!canStartLevel)
        {
            yield return new WaitForEndOfFrame();
        }
        
        HH_UIController.Instance.EscapeAllowed = true;
        HH_UIController.Instance.HideLoadingScreen();

        if (canCallStart)
        {
            StartLevel();
        }
        else
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.UpgradeScreen;
        }

        // Cleared so the next load waits for its own continue press.
        canStartLevel = false;
    }

    /// <summary>
    /// Loads a scene by name. A scene in the build is added additively. Any other name is treated
    /// as a prefab in the current DLC bundle and instantiated. For non-location names, "NewYork"
    /// becomes "New_York"; location names get the suffix "_prefab_Location".
    /// </summary>
    private System.Collections.IEnumerator LoadLevelAsync(string levelName, bool isLocation = false)
    {
        if (Application.CanStreamedLevelBeLoaded(levelName))
        {
            var async = Application.LoadLevelAdditiveAsync(levelName);
            // With activation held off, Unity's reported progress stops at 0.9 until activation is
            // allowed again, so this loop waits for the data to load and then activates the scene.
            async.allowSceneActivation = false;
            while (async.progress < 0.9f)
            {
                yield return null;
            }
            async.allowSceneActivation = true;
            yield return null;
            while (!async.isDone)
            {
                Debug.LogError("Dangerous timing, but we catched it!");
                yield return null;
            }
        }
        else
        {
            yield return StartCoroutine(loadBundle());
            AssetBundle bundle = tk2dSystem.currentAssetBundle;
            // Records the unmodified name so UnloadLocation can tell that this content came from a
            // bundle.
            lastLevelLocation = levelName;
            if (!isLocation) levelName = levelName.Replace("NewYork", "New_York");
            if (isLocation) levelName += "_prefab_Location";
            AssetBundleRequest async = bundle.LoadAsync(levelName, typeof (GameObject));
            yield return async;
            Instantiate(async.asset);
            // Unload(false) frees the bundle's file data but keeps the objects already
            // instantiated from it.
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// Unload(true) also destroys assets loaded from the previous bundle. When the selected pack
    /// code is None, no new bundle is opened.
    /// </summary>
    private System.Collections.IEnumerator loadBundle()
    {
        if (tk2dSystem.currentAssetBundle)
        {
            tk2dSystem.currentAssetBundle.Unload(true);
        }
        if (HH_UILocation.Instance.myPack.dlcPackCode == HH_DlcPackCode.None)
        {
            yield break;
        }
        string dlcCode = HH_UILocation.Instance.myPack.dlcPackCode.ToString();

        yield return null;
        try
        {
            // The bundle file is named after the pack code with a ".unity3d" extension inside
            // AdSystemBridge.DlcPath.
            string dlcPath = AdSystemBridge.DlcPath + dlcCode + ".unity3d";
            if (!File.Exists(dlcPath))
            {
                throw new Exception("NO DLC. RELOADING.");
            }
            AssetBundle bundle = AssetBundle.CreateFromFile(dlcPath);
            if (bundle == null)
            {
                throw new Exception("DLC CORRUPTED. RELOADING.");
            }
            else
            {
                tk2dSystem.currentAssetBundle = bundle;
            }
        }
        catch (Exception e)
        {
            // On a missing or unreadable file, the cutscene lock is cleared and the pack is told
            // to reload before the exception is rethrown and this coroutine stops.
            isCutscenePlaying = false;
            HH_UILocation.Instance.myPack.ForceReload();
            throw e;
        }
    }

    private void OnContinuePressed(tk2dButton source)
    {
        if (HH_UIController.Instance.LoadingScreen && source)
        {
            // Unsubscribes so a later load subscribing again does not call this handler twice.
            source.ButtonPressedEvent -= OnContinuePressed;
            source.gameObject.SetActive(false);
        }

        var cardioGram = HH_UIController.Instance.LoadingScreen.transform.Find("Visual/loading_anim");
        if (cardioGram)
        {
            cardioGram.gameObject.SetActive(true);
        }

        canStartLevel = true;
    }

    private System.Collections.IEnumerator LoadLevelFromPath(string filePath, bool updateLoadingScreen = true)
    {
        // Parses synchronously; the coroutine form only lets callers yield on it like the other
        // loaders.
        loadingLevel = HH_Level.LoadFromText(HH_StreamingAssets.LoadTextFromResources(filePath));
        if (updateLoadingScreen)
            HH_UIController.Instance.UpdateLoadingScreenData(loadingLevel.Target, loadingLevel.StarTarget);
        yield break;
    }

    private System.Collections.IEnumerator LoadLevelFromWWW(string filePath)
    {
        // Reads level text from a URL and stores the parsed level in loadingLevel, like
        // LoadLevelFromPath.
        WWW www = new WWW(filePath);
        yield return www;
        loadingLevel = HH_Level.LoadFromText(www.text);
    }

    /// <summary>
    /// Applies the parsed level and sets up the upgrade phase. It returns true when there is no
    /// Upgrades child, or when the profile's FairBalance is below MinUpgradePoints or it cannot buy
    /// the first upgrade; a leading upgrade tutorial is then skipped. Otherwise it returns false
    /// with Upgrades shown, and a first tutorial marked UpgradeTutorialTimeCode is activated at
    /// once.
    /// </summary>
    private bool SetLevel(HH_Level level, List<string> blockedUpgradeIDs)
    {
        bool canCallStart = false;
        CurrentLevel = level;
        currentTutorialIndex = 0;
        // A new list is built from the level's array rather than passing the array itself.
        HH_InteractionController.Instance.ObjectsIDsToDisable = new List<string>(level.ObjectIDsToDisable);
        HH_InteractionController.Instance.DisableUpgrading(blockedUpgradeIDs);

        Transform upgradesTransform = null;
        if (locationGO != null)
        {
            upgradesTransform = locationGO.transform.Find("Upgrades");
        }
        if (upgradesTransform == null)
        {
            Debug.LogError("No upgrades GameObject found. Make sure it's called 'Upgrades' and is a child of the location GameObject");
            canCallStart = true;
        }
        else
        {
            upgradesGO = upgradesTransform.gameObject;
            if (HH_ProfileController.Instance.CurrentProfile.FairBalance < HH_Constants.MinUpgradePoints ||
            		!HH_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade)
            {
                if (CurrentLevel.Tutorials != null && CurrentLevel.Tutorials.Length > 0 && CurrentLevel.Tutorials[0].Time == HH_Constants.UpgradeTutorialTimeCode)
                {
                    currentTutorialIndex++;
                }
                upgradesGO.SetActive(true);
                canCallStart = true;
            }
            else
            {
                upgradesGO.SetActive(true);
                if (CurrentLevel.Tutorials != null && currentTutorialIndex < CurrentLevel.Tutorials.Length)
                {
                    HH_TutorialOrder nextOrder = CurrentLevel.Tutorials[currentTutorialIndex];
                    if (nextOrder.Time == HH_Constants.UpgradeTutorialTimeCode)
                    {
                        if (tutorials.ContainsKey(nextOrder.ID))
                        {
                            tutorials[nextOrder.ID].Activate(null);
                        }
                        else
                        {
                            NoTutorial(nextOrder.ID);
                        }
                    }
                    // This increments even when the entry was not an upgrade tutorial. StartLevel
                    // resets the index to 0 and skips only upgrade-coded entries, so this value
                    // does not carry into play.
                    currentTutorialIndex++;
                }
            }
        }
        if (OnLevelSet != null)
            OnLevelSet();
        return canCallStart;
    }

    public void LoadCutscene(string name, int location, Action onEndMethod = null)
    {
        if (isCutscenePlaying) return;
        StartCoroutine(loadCutscene(name, location, onEndMethod));
    }

    private bool isCutscenePlaying;

    /// <summary>
    /// Loads a cutscene scene on top of the current UI and wires its end callbacks. A name ending
    /// in "inal" is final: it uses the full loading screen, and CutscenePlayed is not recorded for
    /// it.
    /// </summary>
    private System.Collections.IEnumerator loadCutscene(string name, int location, Action onEndMethod = null)
    {
        // Switches the level select to the cutscene's location index when that location is not the
        // one already shown.
        if (HH_UILocation.Instance == null || HH_UILocation.Instance.number != location)
        {
            HH_UILevelSelect.Instance.Locations[location].Activate();
        }

        bool isFinal = name.EndsWith("inal");

        if (isFinal)
        {
            HH_UIController.Instance.ShowLoadingScreen(false);
            HH_UIController.Instance.StopAnimations();
        }
        else
        {
            // Non-final cutscenes add a null entry to the shared animating-windows list; while
            // that list is non-empty, CloseUpgrades exits without starting a level.
            HH_UIAnimatingWindow.windows.Add(null);
        }

        // Set before loading so LoadLevel and LoadCutscene ignore requests during the load;
        // loadBundle and CutSceneFinished clear it.
        isCutscenePlaying = true;
        yield return StartCoroutine(LoadLevelAsync(name));

        if (!isFinal)
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.Null;
            HH_UIController.Instance.StopAnimations();
        }

        var csGO = GameObject.FindGameObjectWithTag("Cutscene");
        if (csGO == null)
        {
            if (HH_Constants.debugMode)
                Debug.Log("Cutscene 'Cutscenes/" + name + "' wasn't found.");
            onEndMethod();
        }
        else
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.Null;

            // Clear flags are set to Nothing while the cutscene runs; CutSceneFinished, focus loss
            // and a fullscreen switch set SolidColor again.
            var camComp = GameObject.Find("MainCamera").GetComponent<tk2dCamera>();
            ((Camera)camComp.GetComponent("Camera")).clearFlags = CameraClearFlags.Nothing;
            var cutscene = csGO.GetComponent<HH_UICutScene>();
            // CutSceneFinished is added before the caller's callback, so the camera and UI state
            // are restored first.
            cutscene.OnEnd += CutSceneFinished;
            if (onEndMethod != null)
            {
                cutscene.OnEnd += onEndMethod;
            }
            if (!isFinal)
            {
                HH_ProfileController.Instance.CurrentProfile.CutscenePlayed(location);
            }
            HH_UIController.Instance.EscapeAllowed = false;
        }

        if (isFinal)
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.Null;
            HH_UIController.Instance.HideLoadingScreen();
        }

        Input.ResetInputAxes();
    }

    /// <summary>
    /// Returns the UI to the level-select popup only when nothing else has changed the state since
    /// the cutscene set it to Null. Final cutscenes also bring back the menu music.
    /// </summary>
    private void CutSceneFinished()
    {
        isCutscenePlaying = false;
        var camComp = GameObject.Find("MainCamera").GetComponent<tk2dCamera>();
        ((Camera)camComp.GetComponent("Camera")).clearFlags = CameraClearFlags.SolidColor;
        if (HH_UIController.Instance.CurrentState == HH_UIScreenState.Null)
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.LevelSelectPopUp;
            if (GameObject.FindGameObjectWithTag("Cutscene").name.EndsWith("inal"))
            {
                HH_AudioController.EnableMenuMusic();
            }
        }
    }

    /// <summary>
    /// Saves the profile and starts play one fixed step later, unless an animating window is still
    /// registered.
    /// </summary>
    private System.Collections.IEnumerator CloseUpgrades()
    {
        if (HH_UIAnimatingWindow.windows.Count > 0)
        {
            yield break;
        }

        yield return new WaitForFixedUpdate();

        HH_ProfileController.Instance.Save();
        StartLevel();
    }

    /// <summary>
    /// Begins timed play on CurrentLevel. It destroys the upgrade objects and rewinds all release
    /// indices, then restarts the game clock so elapsed time counts from this call.
    /// </summary>
    public void StartLevel()
    {
        if (CurrentLevel == null)
        {
            Debug.LogError("CurrentLevel isn't set!");
            return;
        }

        if (upgradesGO != null)
        {
            upgradesGO.SetActive(false);
            UnityEngine.Object.Destroy(upgradesGO);
            upgradesGO = null;
        }

        currentPatientIndex = 0;
        currentHazardIndex = 0;
        currentTutorialIndex = 0;
        // Skips leading upgrade-phase tutorials. Example: tutorial times [code, code, 30] leave
        // the index at 2.
        while (CurrentLevel.Tutorials != null && CurrentLevel.Tutorials.Length > currentTutorialIndex && CurrentLevel.Tutorials.Length > 0 && CurrentLevel.Tutorials[currentTutorialIndex].Time == HH_Constants.UpgradeTutorialTimeCode)
        {
            currentTutorialIndex++;
        }

        // Unpause must run first because it adds to timePaused; zeroing afterwards makes GameTime
        // equal Time.time at the start.
        Unpause();
        timePaused = 0;

        HH_UIController.Instance.PatientsLeft = CurrentLevel.Patients.Length;
        levelStartTime = Time.time;

        HH_UIController.Instance.CurrentState = HH_UIScreenState.HUD;
        if (OnLevelStart != null)
            OnLevelStart();

        // The per-level coin achievement counts from zero on every start.
        AchievementPointsDropToZero();

        StartCoroutine(HH_UIController.Instance.InitLetsGoCoroutine());

        HH_AudioController.Play("level_start", false);
    }

    /// <summary>
    /// Zuma restarts in place and only resets the pause clock. A hospital level is unloaded without
    /// the world map, with sprites kept where possible, then loaded again from its stored location
    /// and number.
    /// </summary>
    public void RestartLevel()
    {
        AchievementPointsDropToZero();

        if (zumaGO)
        {
            ZumaController.instance.RestartLevel();
            Unpause();
            timePaused = 0;
        }
        else
        {
            UnloadLevel(false, false);
            LoadLevel(CurrentLevelLocation, CurrentLevelNumber);
        }
    }

    /// <summary>
    /// Resets unfinished FiveHundredCoinsForLevel progress; achieved ones keep their value.
    /// </summary>
    public void AchievementPointsDropToZero()
    {
        foreach (HH_Achievement a in HH_AchievementsController.Instance.achievements)
        {
            switch (a.ID)
            {
                case HH_AchievementsController.AchievementIDs.FiveHundredCoinsForLevel:
                    if (!a.IsAchieved)
                        a.Progress = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Destroys the location. Sprite collections are unloaded when requested, and also whenever
    /// lastLevelLocation cannot be streamed from the build, meaning it came from a bundle.
    /// </summary>
    private void UnloadLocation(bool unloadSprites = true)
    {
        if (!unloadSprites)
        {
            unloadSprites = !Application.CanStreamedLevelBeLoaded(lastLevelLocation);
        }
        if (unloadSprites)
        {
            HH_SpriteCollectionUnloader.UnloadCollections(locationGO);
        }

        Destroy(locationGO);

        if (unloadSprites)
        {
            // The reference is cleared only on the sprite-unloading path.
            locationGO = null;
            StartCoroutine(UnloadUnused());
        }

        GC.Collect();
    }

    private System.Collections.IEnumerator UnloadUnused()
    {
        yield return Resources.UnloadUnusedAssets();
        Debug.Log("Resourses unloaded.");
    }

    public bool UpgradeScreen()
    {
        return upgradesGO != null;
    }

    /// <summary>
    /// Repeated calls keep the first pause's timestamps, so timePaused grows once per pause.
    /// </summary>
    public void Pause()
    {
        if (paused) return;
        pauseStartTime = Time.time;
        pauseStartGameTime = GameTime;
        paused = true;
    }

    public void Unpause()
    {
        if (!paused) return;
        paused = false;
        timePaused += Time.time - pauseStartTime;
    }

    private float fpsTimer;
    private int fpsCounter;
    private int lastFps;

    /// <summary>
    /// Polls the phone state and counts frames per second into lastFps.
    /// </summary>
    void Update()
    {
        UpdateCallingStatus();
        fpsTimer += Time.deltaTime;
        fpsCounter++;
        if (fpsTimer > 1)
        {
            // Subtracting one second rather than zeroing keeps any excess. Example: at fpsTimer
            // 1.02 it restarts at 0.02.
            fpsTimer -= 1;
            lastFps = fpsCounter;
            fpsCounter = 0;
        }
    }

    /// <summary>
    /// Times in level data are in tenths of a second: an entry with Time 45 fires once GameTime
    /// minus levelStartTime reaches 4.5 s. Each channel releases at most one entry per fixed step.
    /// </summary>
    void FixedUpdate()
    {
        if (State != GameState.Game) return;
        if (CurrentLevel.Tutorials != null && currentTutorialIndex < CurrentLevel.Tutorials.Length)
        {
            HH_TutorialOrder nextOrder = CurrentLevel.Tutorials[currentTutorialIndex];
            if ((GameTime - levelStartTime) * 10 >= nextOrder.Time)
            {
                if (tutorials.ContainsKey(nextOrder.ID))
                {
                    tutorials[nextOrder.ID].Activate(null);
                }
                else
                {
                    NoTutorial(nextOrder.ID);
                }
                currentTutorialIndex++;
            }
        }
        if (currentHazardIndex < CurrentLevel.HarmfulConditions.Length)
        {
            // The hazard index moves on only when a HazardMachine exists; without one, the error
            // is logged on every step.
            if ((GameTime - levelStartTime) * 10 >= CurrentLevel.HarmfulConditions[currentHazardIndex])
            {
                if (HH_HazardMachine.Instance == null)
                {
                    Debug.LogError("No HazardMachine found.");
                }
                else
                {
                    HH_HazardMachine.Instance.HazardActive = true;
                    currentHazardIndex++;
                }
            }
        }

        if (currentPatientIndex < CurrentLevel.Patients.Length)
        {
            HH_PatientOrder nextOrder = CurrentLevel.Patients[currentPatientIndex];
            if ((GameTime - levelStartTime) * 10 >= nextOrder.Time)
            {
                // The index advances whether or not the spawn succeeds.
                HH_PatientController.Instance.TrySpawnPatient(nextOrder);
                currentPatientIndex++;
            }
        }
        else if (HH_PointsController.Instance.LostPatients + HH_PointsController.Instance.CuredPatients == currentPatientIndex)
        {
            EndLevel();
        }
    }

    /// <summary>
    /// false when CheckForCutscenes was called for the level select, which stops
    /// FinishFinalCutscene from showing the waited message.
    /// </summary>
    private bool toEndLevel = true;
	/// <summary>
	/// Plays at most one pending final cutscene, checking New York, then Japan, then the game
	/// final. Each one's ShouldPlay flag is cleared and its Played flag set before loading, so it
	/// cannot be queued again. The Japan cutscene arms the game-final flag and chains into
	/// ShowFinalCutsceneGame.
	/// </summary>
	public void CheckForCutscenes(bool forUILevelSelect = false)
	{
        toEndLevel = !forUILevelSelect;
        if (HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkShouldPlay &&
            !HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkPlayed)
        {
            HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkShouldPlay = false;
            HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkPlayed = true;
            // The location indexes 4 and 6 match those used for New York and Japan in the
            // star-achievement switch.
            LoadCutscene("Cutscene_NewYork_Final", 4, FinishFinalCutscene);
        }
        else if (HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanShouldPlay &&
                 !HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanPlayed)
        {
            HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanShouldPlay = false;
            HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanPlayed = true;
            HH_ProfileController.Instance.CurrentProfile.finalCutsceneGameShouldPlay = true;
            LoadCutscene("Cutscene_Japan_Final", 6, ShowFinalCutsceneGame);
        }
        else if (HH_ProfileController.Instance.CurrentProfile.finalCutsceneGameShouldPlay)
        {
            ShowFinalCutsceneGame();
        }
        else
        {
            FinishFinalCutscene();
        }
	}

    public void ShowFinalCutsceneGame()
    {		
        FinishFinalCutscene();
	}

    public void FinishFinalCutscene()
    {
        if (toEndLevel)
            HH_UIController.Instance.ShowWaitedMessage();
        HH_ProfileController.Instance.Save();
	}

    private float timeScaleBeforeFocusLoss = 1;
    /// <summary>
    /// Reacts only to changes. On loss of focus it pauses a running Game or Tutorial state (Zuma's
    /// own state while Zuma is loaded) and freezes Time.timeScale. On regaining focus it restores
    /// the saved scale. UpdateCallingStatus calls it with false while the phone rings.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (FocusStatus != focusStatus)
        {
            if (!focusStatus)
            {
                if (isCutscenePlaying)
                {
                    var camComp = GameObject.Find("MainCamera").GetComponent<tk2dCamera>();
                    ((Camera)camComp.GetComponent("Camera")).clearFlags = CameraClearFlags.SolidColor;
                }

                GameState currentState = zumaGO ? ZumaController.instance.zumaGameState : State;
                switch (currentState)
                {
                    case GameState.Game:
                    case GameState.Tutorial:
                        HH_UIController.Instance.StopAnimations();
                        HH_PauseController.Instance.PauseGame(null);
                        break;
                }
                // Saving the current scale lets focus return restore whatever scale was active
                // rather than 1.
                timeScaleBeforeFocusLoss = Time.timeScale;
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = timeScaleBeforeFocusLoss;
            }

            FocusStatus = focusStatus;
        }
    }

    public void EndLevel()
    {
        if (State == GameState.Null)
            return; // prevent double ending

        // ResetLevel sets State to Menu, so FixedUpdate stops and cannot call EndLevel again.
        ResetLevel();

        // Easy mode counts as success for the nurse animation and the end sound.
        bool targetReached = CurrentLevel.TargetReached() || HH_ProfileController.Instance.CurrentProfile.easyMode;
        HH_Nurse.Instance.PlayEndLevelAnimation(targetReached);
        if (OnStartEndingLevel != null)
            OnStartEndingLevel();
        if (targetReached)
        {
            HH_AudioController.Play("level_end_good", false);

            // Finishing the level-select entry at location 0, level 1 enables the first upgrade
            // purchase that SetLevel checks.
            if (HH_UILevelSelect.Instance.CurrentLocation == 0 && HH_UILevelSelect.Instance.CurrentLevel == 1)
                HH_ProfileController.Instance.CurrentProfile.IsCanBuyFirstUpgrade = true;
        }
        else
        {
            HH_AudioController.Play("level_end_bad", false);
        }

        // Results are processed in OnNurseAnimationFinished, which removes this subscription.
        HH_Nurse.Instance.EndLevelAnimationDone += OnNurseAnimationFinished;

        HH_UIController.Instance.EscapeAllowed = false;
    }

    private float guiScaleFactor = 1f;
    private string LastErrorText = String.Empty;
    /// <summary>
    /// Newest text goes first, and the buffer is cut to 1500 characters, dropping the oldest text.
    /// Example: a 1490-character log plus a 20-character message keeps the first 1500 characters.
    /// </summary>
    public void MobileLog(string text)
    {
        LastErrorText = text + "\n" + LastErrorText;

        if (LastErrorText.Length > 1500)
        {
            LastErrorText = LastErrorText.Substring(0, 1500);
        }
    }

    /// <summary>
    /// gotoworldmap hands off to the UI's level-end flow. Otherwise, keeping sprites (the restart
    /// path) blanks the UI, and unloading them reopens the location screen.
    /// </summary>
    public void UnloadLevel(bool gotoworldmap = true, bool unloadSprites = true)
    {
        ResetLevel();

        if (gotoworldmap)
        {
            HH_UIController.Instance.LevelEnded();
        }
        else
        {
            if (!unloadSprites)
            {
                HH_UIController.Instance.CurrentState = HH_UIScreenState.Null;
                HH_UIController.Instance.StopAnimations();
            }
            else
            {
                HH_UILocation.Instance.Activate();
            }
        }
        
        UnloadLocation(unloadSprites);
    }

    private void ResetLevel()
    {
        State = GameState.Menu;
        HH_TimeController.Instance.Reset();
        if (HH_UITaskVisualizer.Instance)
        {
            HH_UITaskVisualizer.Instance.Reset();
        }
    }

    /// <summary>
    /// Turns the level outcome into profile data. Patients never resolved normally count as lost.
    /// Example: 10 patients with 6 cured and 2 lost leave 2 unresolved, so lost becomes 4.
    /// </summary>
    private void OnNurseAnimationFinished()
    {
        HH_Nurse.Instance.EndLevelAnimationDone -= OnNurseAnimationFinished;
        HH_UIController.Instance.EscapeAllowed = true;
        bool easyMode = HH_ProfileController.Instance.CurrentProfile.easyMode;
        int points = HH_PointsController.Instance.Points;
        int cured = HH_PointsController.Instance.CuredPatients;
        int lost = HH_PointsController.Instance.LostPatients;

        if (cured + lost < CurrentLevel.Patients.Length)
        {
            int notCured = CurrentLevel.Patients.Length - (cured + lost);
            bool shouldReset = true;
            // When exactly one patient is left and it sits in the "medomatic" cabinet, it is cured
            // instead of counted as lost, and the patient-streak achievement is not reset.
            if (notCured == 1)
            {
                HH_InteractiveObject mMachine = HH_InteractionController.Instance.GetInteractiveObjectByID("medomatic");
                if (mMachine)
                {
                    HH_Cabinet mCabinet = (HH_Cabinet)mMachine;
                    if (mCabinet.currentPatient)
                    {
                        mCabinet.currentPatient.Cure();
                        shouldReset = false;
                    }
                    else
                    {
                        lost += notCured;
                    }
                }
                else
                {
                    lost += notCured;
                }
            }
            else
            {
                lost += notCured;
            }
            if (shouldReset)
                HH_Patient.AchievementRowDropToZero();
        }
        
        if (OnLevelEnd != null)
            OnLevelEnd();
        HH_UIController.Instance.ShowResultsScreen((HH_UILevel.SelectedLevelNumber + 1), cured, lost, points);
        HH_AudioController.Play("result_screen", false);
        
        // Keeps the lowest lost count per level, with -1 meaning no record. A new zero-loss record
        // adds progress to the location-wide achievement when the profile reports no losses across
        // that location.
        int prevLost = HH_ProfileController.Instance.CurrentProfile.GetLostPatients(HH_UILevelSelect.Instance.CurrentLocation, HH_UILevelSelect.Instance.CurrentLevel);
        if (prevLost == -1 || prevLost > lost)
        {
            HH_ProfileController.Instance.CurrentProfile.SetLostPatients(HH_UILevelSelect.Instance.CurrentLocation, HH_UILevelSelect.Instance.CurrentLevel, lost);
            
            if (lost == 0 &&
                HH_ProfileController.Instance.CurrentProfile.GetLocationNoLostPatients(HH_UILevelSelect.Instance.CurrentLocation))
            {
                foreach (HH_Achievement a in HH_AchievementsController.Instance.achievements)
                {
                    switch (a.ID)
                    {
                        case HH_AchievementsController.AchievementIDs.AllPatientInLocationCured:
                            a.Progress++;
                            break;
                    }
                }
            }
        }
        
        if (CurrentLevel.TargetReached() || easyMode)
        {
            HH_UILevelSelect selector = HH_UILevelSelect.Instance;
            HH_ProfileController.Instance.CurrentProfile.SetScore(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber, points);
            // The relaxed flag is rewritten with the current easy-mode value only when this run
            // reaches a new star target or the level has no target recorded yet.
            if ((CurrentLevel.StarTargetReached() &&
                !HH_ProfileController.Instance.CurrentProfile.GetStarTarget(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber)) ||
                !HH_ProfileController.Instance.CurrentProfile.GetTarget(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber))
            {
                HH_ProfileController.Instance.CurrentProfile.SetRelaxed(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber, easyMode);
            }
            if (CurrentLevel.TargetReached())
            {
                HH_ProfileController.Instance.CurrentProfile.SetTarget(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber, true);
            }
            if (!easyMode)
            {
                // Star bookkeeping is skipped in easy mode. A first-time star adds progress to
                // OneStarTarget, the ten-in-a-row counter and the star achievement for location
                // indexes 0 to 6. Missing the star resets an unfinished row counter.
                if (CurrentLevel.StarTargetReached())
                {
                    var achieve = !HH_ProfileController.Instance.CurrentProfile.GetStarTarget(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber);
                    HH_ProfileController.Instance.CurrentProfile.SetStarTarget(selector.CurrentLocation, HH_UILevel.SelectedLevelNumber, true);
                    if (achieve)
                    {
                        var idToAchieve = HH_AchievementsController.AchievementIDs.OneStarTarget;
                        switch (HH_UILevelSelect.Instance.CurrentLocation)
                        {
                            case 0:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsAustralia;
                                break;
                            case 1:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsMexico;
                                break;
                            case 2:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsCanada;
                                break;
                            case 3:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsHawaii;
                                break;
                            case 4:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsNewYork;
                                break;
                            case 5:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsEngland;
                                break;
                            case 6:
                                idToAchieve = HH_AchievementsController.AchievementIDs.AllStarTargetsJapan;
                                break;
                        }
                        foreach (HH_Achievement a in HH_AchievementsController.Instance.achievements)
                        {
                            switch (a.ID)
                            {
                                case HH_AchievementsController.AchievementIDs.OneStarTarget:
                                    a.Progress++;
                                    break;
                                case HH_AchievementsController.AchievementIDs.TenLevelsStarTargetInRow:
                                    a.Progress++;
                                    break;
                            }
                            if (a.ID == idToAchieve)
                                a.Progress++;
                        }
                    }
                }
                else
                {
                    foreach (HH_Achievement a in HH_AchievementsController.Instance.achievements)
                    {
                        switch (a.ID)
                        {
                            case HH_AchievementsController.AchievementIDs.TenLevelsStarTargetInRow:
                                if (!a.IsAchieved)
                                    a.Progress = 0;
                                break;
                        }
                    }
                }
            }
            CheckForCongratulations();
            selector.UnlockNextLevel();
        }
        // Saved on every outcome, including failure.
        HH_ProfileController.Instance.Save();
    }

    /// <summary>
    /// Counts consecutive failures outside easy mode and returns false on every third. Example:
    /// after two failures the count is 2; the third makes it 3, resets it to 0 and returns false. A
    /// success resets the count, and an easy-mode failure leaves it unchanged.
    /// </summary>
    public bool LevelEndPopupShown()
    {
        HH_Profile prof = HH_ProfileController.Instance.CurrentProfile;
        if (!CurrentLevel.TargetReached())
        {
            if (!prof.easyMode)
            {
                prof.GameOverCount++;
                if (prof.GameOverCount > 2)
                {
                    prof.GameOverCount = 0;
                    return false;
                }
            }
        }
        else
        {
            prof.GameOverCount = 0;
        }
        return true;
    }

    public bool ShowOffers = true;
    public int[] LevelNumbersForSEOffers = null;

    /// <summary>
    /// Offers are considered only after success or in easy mode, and while location index 1 is not
    /// bought. The resource holds comma-separated level numbers; unparsable entries become 0. The
    /// list is sorted ascending, and a level one below a listed number shows the offer once,
    /// tracked by a bit per sorted position. Example: "5,3" sorts to [3,5], so level 2 sets bit 1
    /// and later calls return Null.
    /// </summary>
    public HH_UIScreenState OfferNeedBeShown()
    {
        if (!ShowOffers) return HH_UIScreenState.Null;
        if (!CurrentLevel.TargetReached() && !HH_ProfileController.Instance.CurrentProfile.easyMode) return HH_UIScreenState.Null;
        HH_LocationSaveData[] saveDatas = HH_ProfileController.Instance.CurrentProfile.LocationSaveDatas;
        if (!saveDatas[1].Bought)
        {
            int offerBit = 1;
            string[] fileLines = HH_StreamingAssets.LoadTextFromResources("levelNumbersForSEOffers").Split(new[] {','});
            LevelNumbersForSEOffers = new int[fileLines.Length];
            for (int i = 0; i < LevelNumbersForSEOffers.Length; i++)
            {
                if (!int.TryParse(fileLines[i], out LevelNumbersForSEOffers[i]))
                {
                    LevelNumbersForSEOffers[i] = 0;
                }
            }

            int help;
            for (int i = 0; i < LevelNumbersForSEOffers.Length - 1; i++)
            {
                bool swapped = false;
                for (int j = 0; j < LevelNumbersForSEOffers.Length - i - 1; j++)
                {
                    if (LevelNumbersForSEOffers[j] > LevelNumbersForSEOffers[j + 1])
                    {
                        help = LevelNumbersForSEOffers[j];
                        LevelNumbersForSEOffers[j] = LevelNumbersForSEOffers[j + 1];
                        LevelNumbersForSEOffers[j + 1] = help;
                        swapped = true;
                    }
                }
                // The bubble sort stops early once a pass makes no swap.
                if (!swapped)
                    break;
            }
            
            for (int i = 0; i < LevelNumbersForSEOffers.Length; i++)
            {
                if (HH_UILevelSelect.Instance.CurrentLevel == LevelNumbersForSEOffers[i] - 1 &&
                    (HH_ProfileController.Instance.CurrentProfile.wasOfferShown & (offerBit << i)) == 0)
                {
                    HH_ProfileController.Instance.CurrentProfile.wasOfferShown |= (offerBit << i);
                    return HH_UIScreenState.OfferSEPopUp;
                }
            }
        }
        return HH_UIScreenState.Null;
    }

    /// <summary>
    /// After the location's last level, when the next location exists and is not bought, the
    /// congratulations state moves from 0 to 1: A for location 0, B for the others. Nonzero states
    /// are left unchanged.
    /// </summary>
    void CheckForCongratulations()
    {
        if (CurrentLevelNumber == HH_UILocation.Instance.levels.Length)
        {
            HH_LocationSaveData[] saveDatas = HH_ProfileController.Instance.CurrentProfile.LocationSaveDatas;
            if (HH_UILocation.Instance.number + 1 < saveDatas.Length && !saveDatas[HH_UILocation.Instance.number + 1].Bought)
            {
                if (HH_UILocation.Instance.number > 0)
                {
                    if (HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState == 0)
                        HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState = 1;
                }
                else
                {
                    if (HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState == 0)
                        HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState = 1;
                }
            }
        }
    }
	

    #region Zuma
    public void StartZumaGame(tk2dButton source = null)
	{
		// Started by method name, so the current location index becomes the Zuma level number.
		StartCoroutine("loadZuma", HH_UILevelSelect.Instance.CurrentLocation);
	}
	
	System.Collections.IEnumerator loadZuma (int level)
	{
		var camComp = GameObject.Find("MainCamera").GetComponent<tk2dCamera>();
		((Camera)camComp.GetComponent("Camera")).clearFlags = CameraClearFlags.Depth;
		HH_UIController.Instance.ShowLoadingScreen(false);
		yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(loadBundle());
        AsyncOperation async = Application.LoadLevelAdditiveAsync("Zuma");
        yield return async;
		
		zumaGO = GameObject.FindGameObjectWithTag("Zuma");

		HH_UIController.Instance.HideLoadingScreen();

		ZumaController.instance.OnLevelFailed += OnZumaLevelFailed;
		ZumaController.instance.OnLevelPassed += OnZumaLevelPassed;
		
		// A failed load logs the error and cleans up, which returns the UI to the level select.
		if(!ZumaController.instance.LoadNextLevel(level))
		{
			Debug.LogError("Couldn't load Zuma level " + level);
			CleanUpZuma();
		}
        if (tk2dSystem.currentAssetBundle)
        {
            // Unload(false) keeps the Zuma assets already loaded while freeing the bundle file.
            tk2dSystem.currentAssetBundle.Unload(false);
        }
	}
	
	void OnZumaLevelFailed()
	{
        // Zuma points are added before OnLevelEnd is raised, so handlers see the total.
        HH_PointsController.Instance.Add(ZumaController.instance.points);
        if (OnLevelEnd != null)
            OnLevelEnd();
        ZumaLevelEnded(false);
	}
	
	void OnZumaLevelPassed()
	{
		HH_PointsController.Instance.Add(ZumaController.instance.points);
		if (OnLevelEnd != null)
            OnLevelEnd();
		ZumaLevelEnded(true);
	}

	void ZumaLevelEnded(bool passed)
	{
		HH_UIController.Instance.StopAnimations();
		HH_UIController.Instance.CurrentState = HH_UIScreenState.ZumaLevelEnd;
		HH_UIZumaLevelEnd.Instance.passed = passed;
		HH_UIController.Instance.EscapeAllowed = false;
		HH_ProfileController.Instance.Save();
	}

	/// <summary>
	/// Unsubscribes from the Zuma controller, unloads its sprites and destroys its scene root. It
	/// then runs the cutscene check with the level-end message enabled.
	/// </summary>
	public void CleanUpZuma(bool toMainMenu = false)
	{
		if (toMainMenu)
		{
			HH_UIController.Instance.CurrentState = HH_UIScreenState.MainMenu;
		}
		else
		{
			HH_UIController.Instance.CurrentState = HH_UIScreenState.LevelSelectPopUp;
		}
		ZumaController.instance.OnLevelFailed -= OnZumaLevelFailed;
		ZumaController.instance.OnLevelPassed -= OnZumaLevelPassed;
		
		HH_SpriteCollectionUnloader.UnloadCollections(zumaGO);
		UnityEngine.Object.Destroy(zumaGO);

        Instance.CheckForCutscenes();

		GC.Collect();
	}
    #endregion

    /// <summary>
    /// Registers every pack code except None by name with the ad bridge, then refreshes the
    /// level-select packs; nothing runs when the bridge instance is missing.
    /// </summary>
    private void SetupDlcs()
    {
        if (AdSystemBridge.instance)
        {
            var codes = Enum.GetValues(typeof(HH_DlcPackCode)) as HH_DlcPackCode[];
            var list = new List<string>();
            for (var i = 0; i < codes.Length; i++)
            {
                if (codes[i] == HH_DlcPackCode.None) continue;
                list.Add(codes[i].ToString());
            }
            
            AdSystemBridge.instance.SetupDlc(list.ToArray());
            HH_UILevelSelect.UpdatePacks();
        }
    }

    private void OnDefaultMenu()
    {
        HH_UIController.Instance.CurrentState = HH_UIScreenState.MainMenu;
        if (HH_ProfileController.Instance.HasAccount())
            HH_UIController.Instance.ShowWaitedMessage();
        else
        {
            // Without an account, the accounts popup opens one frame later, after the main menu
            // state has applied.
            StartCoroutine(OnDefaultMenuCoroutine());
        }
    }

    private System.Collections.IEnumerator OnDefaultMenuCoroutine()
    {
        yield return null;
        HH_UIController.Instance.CurrentState = HH_UIScreenState.AccountsPopUp;
        HH_ProfileController.Instance.OnProfileScreenButton(null);
        HH_UIController.Instance.ShowWaitedMessage();
    }

    private void NoTutorial(string ID)
    {
        // An empty ID or "none" marks a slot with no tutorial and is not reported.
        if (ID == String.Empty || ID == "none")
            return;
        Debug.LogError("No tutorial with id: " + ID);
    }

    public GameObject FindGameObject(string name)
    {
        // Searches all descendants of the location, not only direct children.
        var tr = HH_Utils.FindDeepChild(locationGO.transform, name);
        if (tr)
        {
            return tr.gameObject;
        }
        else
        {
            return null;
        }
    }

    #region Call waiting dropping
    /// <summary>
    /// Android telephony service, fetched once and reused on later polls.
    /// </summary>
    AndroidJavaObject phoneService = null;

    float phoneStateRequestTimer = 0;
    bool isCallingNow = false;

    /// <summary>
    /// Polls at most once per real-time second. A call state of 1 is Android's ringing state; any
    /// other value, including an active call, counts as not calling. Only transitions act: ringing
    /// starts a focus-loss pause and the call event, and leaving ringing restores focus.
    /// </summary>
    void UpdateCallingStatus()
    {
        if ((Time.realtimeSinceStartup - phoneStateRequestTimer) < 1) return;
        phoneStateRequestTimer = Time.realtimeSinceStartup;
        var activity = AdSystemBridge.currentActivity;
        if (phoneService == null)
        {
            phoneService = activity.Call<AndroidJavaObject>("getSystemService", "phone");
            if (phoneService == null)
            {
                HH_InAppsController.Instance.Log("phone service is NULL");
                return;
            }
        }
        int callState = phoneService.Call<int>("getCallState");
        if ((callState == 1 && isCallingNow == false) || (callState != 1 && isCallingNow))
        {
            isCallingNow = callState == 1;
            OnApplicationFocus(!isCallingNow);
            if (OnIncommingCallEvent != null)
                OnIncommingCallEvent(!isCallingNow);
        }
    }
    #endregion

    #region Clean up process
    /// <summary>
    /// A fullscreen switch during a cutscene sets the camera back to SolidColor clearing.
    /// </summary>
    void OnAltEnterPressed(bool toFullscreen)
    {
        if (toFullscreen && isCutscenePlaying)
        {
            var camComp = GameObject.Find("MainCamera").GetComponent<tk2dCamera>();
            ((Camera)camComp.GetComponent("Camera")).clearFlags = CameraClearFlags.SolidColor;
        }
    }
    #endregion Clean up process
}
