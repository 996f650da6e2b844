/*
 * Runs one upgrade button. Awake loads each level's costs and effects from an XML config and reads
 * the saved level from the profile. It then applies every level up to that one and shows that
 * level's objects. Pressing the button opens an animated popup that previews the next level's
 * effects, and closing it undoes the preview and animates back. The static isAnimation flag and
 * openedWindow count are shared by all instances, so popups animate one at a time and a second
 * popup will not open while one is open. Buying charges the cost, raises and saves the level, and
 * updates achievements; at the top level a max-level badge is animated in instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

[RequireComponent(typeof(tk2dButton))]
public class HH_UIUpgrade : MonoBehaviour
{
	public HH_UIUpgrade PrerequisiteUpgrade;

	public HH_UpgradeLevel[] UpgradeLevels;

	/// <summary>
	/// Zero-based index into UpgradeLevels; the top reachable level is maxLevel - 1.
	/// </summary>
	private int currentLevel = 0;
	public bool iSUnique = false;

	public GameObject UpgradePopUp;
	public GameObject MaxLevelPopUp;
	public GameObject MaxLevelButton;

	public tk2dButton BuyButton;
	public tk2dButton CLoseButton;
	public tk2dButton littleCloseButton;

	public string ConfigFilePath;

	public int ID;

	public tk2dTextMesh[] priceLabels;

	public bool isLeft = true;//use only for maxLevelButton

	/// <summary>
	/// A count, not an index: with 4 entries the levels run 0 to 3, and 3 is treated as maxed.
	/// </summary>
	private int maxLevel
	{
		get{ return UpgradeLevels.Length; }
	}

	private tk2dButton button;

	/// <summary>
	/// True while the next level's effects are applied only as a preview, so ReversePreviewUpgrade
	/// undoes them once and then does nothing.
	/// </summary>
	private bool previewUpgrade = false;

	public System.Action OnUpgrade;

	private bool inited = false;
	private void Awake()
	{
		// A dependent upgrade also calls Awake directly (see the prerequisite branch), so this
		// guard stops double event subscription and reloading.
		if (inited) 
			return;

		if(PrerequisiteUpgrade)
		{
			// The prerequisite is activated and initialised before this upgrade sets itself up.
			PrerequisiteUpgrade.gameObject.SetActive(true);
			PrerequisiteUpgrade.Awake();
		}

		button = GetComponent<tk2dButton>();

		button.ButtonPressedEvent += OnButtonPressed;

		BuyButton.ButtonPressedEvent += OnBuyButtonPressed;
		// Buy is subscribed to both handlers, so a purchase also closes the popup; the buy handler
		// is added first, so it runs first.
		BuyButton.ButtonPressedEvent += OnCloseButtonPressed;
		CLoseButton.ButtonPressedEvent += OnCloseButtonPressed;
		if (littleCloseButton)
		{
			littleCloseButton.ButtonPressedEvent += OnCloseButtonPressed;
		}

		// Config fills costs and effects and the profile then sets the level; both must finish
		// before ApplyUpgrade(-1) applies levels 0 through the saved one.
		LoadFromConfig();
		LoadFromProfile();

		ApplyUpgrade(-1);
		SetLevelSpecificGOs();
		UpdateButtons();
		
		inited = true;
	}

	private Vector3 startMPos;

	private Vector3 endMPos;

	private Vector3 startBackScale;

	private Vector3 endBackScale;

	private Vector3 startBackPos;

	private Vector3 endBackPos;

	private Vector3 startCoinPos;

	private Vector3 endCoinPos;

	private Vector3 startTextPos;

	private Vector3 endTextPos;

	private Transform popUpBackground;

	private Transform Coin;

	private Transform TextUpgrade;

	void Start()
	{
		// The search includes inactive children. Label, coin and text start points are stored as
		// local positions. The popup targets are stored as world positions, converted to local
		// space below, and their placeholder objects are hidden.
		foreach(Transform t in gameObject.GetComponentsInChildren<Transform>(true))
		{
			switch(t.name)
			{
			case("Label_M"):
				labelM = t.gameObject.GetComponent<tk2dSlicedSprite>();
				startMScale = labelM.dimensions;
				startMPos = t.localPosition;
				break;
			case("Label_PopUp_M"):
				endMScale = t.gameObject.GetComponent<tk2dSlicedSprite>().dimensions;
				endMPos = t.position;
				t.gameObject.SetActive(false);
				break;
			case("PopUp_Background"):
				popUpBackground = t;
				endBackScale = t.localScale;
				endBackPos = t.position;
				// Reparenting keeps the background under this upgrade so it is hidden and shown
				// with it.
				popUpBackground.parent = transform;
				break;
			case("Coins"):
				Coin = t;
				startCoinPos = Coin.localPosition;
				break;
			case("Coins_L"):
			case("Coins_R"):
				endCoinPos = t.position;
				t.gameObject.SetActive(false);
				break;
			case("txt_upgrade1"):
				TextUpgrade = t;
				startTextPos = t.localPosition;
				break;
			case("txt_head_L"):
			case("txt_head_R"):
				// The side is decided by which header placeholder exists in the hierarchy.
				isLeft = t.name == "txt_head_L";
				endTextPos = t.position;
				t.gameObject.SetActive(false);
				break;
			}
		}

		// Targets are converted into the parents' space so ScaleLabel can lerp localPosition from
		// start to end.
		endMPos = AbsoluteToLocal(endMPos, labelM.transform.parent);
		endCoinPos = AbsoluteToLocal(endCoinPos, Coin.parent);
		endTextPos = AbsoluteToLocal(endTextPos, TextUpgrade.parent);

		// The background starts flat (y scale 0) at the label's height and grows to its full scale
		// and position.
		startBackScale = new Vector3(1f, 0f, 1f);
		startBackPos = new Vector3(endBackPos.x, labelM.transform.position.y, endBackPos.z);
		popUpBackground.gameObject.SetActive(false);
	}

	private Vector3 AbsoluteToLocal(Vector3 absolute, Transform parentToLocal)
	{
		// Subtracts the parent position then divides by its world scale, ignoring rotation; e.g.
		// point (4,2,0), parent at (1,1,0) with scale (2,2,1) gives (1.5,0.5,0).
		Vector3 scale = parentToLocal.lossyScale;
		return Vector3.Scale(absolute - parentToLocal.position, new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z));
	}

	private void OnDestroy()
	{
		if(BuyButton)
		{
			BuyButton.ButtonPressedEvent -= OnCloseButtonPressed;
			BuyButton.ButtonPressedEvent -= OnBuyButtonPressed;
		}

		if(button)
		{
			button.ButtonPressedEvent -= OnButtonPressed;
		}

		if(CLoseButton)
		{
			CLoseButton.ButtonPressedEvent -= OnCloseButtonPressed;
		}

		if (littleCloseButton)
		{
			littleCloseButton.ButtonPressedEvent -= OnCloseButtonPressed;
		}

		isAnimation = false;
		openedWindow = 0;
		if (HH_UpgradeController.Instance)
		{
			HH_UpgradeController.Instance.ClearNotMaxList();
		}
		StopAllCoroutines();
	}

	private void OnDisable()
	{
		ReversePreviewUpgrade();
	}

	private delegate void ScaleFunc(float param);

	private tk2dSlicedSprite labelM;

	private Vector2 startMScale;

	private Vector2 endMScale;

	/// <summary>
	/// param 0 is the closed layout and 1 is the popup layout; ScaleBackground uses the same range.
	/// </summary>
	private void ScaleLabel(float param)
	{
		labelM.dimensions = Vector2.Lerp(startMScale, endMScale, param);
		labelM.transform.localPosition = Vector3.Lerp(startMPos, endMPos, param);
		TextUpgrade.localPosition = Vector3.Lerp(startTextPos, endTextPos, param);
		Coin.localPosition = Vector3.Lerp(startCoinPos, endCoinPos, param);
	}

	private void ScaleBackground(float param)
	{
		popUpBackground.localScale = Vector3.Lerp(startBackScale, endBackScale, param);
		popUpBackground.position = Vector3.Lerp(startBackPos, endBackPos, param);
	}

	/// <summary>
	/// Feeds elapsed/time to scale each frame, or 1 minus that when closing, then sets exactly 1 or
	/// 0. With time 0.2, after 0.05 s opening passes 0.25 and closing passes 0.75. If time is 0 or
	/// less, only the final value is applied.
	/// </summary>
	private IEnumerator AnimateScale(bool toOpen, float time, ScaleFunc scale)
	{
		float currentTime = 0f;
		while(currentTime < time)
		{
			if (toOpen)
			{
				scale(Mathf.Clamp01(currentTime / time));
			}
			else
			{
				scale(1 - Mathf.Clamp01(currentTime / time));
			}
			yield return null;
			currentTime += Time.deltaTime;
		}

		scale(toOpen ? 1 : 0);
	}

	private void OnButtonPressed(tk2dButton source)
	{
		StartCoroutine(OpenPopUp());
	}

	private bool opened = false;

	private static bool isAnimation = false;

	private static int openedWindow = 0;

	private bool openPopUpRunning = false;

	private IEnumerator OpenPopUp()
	{
		yield return null;

		while(isAnimation)
		{
			yield return null;
		}

		// Another popup is already open, so this request is dropped rather than queued.
		if(openedWindow > 0)
		{
			yield break;
		}

		isAnimation = true;
		// With 4 levels and currentLevel 3, this is false, and the max-level objects are shown
		// instead of the popup.
		bool canUpgrade = currentLevel < maxLevel - 1;
		openPopUpRunning = true;
		if(canUpgrade)
		{
			// Only a real opening counts; ClosePopUp decrements this after its close animation.
			openedWindow ++;
			HH_AudioController.Play("upgrade_tab_open");

			float timeToOpen = HH_Constants.UpgradeLabelOpenTime / 2f;
			yield return StartCoroutine(AnimateScale(true, timeToOpen, ScaleLabel));
			popUpBackground.gameObject.SetActive(true);
			yield return StartCoroutine(AnimateScale(true, timeToOpen, ScaleBackground));
			
			opened = true;
		}
		else
		{
			HH_AudioController.Play("unactive_button");
		}

		UpgradePopUp.SetActive(canUpgrade);

		MaxLevelButtonSetActive(!canUpgrade);
		if(MaxLevelPopUp)
		{
			MaxLevelPopUp.SetActive(!canUpgrade);
		}

		if(canUpgrade)
		{
			// The preview applies levels 0 through currentLevel + 1, and previewUpgrade records
			// that it must be reversed.
			ApplyUpgrade(currentLevel + 1);
			previewUpgrade = true;
		}

		openPopUpRunning = false;
		isAnimation = false;
		// The tab's collider is disabled so it cannot be pressed again while open; ClosePopUp
		// re-enables it after closing an opened popup.
		gameObject.GetComponent<Collider>().enabled = false;
	}

	private void OnCloseButtonPressed(tk2dButton source)
	{
		// Close requests made during the open animation are ignored.
		if(openPopUpRunning)
			return;

		// Unity cannot start a coroutine on an inactive object.
		if(gameObject.activeInHierarchy)
			StartCoroutine(ClosePopUp());
	}

	private bool closeButtonPressed = false;

	private IEnumerator ClosePopUp()
	{
		// Nothing to close unless an open animation completed.
		if(!opened)
		{
			yield break;
		}

		while(isAnimation)
		{
			yield return null;
		}
		isAnimation = true;
		UpgradePopUp.SetActive(false);
		// The preview is undone before animating, so the effects return to the owned level at
		// once.
		ReversePreviewUpgrade();

		if(opened)
		{
			HH_AudioController.Play("upgrade_tab_close");
			float timeToClose = HH_Constants.UpgradeLabelCloseTime / 2f;
			// Closing runs in reverse order to opening: first the background, then the label.
			yield return StartCoroutine(AnimateScale(false, timeToClose, ScaleBackground));

			popUpBackground.gameObject.SetActive(false);
			yield return StartCoroutine(AnimateScale(false, timeToClose, ScaleLabel));
			openedWindow --;
		}
		opened = false;
		isAnimation = false;
		gameObject.GetComponent<Collider>().enabled = true;
	}

	private void ReversePreviewUpgrade()
	{
		if(!previewUpgrade) 
			return;

		// Runs two passes, from currentLevel + 1 down to currentLevel. For example, with
		// currentLevel 1 it applies level 2 with true and then level 1 with false, the same flag
		// rule ApplyUpgrade uses for earlier levels and the target level.
		for(int currentUpgrade = currentLevel + 1; currentUpgrade > currentLevel - 1; currentUpgrade --)
		{
			if(UpgradeLevels[currentUpgrade].UpgradeEffects.Length > 0)
			{
				HH_UpgradeController.Instance.ApplyUpgrades(UpgradeLevels[currentUpgrade], 
				                                            currentUpgrade, currentUpgrade != currentLevel, this);
			}
		}

		previewUpgrade = false;
	}

	void UpdateButtons()
	{
		if(priceLabels.Length > 0)
		{
			foreach(tk2dTextMesh txt in priceLabels)
			{
				// Each label shows the price of moving from the current level to the next.
				txt.text = UpgradeLevels[currentLevel].UpgradeToNextLevelCost.ToString();
			}
		}
		MaxLevelButtonSetActive(currentLevel == maxLevel - 1);
	}

	private bool maxLevelButtonAnimated = false;
	void MaxLevelButtonSetActive(bool active)
	{
		if(!MaxLevelButton)
			return;

		MaxLevelButton.SetActive(active);

		// Hiding the badge always happens, but the badge animation only runs after initialisation,
		// so the call from Awake only toggles it.
		if (!active)
			return;
		if (!inited)
			return;

		// Every child of this button is hidden, leaving only the badge visible.
		for(int i = 0; i < transform.childCount; i++){
			transform.GetChild(i).gameObject.SetActive(false);
		}
		// A new anchor is placed beside the badge under the same parent, offset left or right;
		// reparenting the badge makes it swing around that point.
		Transform rotationAnchor = new GameObject().transform;
		rotationAnchor.parent = transform.parent;
		rotationAnchor.position = MaxLevelButton.transform.position + (isLeft ? HH_Constants.UpgradeMaxLevelLeftAnchor : HH_Constants.UpgradeMaxLevelRightAnchor);

		MaxLevelButton.transform.parent = rotationAnchor;
		MaxLevelButton.GetComponent<Collider>().enabled = false;

		StartCoroutine(maxLabelAnimation(rotationAnchor));
	}

	IEnumerator maxLabelAnimation(Transform rotationAnchor)
	{
		// The guard keeps the badge animation to once per instance.
		if (maxLevelButtonAnimated)
			yield break;
		maxLevelButtonAnimated = true;
		Quaternion endRotation = rotationAnchor.localRotation;
		Vector3 endScale = rotationAnchor.localScale;
		Color labelColor = MaxLevelButton.GetComponentInChildren<tk2dSprite>().color;
		tk2dBaseSprite[] sprites = MaxLevelButton.GetComponentsInChildren<tk2dBaseSprite>();

		// The start rotation is offset by the angle, mirrored for the right side. With an angle of
		// 30, the left badge starts at +30 degrees and the right at -30, and both ease back to the
		// rest rotation.
		Quaternion startRotation = Quaternion.Euler(endRotation.eulerAngles + new Vector3(0, 0, HH_Constants.UpgradeMaxLevelLeftRotationAngle * (isLeft ? 1 : -1)));		
		float time = HH_Constants.UpgradeMaxLevelLeftRotationTime;
		// Over the set time the anchor lerps its rotation, its scale from the multiplier up to 1,
		// and the sprites' alpha from 0 to 1. Exact final values are then set after the loop.
		for(float i = 0; i < time; i += Time.deltaTime)
		{
			rotationAnchor.localRotation = Quaternion.Lerp(startRotation, endRotation, i / time);
			rotationAnchor.localScale = Mathf.Lerp(HH_Constants.UpgradeMaxLevelLeftScaleMultiplier, 1f, i / time) * endScale;
			labelColor.a = i / time;
			for(int j = 0; j < sprites.Length; j++)
			{
				sprites[j].color = labelColor;
			}
			yield return null;
		}
		labelColor.a = 1f;
		for(int j = 0; j < sprites.Length; j++)
		{
			sprites[j].color = labelColor;
		}
		rotationAnchor.localRotation = endRotation;
		rotationAnchor.localScale = endScale;
	}

	private void SetLevelSpecificGOs()
	{
		for(int i = 0; i < UpgradeLevels.Length; i ++)
		{
			// Other levels' objects are hidden first and the current level's are shown last, so an
			// object listed in both ends up active.
			if(i == currentLevel || UpgradeLevels[i].LevelSpecificGOs == null) continue;

			for(int j = 0; j < UpgradeLevels[i].LevelSpecificGOs.Length; j ++)
			{
				UpgradeLevels[i].LevelSpecificGOs[j].SetActive(false);
			}
		}

		if(UpgradeLevels[currentLevel].LevelSpecificGOs != null)
		{
			for(int j = 0; j < UpgradeLevels[currentLevel].LevelSpecificGOs.Length; j ++)
			{
				UpgradeLevels[currentLevel].LevelSpecificGOs[j].SetActive(true);
			}
		}
	}

	public void ForceUpgradeToMax(bool reverse)
	{
		if(reverse)
		{
			// reverse true marks this upgrade as not maxed; false drops it from that list.
			if(!HH_UpgradeController.Instance.NotMaxUpgrade.Contains(this))
			{
				HH_UpgradeController.Instance.NotMaxUpgrade.Add(this);
			}
		}
		else
		{
			if(HH_UpgradeController.Instance.NotMaxUpgrade.Contains(this))
			{
				HH_UpgradeController.Instance.NotMaxUpgrade.Remove(this);
			}
		}
	}

	private void OnBuyButtonPressed(tk2dButton source)
	{
		// At the top level there is nothing left to buy.
		if(currentLevel == maxLevel - 1)
			return;

		if(HH_PointsController.Instance.Balance < UpgradeLevels[currentLevel].UpgradeToNextLevelCost)
		{
			// On a short balance, only the UI state changes; the level and balance are untouched.
			HH_UIController.Instance.CurrentState = HH_UIScreenState.NotEnoughCoinsPopUp;
			return;
		}

		HH_PointsController.Instance.Balance -= UpgradeLevels[currentLevel].UpgradeToNextLevelCost;
		currentLevel ++;

		HH_UpgradeController.Instance.BuyingUpgrade = true;

		SaveToProfile();

		// On reaching the top, the final state is applied and previewUpgrade is cleared so the
		// close that follows does not reverse it.
		if(currentLevel == maxLevel - 1)
		{
			ApplyUpgrade(-1);
			previewUpgrade = false;
		}

		SetLevelSpecificGOs();

		UpdateButtons();
		HH_AudioController.Play("buy_upgrade");
		GameObject particle = HF_Particles.Spawn("Particle_Upgrade", transform, true);
		// Subtracting (0,0,-1) moves the particle 1 unit along +z.
		if(particle)
			particle.transform.position -= new Vector3(0, 0, -1);

		//achievement stuff
		bool allOfOneLocation = (HH_UpgradeController.Instance.NotMaxUpgrade.Count == 0);

		// allOfOneLocation is true only when no upgrade remains in NotMaxUpgrade; SaveToProfile
		// above has already removed this one if it just reached the top.
		foreach (HH_Achievement ach in HH_AchievementsController.Instance.achievements)
		{
			switch (ach.ID)
			{
				case HH_AchievementsController.AchievementIDs.OneUpgradeBought:
					ach.Progress++;
					break;
				case HH_AchievementsController.AchievementIDs.FiftyUpgradesBought:
					ach.Progress++;
					break;
				case HH_AchievementsController.AchievementIDs.UniqueUpgradesOnAllLocations:
					if(iSUnique) ach.Progress++;
					break;
				case HH_AchievementsController.AchievementIDs.AllUpgradesOfEntity:
					if(currentLevel == maxLevel - 1) ach.Progress++;
					break;
				case HH_AchievementsController.AchievementIDs.AllUpgradesInALocation:
					if(allOfOneLocation) ach.Progress++;
				break;
			}
		}
		//end achievement	

		if(OnUpgrade != null)
		{
			OnUpgrade();
		}
	}

	public void ApplyUpgrade(int level = -1)
	{
		// -1 means the owned level.
		if(level == -1)
		{
			level = currentLevel;
		}

		// Applies each level from 0 through the given one that has effects, passing true for each
		// earlier level and false for the given level.
		for(int currentUpgrade = 0; currentUpgrade <= level; currentUpgrade ++)
		{
			if(UpgradeLevels[currentUpgrade].UpgradeEffects.Length > 0)
			{
				HH_UpgradeController.Instance.ApplyUpgrades(UpgradeLevels[currentUpgrade], currentUpgrade, currentUpgrade != level, this);
			}
		}

		// Price labels are refreshed only for the owned level, not during a preview.
		if(level == currentLevel && priceLabels.Length > 0)
		{
			foreach(tk2dTextMesh txt in priceLabels)
			{
				txt.text = UpgradeLevels[currentLevel].UpgradeToNextLevelCost.ToString();
			}
		}
	}

	public void SaveToConfig()
	{
		
	}

	private void LoadFromText(string text)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(HH_UpgradeLevel[]));
		// The XML holds an array of levels matched to UpgradeLevels by index. Only effects and
		// cost are copied, so the XmlIgnore scene fields are kept. The loaded array needs at least
		// as many entries as UpgradeLevels.
		HH_UpgradeLevel[] loadedData = serializer.Deserialize(new StringReader(text)) as HH_UpgradeLevel[];

		for(int i = 0; i < UpgradeLevels.Length; i ++)
		{
			UpgradeLevels[i].UpgradeEffects = loadedData[i].UpgradeEffects;
			UpgradeLevels[i].UpgradeToNextLevelCost = loadedData[i].UpgradeToNextLevelCost;
		}
	}

	public void LoadFromConfig()
	{
		// An empty path skips loading and keeps the inspector values.
		if(ConfigFilePath == string.Empty) return;

		// The last four characters are dropped, backslashes are turned into slashes and "Config/"
		// is added in front. For example, "Shop\Hat.xml" becomes "Config/Shop/Hat".
		string path = "Config/" + ConfigFilePath.Substring(0, ConfigFilePath.Length - 4).Replace('\\', '/');

		LoadFromText(HH_StreamingAssets.LoadTextFromResources(path));
	}
	
	private IEnumerator LoadFromWWW(string filePath)
	{
		WWW www = new WWW(filePath);
		yield return www;
		
		if(www.error == null || www.error == string.Empty)
		{
			LoadFromText(www.text);
		}
	}
	
	public void LoadFromProfile()
	{
		// The saved level is looked up by ID; an upgrade below its top level is added to
		// NotMaxUpgrade once.
		currentLevel = HH_ProfileController.Instance.GetUpgradeLevel(ID);

		if(currentLevel < maxLevel - 1 && !HH_UpgradeController.Instance.NotMaxUpgrade.Contains(this))
		{
			HH_UpgradeController.Instance.NotMaxUpgrade.Add(this);
		}
	}

	private void SaveToProfile()
	{
		HH_ProfileController.Instance.SetUpgradeLevel(ID, currentLevel);

		// On reaching the top, the upgrade leaves NotMaxUpgrade, which the location achievement
		// checks.
		if(currentLevel == maxLevel - 1 && HH_UpgradeController.Instance.NotMaxUpgrade.Contains(this))
		{
			HH_UpgradeController.Instance.NotMaxUpgrade.Remove(this);
		}
	}

	public bool IsMaxLevel
	{
		// Uses >=, so a saved level above the top also counts as maxed.
		get{ return currentLevel >= maxLevel - 1; }
	}
}

//item params class
[System.Serializable]
public class HH_UpgradeLevel
{
	public HH_UpgradeEffect[] UpgradeEffects;

	/// <summary>
	/// Price charged to buy from this level to the next one.
	/// </summary>
	public int UpgradeToNextLevelCost;

	/// <summary>
	/// These fields are set in the scene only; the XML neither reads nor overwrites them.
	/// </summary>
	[XmlIgnore]
	public GameObject[] LevelSpecificGOs;

	[XmlIgnore]
	public Material material;
}

[System.Serializable]
public class HH_UpgradeEffect
{
	public HH_UpgradeType UpgradeType;

	public string UpgradeParams;
}
