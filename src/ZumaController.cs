/*
 * Runs a chain-matching shooter minigame. A level starts via LoadNextLevel or RestartLevel and
 * passes the tutorial check and start animation. Only then does InitCurrentLevel sample the curves
 * and set inited, which Update and FixedUpdate wait for. FixedUpdate spawns ball pairs at the rear
 * of the balls linked list up to the level's count; Update moves them along the path, aims the gun
 * at the pointer and, on a tap, recolors the hit pair and removes chains of three or more. Pairs
 * reaching the path end start a failure run-out, and CheckForGameEnd raises OnLevelPassed or
 * OnLevelFailed once the list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZumaController : MonoBehaviour
{
    private bool tutorialShown = false;

    public System.Action OnLevelPassed;
    public System.Action OnLevelFailed;


    /// <summary>
    /// Cap for the failure run-out speed-up: moveSpeed is multiplied by moveSpeedEndMultiplier only
    /// while below this value, so with 75 and 1.5 it goes 75, 112.5, 168.75 and so on, and stops
    /// rising once it first passes 800.
    /// </summary>
    public float onEndSpeedLimiter = 800;
    public float moveSpeed = 75;
    public float moveSpeedEndMultiplier = 1.5f;
    /// <summary>
    /// Spacing along the path between neighbouring pairs; also the gap at which a pair latches onto
    /// the one ahead, and how far the rear pair must travel before the next spawn.
    /// </summary>
    public float minBallDistance = 60;
    public float deleteShootingBallDistance = 2000;
    /// <summary>
    /// Number of points sampled per curve in InitCurrentLevel; Interpolate lerps between these
    /// samples.
    /// </summary>
    public int curvesSmoothness = 500;
    public GameObject pointsPrefab;
    public GameObject comboPointsPrefab;
    public Camera cam;
    /// <summary>
    /// Pointer positions outside this world-space circle do not count as taps, so touches elsewhere
    /// on screen do not fire.
    /// </summary>
    public Vector2 lensCenter = new Vector2(-150, 0);
    public float lensRadius = 700;
    public GameState zumaGameState;
    public static ZumaController instance;
    public GameObject zumaBallsPairPrefab;
    public GameObject zumaLaser;
    float nextFireTime;
    public static tk2dTextMesh _pointsText;
    /// <summary>
    /// play animation in the beginning of minigame for active level
    /// </summary>
    public HH_Animations[] StartLevelAnimation;
    public HH_Animations[] EndLevelAnimation;
    public GameObject SlowMotionEffect;
    public bool isGameFinished = false;

    //гун должен возвращаться в начальное положение в анимации установки уровня
    Quaternion _gun_rotation;
    /// <summary>
    /// Ordered from rear to front: CreateBall adds new pairs with AddFirst, so First is the latest
    /// spawned and Last the pair farthest along the path.
    /// </summary>
    public LinkedList<ZumaBallPair> balls = new LinkedList<ZumaBallPair>();
    public int OneBallsPairCost = 5;
    public AudioClip _Cluster_Destroy_3;
    public AudioClip _Cluster_Destroy_4;
    public AudioClip _Cluster_Destroy_5;
    public AudioClip Freeze_effect;
    public AudioClip Paths_end;
    public AudioClip Level_Complete;
    public AudioClip Ball_Swap_Color;
    public float SlowMotionTime = 4.0f;
    /// <summary>
    /// Lets the path-end sound play once per attempt; RestartLevel and EndZumaLevel rearm it.
    /// </summary>
    bool _fail_sound = true;
    int _points;
    /// <summary>
    /// Length of curve 0 and the distance between two samples; ball positions are measured in these
    /// units.
    /// </summary>
    internal float pathLen, pathStep;
    /// <summary>
    /// Last spawned color and how many times in a row it came; randomBallColor uses them to prevent
    /// three in a row.
    /// </summary>
    int lastColor = -1;
    int lastColorCount;
    public float fireDelay = 0.3f;
    public ZumaLevelInfo[] levels;
    public ZumaColorInfo[] colors;
    Transform _toDestroyParent;
    

    
    bool _slowMotion;
    /// <summary>
    /// One sampled point table per curve, indexed by distance divided by pathStep.
    /// </summary>
    internal Vector3[][] curvePoints = new Vector3[2][];

   
    int currentLevel = -1;
    

    ParticleSystem[] particleSystems;
    /// <summary>
    /// Number of pairs spawned this attempt; BallEndMotion pushes it past the level count to stop
    /// spawning.
    /// </summary>
    int counter = 0;

    //counter for number of virus items awaiting in the tail
    public int virusCounter = 0;
    int combo = 0;
    bool onLevelFailedFired = false;
    public tk2dButton _pauseBtn;



    Queue<GameObject> slowMoEffects = new Queue<GameObject>();
    /// <summary>
    /// start moving speed cached because in game movespeed is increased
    /// </summary>
    float startMoveSpeed;
    ZumaLaser lazerPointer;
    public float lazerAlphaLevel = 0.3f;

    /// <summary>
    /// scene is closing
    /// </summary>
    bool isQuit;
    bool inited;
    /// <summary>
    /// Half the collider radius of the first spawned pair, measured once; it sets the sideways
    /// offset of the extra neighbour rays.
    /// </summary>
    float ballSize;
    bool itWasPauseButton;
    public float SlowMotionEffectDisableDuration = 2f;
    /// <summary>
    /// Scratch list reused by each shot: the hit pair plus up to two distinct pairs found by the
    /// side rays.
    /// </summary>
    List<ZumaBallPair> maybeRaycastedBalls = new List<ZumaBallPair>();
    
    /// <summary>
    /// Set when slow motion is switched on and cleared at the start of each Update; while set, the
    /// slowMotion setter ignores all writes.
    /// </summary>
    bool slowMotionUsedInThisFrame;
    /// <summary>
    /// Carried from one MoveBalls call to the next: a gap closing backwards holds the rear pair
    /// still, and pairs flagged out of range are removed at the start of the next call.
    /// </summary>
    bool thereAreMovingBack;
    bool thereAreOutOfRange;

    bool zumaGameIsEnded = false;

    //PUBLIC METHODS

    public bool LoadNextLevel(int overridedLevelIndex = -1)
    {
        // -1 means advance by one; any other value jumps to that index. Past the last level the
        // method returns false and leaves currentLevel out of range, where currentLevelInfo falls
        // back to the last level.
        if (overridedLevelIndex == -1)
        {

            currentLevel++;
        }
        else
        {
            currentLevel = overridedLevelIndex;
        }

        if (currentLevel >= levels.Length)
        {
            return false;
        }

        gameObject.SetActive(true);
        PrepareCurrentLevel();
        return true;
    }

    public void RestartLevel()
    {
        _fail_sound = true;
        PrepareCurrentLevel();
        // Switches off the end-of-level effect that BallEndMotion turned on, then clears the
        // failure flag and restarts virus spawning.
        levels[currentLevel].levelEndEffect(false);
        onLevelFailedFired = false;
        ZumaVirusesController.instance.StartSpawn();
    }

    void PrepareCurrentLevel()
    {
        // LevelAnimation blocks shooting and spawning, and clearing inited stops Update and
        // FixedUpdate from moving anything until InitCurrentLevel finishes.
        zumaGameState = GameState.LevelAnimation;
        HH_PointsController.Instance.Reset();
        // Awake leaves the object inactive; it has to be active for the coroutines started later
        // in this flow.
        gameObject.SetActive(true);
        inited = false;
        ClearCurrentLevel();
        ShowTutorial();
    }

    #region tutorials

    void ShowTutorial()
    {
        tutorialShown = HH_ProfileController.Instance.CurrentProfile.GetMinigameTutorial(currentLevel);
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].active = i == currentLevel;
        }
        // If the profile has no record of this level's tutorial, only the tutorial screen is shown
        // and the level waits until TutorialShown is called; otherwise it continues at once.
        if (!tutorialShown)
        {
            HH_UIController.Instance.CurrentState = HH_UIScreenState.ZumaTutorial;
        }
        else
        {
            TutorialShown();
        }
    }

    public void TutorialShown()
    {
        tutorialShown = true;
        HH_ProfileController.Instance.CurrentProfile.SetMinigameTutorial(currentLevel, true);
        HH_UIController.Instance.CurrentState = HH_UIScreenState.Zuma_HUD;
        // The points label is looked up once under the UI's Zuma_HUD child and cached in a static
        // field.
        if (_pointsText == null)
        {
            var HUD_obj = HH_UIController.Instance.transform.Find("Zuma_HUD");
            if (HUD_obj != null)
            {
                _pointsText = HUD_obj.GetComponentInChildren<tk2dTextMesh>();
            }
        }


        StartCoroutine(ShowStartLevelAnimation());
    }

    IEnumerator ShowStartLevelAnimation()
    {
        // Animations are indexed by level, so the array needs a slot per level; a null slot goes
        // straight to InitCurrentLevel.
        if (StartLevelAnimation.Length > 0 && StartLevelAnimation[currentLevel])
        {
            StartLevelAnimation[currentLevel].Play(false, true);
            float endAnimationTime = StartLevelAnimation[currentLevel].GetTime();
            // WaitForSeconds uses scaled time, so the wait stretches if Time.timeScale is lowered.
            yield return new WaitForSeconds(endAnimationTime);
        }
        InitCurrentLevel();
    }
    #endregion

    //PROPERTIES

	public Transform shootPoint
	{
		get
		{
			return currentLevelInfo.shootPoint;
		}
	}

    public Transform gunRoot
    {
        get
        {
            return currentLevelInfo.gunRoot;
        }
    }

    public BezierCurve[] curves
    {
        get
        {
            return currentLevelInfo.curves;
        }
    }

    public int points
    {
        get
        {
            return _points;
        }
        set
        {
            _points = value;
        }
    }

	public int randomColor
	{
		get
		{
			// Integer Random.Range excludes the upper bound, so with 5 colors and ColorsCount 3
			// this yields 0, 1 or 2.
			return UnityEngine.Random.Range(0, Mathf.Min(colors.Length, currentLevelInfo.ColorsCount));
		}
	}

    int randomBallColor
    {
        get
        {
            int result;
            // Rerolls while the last color has already come twice in a row, so no color appears
            // three times running: after A, A the next roll must differ, and after A, B the count
            // resets to 1.
            do
            {
                result = randomColor;

            } while (lastColorCount > 1 && result == lastColor);
            if (result == lastColor)
            {
                lastColorCount++;
            }
            else
            {
                lastColorCount = 1;
            }
            lastColor = result;
            return result;
        }
    }

    public float _levelStartedAt { get; private set; }

    public Transform toDestroyParent
    {
        get
        {
            // Created on demand under this object; ClearCurrentLevel destroys it with everything
            // parented to it, and the next access creates a fresh one.
            if (_toDestroyParent == null)
            {
                _toDestroyParent = new GameObject("_toDestroyParent").transform;
                _toDestroyParent.parent = transform;
            }
            return _toDestroyParent;
        }
    }

    ZumaLevelInfo currentLevelInfo
    {
        get
        {
            // Null before any level is loaded, which makes Update and FixedUpdate return early; an
            // index past the end falls back to the last level.
            if (currentLevel < 0)
            {
                return null;
            }
            if (currentLevel >= levels.Length)
            {
                return levels[levels.Length - 1];
            }
            else
            {
                return levels[currentLevel];
            }
        }
    }
     

    public bool slowMotion
    {
        get
        {
            return _slowMotion;
        }
        set
        {
            // Once slow motion is switched on, any further write in the same frame, true or false,
            // is ignored until Update clears the flag.
            if (slowMotionUsedInThisFrame)
            {
                return;
            }

            if (value)
            {
                slowMotionUsedInThisFrame = true;
            }
            _slowMotion = value;
            if (_slowMotion)
            {
                if (SlowMotionEffect)
                {
                    
                    GameObject effect = Instantiate(SlowMotionEffect) as GameObject;
                    effect.SetActive(true);
                    slowMoEffects.Enqueue(effect);
                    HH_AudioController.Play(Freeze_effect);
                }
                // With an effect prefab set, each activation queues its own effect and schedules
                // its own DeactivateSlowMotion, and slow motion ends only when the queue is empty,
                // so overlapping activations keep it on until the last one expires.
                Invoke("DeactivateSlowMotion", SlowMotionTime);
            }
        }
    }

    void DeactivateSlowMotion()
    {
        DeactivateSlowMotionEffect();
        if (slowMoEffects.Count == 0)
        {
            slowMotion = false;
        }
    }

    void DeactivateSlowMotionEffect()
    {
        // Without an effect prefab nothing was queued.
        if (slowMoEffects.Count == 0)
        {
            return;
        }
        var effect = slowMoEffects.Dequeue();
        effect.SetActive(false);
        Destroy(effect);
    }

    //BEHAVIOUR AND SERVICE METHODS

    void Awake()
    {
        // Starts hidden with no level loaded; the object stays inactive until LoadNextLevel or
        // PrepareCurrentLevel activates it.
        instance = this;
        currentLevel = -1;


        //game object inactive при сбросе уровня его нужно делать pause
        gameObject.SetActive(false);
        
        if (_pauseBtn)
        {
            _pauseBtn.ButtonPressedEvent += OnPauseClick;
        }
        // Cached so ClearCurrentLevel can undo the failure speed-up.
        startMoveSpeed = moveSpeed;
        // One persistent laser used as the aiming pointer; Update instantiates a separate beam for
        // each shot.
        lazerPointer = (Instantiate(zumaLaser) as GameObject).GetComponent<ZumaLaser>();
        lazerPointer.SetPointerMode(lazerAlphaLevel);
        lazerPointer.Hide();
    }

    void UpdatePointsText()
    {
        //text-information about current level's score
        if (_pointsText != null)
        {
            _pointsText.text = HH_LocalizationController.Get("minigame_points") + " " + _points.ToString();
        }
    }
    void Start()
    {
        // Rest rotation the gun eases back to during level animations.
        _gun_rotation = gunRoot.transform.localRotation;
    }

    void OnApplicationQuit()
    {
        isQuit = true;
    }

    void OnDestroy()
    {
        // Restores the main camera's clear flags, except while the application is quitting.
        if (!isQuit)
        {
            GameObject.Find("MainCamera").GetComponent<tk2dCamera>().camera.clearFlags = CameraClearFlags.Color;
        }
        if (lazerPointer)
        {
            Destroy(lazerPointer.gameObject);
        }

        if (_pauseBtn)
        {
            _pauseBtn.ButtonPressedEvent -= OnPauseClick;
        }

        StopAllCoroutines();
        CancelInvoke();
        // Drains every queued effect so none outlive the controller; each call removes at most one
        // effect. The switch-off must not be blocked by an activation in this frame.
        slowMotionUsedInThisFrame = false;
        while (slowMotion)
        {
            DeactivateSlowMotion();
        }
    }

    void ClearCurrentLevel()
    {
        // Resets per-attempt state and removes every pair; it runs from PrepareCurrentLevel and
        // again from InitCurrentLevel, and moveSpeed returns to the cached start value after a
        // failure run-out.
        HH_GameController.Instance.AchievementPointsDropToZero();
        zumaGameIsEnded = false;
        onLevelFailedFired = false;
        moveSpeed = startMoveSpeed;
        counter = 0;
        virusCounter = 0;
        if (toDestroyParent != null)
        {
            // Destroying the container removes every object parented to it.
            Destroy(toDestroyParent.gameObject);
        }
        else
        {
            toDestroyParent.localPosition = Vector3.zero;
        }
        if (balls != null && balls.Count > 0)
        {
            foreach (var child in balls)
            {
                Destroy(child.gameObject);
            }
            balls.Clear();
        }

        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].active = i == currentLevel;
        }

        points = 0;
        // Start of the attempt in game time, exposed through _levelStartedAt.
        _levelStartedAt = HH_GameController.Instance.GameTime;
    }

    void InitCurrentLevel()
    {
        ClearCurrentLevel();

        for (int i = 0; i < curves.Length; i++)
        {
            BezierCurve curve = curves[i];
            curve.Init();
        }

        // Curve 0 is aligned to curve 1 before sampling; path length and step come from curve 0
        // alone.
        curves[0].Align(curves[1]);
        for (int i = 0; i < curves.Length; i++)
        {
            BezierCurve curve = curves[i];
            // With a curve length of 5000 and 500 samples, pathStep is 10 and samples sit at 0,
            // 10, up to 4990.
            curvePoints[i] = new Vector3[curvesSmoothness];
            if (i == 0)
            {
                pathLen = curve.Length;
                pathStep = pathLen / curvesSmoothness;
            }
            for (int j = 0; j < curvesSmoothness; j++)
            {
                if (i == 0)
                {
                    curvePoints[i][j] = curve.GetInterpolatedPoint(j * pathStep);
                }
                else
                {
                    // Other curves are sampled at the same distances with curve 0 passed as
                    // reference, so both tables share one index per distance.
                    curvePoints[i][j] = curve.GetInterpolatedPoint(j * pathStep, curves[0]);
                }
            }
        }

        inited = true;
        zumaGameState = GameState.Game;
    }

    public Vector3 Interpolate(float distance, int pathIndex)
    {
        // Picks the sample below the distance and lerps toward the next: with pathStep 10,
        // distance 123 gives sample 12 and a blend of 0.3 toward sample 13. From the last step on
        // (4990 with 500 samples) the final sample is returned.
        int sampleIndex = (int)(distance / pathStep);
        float inCurveDistance = distance % pathStep;
        float stepDelta = inCurveDistance / pathStep;
        if (sampleIndex + 1 >= curvePoints[pathIndex].Length)
        {
            return curvePoints[pathIndex][curvePoints[pathIndex].Length - 1];
        }

        return Vector3.Lerp(curvePoints[pathIndex][sampleIndex], curvePoints[pathIndex][sampleIndex + 1], stepDelta);
    }

    ZumaBallPair CreateBall()
    {
        int type = randomBallColor;
        GameObject bpair = (GameObject)Instantiate(zumaBallsPairPrefab);
        ZumaBallPair zb = bpair.GetComponent<ZumaBallPair>();
        zb.linkedListItem = new LinkedListNode<ZumaBallPair>(zb);
        // The level decides for each spawned pair whether it carries slow motion.
        zb.isSlowMotion = currentLevelInfo.IsNextSlowMo();
        zb.Type = type;
        // AddFirst puts the new pair at the rear of the line.
        balls.AddFirst(zb.linkedListItem);
        if (ballSize == 0f)
        {
            ballSize = zb.GetComponentInChildren<SphereCollider>().radius/2f;
        }
        return zb;
    }

    void FixedUpdate()
    {
        // Unless the level has ended and paused, escape is allowed in every state but
        // LevelAnimation.
        if (!zumaGameIsEnded || zumaGameState != GameState.Pause)
        {
            HH_UIController.Instance.EscapeAllowed = zumaGameState != GameState.LevelAnimation;
        }
        if (zumaGameState == GameState.Pause)
        {
            return;
        }

        if (!inited)
        {
            return;
        }
        if (currentLevelInfo == null)
        {
            return;
        }

        // Once all pairs are spawned, one or two remaining pairs can never form a chain above two,
        // so the rear pair's chain is force-destroyed.
        if (counter >= currentLevelInfo.Count)
        {
            if (balls.Count < 3 && balls.Count > 0 && zumaGameState == GameState.Game)
            {
                TestBall(balls.First.Value, true);
            }
            return;
        }

        LinkedListNode<ZumaBallPair> firstListItem = balls.First;
        // && binds tighter than ||, so an empty list spawns in any state; otherwise the rear pair
        // must have moved minBallDistance and the level must not be animating.
        if (firstListItem == null || firstListItem.Value.position >= minBallDistance && zumaGameState != GameState.LevelAnimation)
        {
            // A pair spawned while the rear one is still within 1.5 × minBallDistance (90 with 60)
            // joins it as a cluster; otherwise it starts with a gap.
            bool clusterCreating = firstListItem != null && (firstListItem.Value.position <= minBallDistance * 1.5f);
            ZumaBallPair newPair = CreateBall();
            newPair.attachedToNext = clusterCreating;
            newPair.transform.parent = transform;
            counter++;
        }
    }


    
    void OnApplicationFocus(bool focusStatus)
    {
        // Losing focus during play opens the pause menu.
        if (!focusStatus && zumaGameState == GameState.Game)
        {
            OnPauseClick(null);
        }
    }

    void OnPauseClick(tk2dButton button)
    {
        HH_PauseController.Instance.PauseGame();
    }


    void Update()
    {
        if (zumaGameState == GameState.LevelAnimation && Time.timeScale > 0 && gunRoot)
        {
            gunRoot.transform.localRotation = Quaternion.Lerp(gunRoot.transform.localRotation, _gun_rotation, 5 * Time.deltaTime);
        }
        UpdatePointsText();
        // Reset every frame so slow motion can be switched on once per frame.
        slowMotionUsedInThisFrame = false;
        // The pointer laser is hidden each frame and redrawn below only when aiming is allowed.
        lazerPointer.Hide();
        // Below a time scale of 0.2 the board neither moves nor takes input.
        if (Time.timeScale < 0.2f)
        {
            return;
        }
        if (zumaGameState == GameState.Pause)
        {
            return;
        }

        if (!inited)
        {
            return;
        }

        if (currentLevelInfo == null)
        {
            return;
        }

        MoveBalls();
        bool touched = false;
        var mousePos = GetMouse(ref touched);
        var aimDirection = (Vector2)mousePos - (Vector2)gunRoot.position;
        // Compares squared distances to avoid a square root: with lensRadius 700 a tap counts only
        // within 490000 squared units of lensCenter.
        if (((Vector2)mousePos - lensCenter).sqrMagnitude >= lensRadius*lensRadius)
        {
            touched = false;
        }
        if (Time.realtimeSinceStartup > nextFireTime && zumaGameState == GameState.Game)
        {
            // While ZumaLaser.lazersCount is above zero, the gun keeps its heading except on a
            // tap.
            if (ZumaLaser.lazersCount <= 0 || touched)
            {
                Vector3 direction = mousePos - gunRoot.position;
                // Subtracting 90° makes zero rotation aim along +Y: a pointer straight above the
                // gun gives atan2 of 90° and rotation 0.
                gunRoot.eulerAngles = new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90);
            }
        }

        RaycastHit hitInfo;
        var raycastResult = RaycastResult(aimDirection, out hitInfo);
        bool hitResult = raycastResult != null;
        // A miss ends the laser 1500 units along the aim direction.
        Vector3 laserEndpoint = hitResult ? hitInfo.point : (shootPoint.position + (Vector3)aimDirection.normalized * 1500);

        if (ZumaLaser.lazersCount <= 0 && Time.realtimeSinceStartup > nextFireTime && zumaGameState == GameState.Game)
        {
            // Laser ends are offset 300 along -Z from the gun and hit point.
            lazerPointer.Draw(ZumaGunSwitcher.instance.currentType, shootPoint.position + Vector3.back * 300, laserEndpoint + Vector3.back * 300);
        }
        // A tap fires even when nothing is hit; the beam still spawns and the gun colors still
        // rotate.
        if (touched && Time.realtimeSinceStartup > nextFireTime && zumaGameState != GameState.LevelAnimation)
        {
            if (raycastResult != null)
            {
                ZumaBallPair readyBall = raycastResult as ZumaBallPair;
                if (readyBall != null)
                {
                    // Two side rays may find a better target; the chosen pair takes the gun color
                    // and is tested for a match.
                    RaycastNeighbours(laserEndpoint - shootPoint.position, readyBall);
                    readyBall = ChooseNeighbours();
                    readyBall.OnRaycast(ZumaGunSwitcher.instance.currentType);
                    TestBall(readyBall);
                }
                else
                {    
                    raycastResult.OnRaycast(ZumaGunSwitcher.instance.currentType);
                }

                
            }

            var laserBeam = (Instantiate(zumaLaser) as GameObject).GetComponent<ZumaLaser>();
            laserBeam.Init(ZumaGunSwitcher.instance.currentType, shootPoint.position + Vector3.back * 300, laserEndpoint + Vector3.back * 300);

            ZumaGunSwitcher.instance.Switch();
            // Cooldown runs on real time, so fireDelay is unaffected by Time.timeScale.
            nextFireTime = Time.realtimeSinceStartup + fireDelay;
        }
    }

    Vector3 GetMouse(ref bool touched)
    {
        // A touch beginning this frame or a left click this frame counts as a tap; the position is
        // read from Input.mousePosition either way.
        for (int touchIndex = 0; touchIndex < Input.touches.Length; touchIndex++)
        {
            var touch = Input.touches[touchIndex];
            if (touch.phase == TouchPhase.Began)
            {
                touched = true;
                break;
            }
        }
        if (!touched && Input.GetMouseButtonDown(0))
        {
            touched = true;
        }

        // The ray origin is used as the pointer's world position.
        return cam.ScreenPointToRay(Input.mousePosition).origin;
    }

    void RaycastNeighbours(Vector3 direction, ZumaBallPair pair)
    {
        maybeRaycastedBalls.Clear();
        maybeRaycastedBalls.Add(pair);

        RaycastHit hitInfo;

        // (-y, x) is the direction turned 90°, scaled to ballSize, so the two extra rays run
        // parallel on either side of the aim line.
        Vector3 neighbourDirectionOffset = new Vector3(-direction.y, direction.x, 0);
        neighbourDirectionOffset.Normalize();
        neighbourDirectionOffset *= ballSize;
        AddNeighbour(RaycastResult(direction + neighbourDirectionOffset, out hitInfo) as ZumaBallPair);
        AddNeighbour(RaycastResult(direction - neighbourDirectionOffset, out hitInfo) as ZumaBallPair);
    }

    void AddNeighbour(ZumaBallPair neighbour)
    {
        // Skips misses and pairs already collected, so the list holds at most three distinct
        // pairs.
        if (neighbour && !maybeRaycastedBalls.Contains(neighbour))
        {
            maybeRaycastedBalls.Add(neighbour);
        }
    }

    ZumaBallPair ChooseNeighbours()
    {
        if (maybeRaycastedBalls.Count < 1)
        {
            return null;
        }
        if (maybeRaycastedBalls.Count == 1)
        {
            return maybeRaycastedBalls[0];
        }

        // Each candidate takes the gun color on trial, is scored by the chain it would form, then
        // gets its Type back; the strictly highest score wins and ties keep the earlier candidate.
        // With cost 5, a trial chain of 4 scores 10 and beats a chain of 2 scoring 2.
        float points, maxPoints = 0;
        int savedType;
        
        ZumaBallPair result = maybeRaycastedBalls[0];
        foreach (ZumaBallPair neighbour in maybeRaycastedBalls)
        {
            savedType = neighbour.Type;
            neighbour.OnRaycast(ZumaGunSwitcher.instance.currentType);
            points = GetPoints(GetChain(neighbour.linkedListItem).Count, 0);
            if (points > maxPoints)
            {
                maxPoints = points;
                result = neighbour;
            }
            neighbour.Type = savedType;
        }

        return result;
    }
    
    ZumaRaycastable RaycastResult(Vector3 direction, out RaycastHit hitInfo)
    {
        Ray ray = new Ray(shootPoint.position, direction);
        ZumaRaycastable raycastable = null;
        if (Physics.Raycast(ray, out hitInfo))
        {
            // Accepts a ZumaRaycastable on the hit collider or a parent; null when nothing is hit
            // or the hit carries none.
            raycastable = hitInfo.collider.GetComponentInParent<ZumaRaycastable>();
            if (raycastable == null)
            {
                raycastable = hitInfo.collider.GetComponent<ZumaRaycastable>();
            }
        }

        return raycastable;
    }

	void MoveBalls()
	{
        LinkedListNode<ZumaBallPair> listItem = balls.First;
        // Only the rear pair is advanced; pairs ahead follow through the cluster spacing below.
        float moveStep = moveSpeed * Time.deltaTime;
        // An empty list or slow motion freezes the line, and a gap that closed backwards in the
        // last call holds the rear pair still.
        if (listItem != null && !slowMotion)
        {
            if (!thereAreMovingBack)
            {
                listItem.Value.position += moveStep;
            }
        }
        else
        {
            return;
        }

        // Flags set in the previous call are acted on now, then recomputed for this frame.
        if (thereAreOutOfRange)
        {
            RemoveBallsWhenLevelEnded();
        }
        thereAreOutOfRange = false;
        thereAreMovingBack = false;
        if (listItem.Value.position >= pathLen)
        {
            thereAreOutOfRange = true;
            listItem.Value.destroyNextStep = true;
        }
        while (listItem.Next != null)
        {
            ZumaBallPair prev = listItem.Value;
            listItem = listItem.Next;
            // An unattached pair whose gap shrinks to minBallDistance latches on; if both share a
            // color, the joined pair is tested for a match at once.
            if (!prev.attachedToNext)
            {
                if (listItem.Value.position - prev.position <= minBallDistance)
                {
                    //positioning into cluster
                    prev.attachedToNext = true;
                    if (prev.Type == listItem.Value.Type)
                    {
                        TestBall(listItem.Value);
                    }
                }
            }
            // Attached pairs are placed exactly minBallDistance apart, so a cluster moves with the
            // pair behind it.
            if (prev.attachedToNext)
            {
                //LEGO cluster !!!!
                listItem.Value.position = prev.position + minBallDistance;
            }
            else
            {
                // A gap with the same color on both sides closes backwards at twice the forward
                // speed: with moveSpeed 75 and a 0.02 s frame, the front part moves back 3 units
                // per frame.
                if (prev.Type == listItem.Value.Type)
                {
                    listItem.Value.position -= moveStep * 2;
                    thereAreMovingBack = true;
                }
            }

            // Pairs after the rear one get one step of slack past the path end before being
            // flagged.
            if (listItem.Value.position >= pathLen + moveStep)
            {
                thereAreOutOfRange = true;
                listItem.Value.destroyNextStep = true;
            }
        }

        // After the loop listItem is the front pair, checked against the plain path length until
        // failure is recorded.
        if (!onLevelFailedFired && listItem.Value.position >= pathLen)
        {
            thereAreOutOfRange = true;
            listItem.Value.destroyNextStep = true;
        }
	}

    void RemoveBallsWhenLevelEnded()
    {
        if (_fail_sound && thereAreOutOfRange)
        {
            HH_AudioController.Play(Paths_end);
            _fail_sound = false;
        }
        // Records failure, which CheckForGameEnd and the front-pair check in MoveBalls read.
        onLevelFailedFired = true;
        if (moveSpeed < onEndSpeedLimiter)
        {
            moveSpeed *= moveSpeedEndMultiplier;
        }
        // Walks from the front pair backwards removing flagged pairs until the first unflagged
        // one; previous is saved first because removal unlinks the node.
        for (LinkedListNode<ZumaBallPair> item = balls.Last, previous; item != null; item = previous)
        {
            previous = item.Previous;
            if (item.Value.destroyNextStep)
            {

                BallEndMotion(item.Value);
            }
            else
            {
                break;
            }
        }
    }

    public void BallEndMotion(ZumaBallPair zumaBall)
    {
        // Pushing counter past the level count stops spawning, and LevelAnimation blocks further
        // shots.
        counter = currentLevelInfo.Count+1;
        zumaGameState = GameState.LevelAnimation;
        levels[currentLevel].levelEndEffect(true);
        if (balls != null && balls.Count > 0)
        {
            balls.Remove(zumaBall.linkedListItem);

        }
        Destroy(zumaBall.gameObject);
    }

    void DestroyChain(List<ZumaBallPair> chain)
    {
        LinkedListNode<ZumaBallPair> start = chain[0].linkedListItem;
        LinkedListNode<ZumaBallPair> end = chain[chain.Count - 1].linkedListItem;

        // When the pairs on both sides share a color and the chain was attached to the pair in
        // front, that front pair is marked as moving backward.
        if (start.Previous != null && end.Next != null)
        {
            if (start.Previous.Value.Type == end.Next.Value.Type && end.Value.attachedToNext)
            {
                end.Next.Value.movingDirection = ZumaBallPair.MovingDirection.Backward;
            }
        }

        if (start.Previous != null)
        {
            // Detaching the pair behind opens the gap that MoveBalls closes backwards when colors
            // match.
            start.Previous.Value.attachedToNext = false;
        }
        bool backwardsTouch = false;
        foreach (var ball in chain)
        {
			if (ball.movingDirection == ZumaBallPair.MovingDirection.Backward) 
			{
                backwardsTouch = true;
			}

            balls.Remove(ball.linkedListItem);
            ball.DestroyInChain();
        }
        // Removing a pair marked as moving backward counts as a combo; any other chain resets it.
        if (backwardsTouch)
        {
            combo++;
        }
        else
        {
            combo = 0;
        }

        // With cost 5, five pairs at combo 1 score (5 − 2) × 5 × 2 = 30.
        int chainPoints = GetPoints(chain.Count, combo);

        pointsToDisplay(chainPoints,chain[chain.Count-1].CurrBalls.firstBall.transform);

        points += chainPoints;

    }

    int GetPoints(int chainElements, int combo)
    {
        int chainPoints;

        // Chains of up to two pairs score a flat 2; longer ones earn OneBallsPairCost per pair
        // beyond two, multiplied by combo + 1.
        if (chainElements > 2)
        {
            chainPoints = (chainElements - 2) * OneBallsPairCost * (combo + 1);
        }
        else
        {
            chainPoints = 2;
        }

        return chainPoints;
    }

    List<ZumaBallPair> GetChain(LinkedListNode<ZumaBallPair> item)
    {
        List<ZumaBallPair> chain = new List<ZumaBallPair>();
        int type = item.Value.Type;
        LinkedListNode<ZumaBallPair> start = item;
        // Walks back while the previous pair has the same color and is attached to this one, then
        // collects forward under the same rule, so the result runs rear to front. Colors R, R, G
        // with the first R attached give a chain of two from either R.
        for (; start.Previous != null && start.Previous.Value.Type == type && start.Previous.Value.attachedToNext; start = start.Previous)
        {
        }
        chain.Add(start.Value);
        start = start.Next;
        for (; start != null && 
            start.Value.Type == type && start.Previous.Value.attachedToNext; start = start.Next)
        {
            chain.Add(start.Value);
        }
        return chain;
    }

    public void TestBall(ZumaBallPair zumaBall, bool toDestroy = false)
    {
        var chain = GetChain(zumaBall.linkedListItem);
        // toDestroy removes the chain whatever its length.
        if (chain.Count > 2 || toDestroy)
        {
            DestroyChain(chain);
            
        }


        // Sound depends on chain length; chains below three play none.
        if (chain.Count == 3)
        {
            HH_AudioController.Play(_Cluster_Destroy_3);
        }
        if (chain.Count == 4)
        {
            HH_AudioController.Play(_Cluster_Destroy_4);
        }
        if (chain.Count >= 5)
        {
            HH_AudioController.Play(_Cluster_Destroy_5);
        }


        

    }

    public void CheckForGameEnd()
    {

        // EndZumaLevel sets zumaGameIsEnded, so it starts at most once per attempt.
        if (zumaGameIsEnded)
        {
            return;
        }
        // Ends only when spawning is complete and no pair remains; the failure flag picks the
        // outcome.
        if (counter >= currentLevelInfo.Count && balls.Count == 0 && !onLevelFailedFired)
        {
            StartCoroutine(EndZumaLevel(true));
        }
        if (counter >= currentLevelInfo.Count && balls.Count == 0 && onLevelFailedFired)
        {
            StartCoroutine(EndZumaLevel(false));
        }
    }


    IEnumerator EndZumaLevel(bool passed)
    {

        zumaGameIsEnded = true;
        _fail_sound = true;
        thereAreOutOfRange = false;

        zumaGameState = GameState.LevelAnimation;

        if (EndLevelAnimation.Length > 0 && EndLevelAnimation[currentLevel])
        {
            levels[currentLevel].levelEndEffect(false);
            EndLevelAnimation[currentLevel].Play(false, true);
            float duration = EndLevelAnimation[currentLevel].GetTime();
            HH_AudioController.Play(Level_Complete);
            // The end animation is waited out with HH_Utils.WaitForRealTime rather than scaled
            // time.
            yield return StartCoroutine(HH_Utils.WaitForRealTime(duration));
        }

        //игра по сути закончена: нельзя по ней кликать
        zumaGameState = GameState.Pause;




        // Result events fire only after the end animation, with the board already paused.
        if (passed)
        {
            if (OnLevelPassed != null)
            {
                OnLevelPassed.Invoke();
            }
        }
        else
        {
            if (OnLevelFailed != null)
            {
                OnLevelFailed.Invoke();
            }
        }



        
    }



    public void pointsToDisplay(int points, Transform source = null)
    {
        GameObject comboPointsObj = (GameObject)Instantiate(comboPointsPrefab);
        // Placed at the source's x and y with z fixed at -800, and shown scaled 6×.
        comboPointsObj.transform.position = new Vector3(source.position.x,source.position.y,-800f);
        comboPointsObj.GetComponentInChildren<tk2dTextMesh>().text = "+" + points;
        comboPointsObj.transform.localScale = new Vector3(6, 6, 1);


    }
}
