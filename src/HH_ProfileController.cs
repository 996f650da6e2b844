/*
 * Keeps the three player profile slots. At wake it builds one HH_Profile per slot from saved keys
 * and per-slot data, then restores the stored current slot; at start it wires the slot, delete and
 * profile-screen buttons. A slot press either selects an existing profile or records the slot in
 * createdProfile and opens the create screen. A delete press records deletedProfile and opens the
 * delete screen, where HH_ProfileCreateButton and HH_ProfileDeleteButton read those fields back.
 * Reads and writes go through HH_SaveWrapper, and Save queues a worker job that serializes every
 * slot and has HH_SaveController write the files.
 */
using System;
using System.Collections;
using UnityEngine;

public class HH_ProfileController : MonoBehaviour
{
    public static HH_ProfileController Instance { get; private set; }

    /// <summary>
    /// Slot count used by every loop here; the button arrays must hold at least this many entries.
    /// </summary>
    private const int profilesNumber = 3;

    [SerializeField] private string createProfileLocalizationId = "Create Profile";
    [SerializeField] private string playerNameLocalizationId = "lbl_player";

    /// <summary>
    /// Replaced in Awake by a new array of profilesNumber freshly created profiles, so any values
    /// assigned in the inspector are discarded.
    /// </summary>
    [SerializeField] private HH_Profile[] profiles;
    public HH_Profile CurrentProfile;
    /// <summary>
    /// Slot chosen for deletion, set by OnProfileDeleteButton and read by HH_ProfileDeleteButton.
    /// </summary>
    [HideInInspector] public int deletedProfile;
    /// <summary>
    /// Empty slot chosen for creation, set by OnProfileButton and read by HH_ProfileCreateButton.
    /// </summary>
    [HideInInspector] public int createdProfile;

    [SerializeField] private tk2dButton[] profileButtons;
    [SerializeField] private tk2dButton[] profileDeleteButtons;
    [SerializeField] private tk2dButton profileScreenButton;

    [SerializeField] private HH_UIScreenState stateAfterSelect;

    [SerializeField] private HH_UIScreenState createState;
    [SerializeField] private HH_UIScreenState deleteState;

    public Bounds profileNameBounds = new Bounds(new Vector3(0.5f, 0.68f), new Vector3(24.32f, 3.45f));

    /// <summary>
    /// Invoked on start, after a delete press and whenever SetCurrentProfile switches to a
    /// different profile.
    /// </summary>
    public Action ProfileChanged;

    public bool IsProfileSelected;

    [HideInInspector]
    public bool isInitialized;

    /// <summary>
    /// A SaveThread call that finds this set returns without writing anything.
    /// </summary>
    private bool saving;

    /// <summary>
    /// Suggests the first free default name, checking only existing profiles. With label L, if "L
    /// 1" is taken and "L 2" is free the result is "L 2". If both are taken it returns "L 3"
    /// without checking it.
    /// </summary>
    public string GetNewName()
    {
        string name = HH_LocalizationController.Get(playerNameLocalizationId) + " ";
        string name1 = name + "1";
        string name2 = name + "2";
        string name3 = name + "3";

        name = name1;
        if (IsProfileNameExist(name1))
        {
            if (IsProfileNameExist(name2))
                name = name3;
            else
                name = name2;
        }

        return name;
    }

    private bool IsProfileNameExist(string name)
    {
        bool result = false;
        for (int i = 0; i < profiles.Length; i++)
        {
            if (profiles[i].exists && name == profiles[i].name)
                result = true;
        }

        return result;
    }

    /// <summary>
    /// Detaches from every button that still exists and stops pending coroutines. It then clears
    /// the singleton and releases the save worker's instance.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < profilesNumber; i++)
        {
            if (profileButtons[i])
                profileButtons[i].ButtonPressedEvent -= OnProfileButton;
            if (profileDeleteButtons[i])
                profileDeleteButtons[i].ButtonPressedEvent -= OnProfileDeleteButton;
        }
        if (profileScreenButton)
            profileScreenButton.ButtonPressedEvent -= OnProfileScreenButton;

        StopAllCoroutines();

        Instance = null;

        HH_OtherThread.ReleaseInstance();
    }

    /// <summary>
    /// Relies on HH_SaveWrapper.Instance and HH_SaveController.Instance already being set, since it
    /// reads saved data immediately.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        // Disabling the component here keeps Unity from calling Start, so no buttons are wired.
        // The profiles are still loaded below.
        if (profileButtons.Length < profilesNumber || profileDeleteButtons.Length < profilesNumber)
        {
            Debug.LogError("Incorrectly set profile buttons");
            enabled = false;
        }

        profiles = new HH_Profile[profilesNumber];
        for (int i = 0; i < profilesNumber; i++)
        {
            profiles[i] = ScriptableObject.CreateInstance<HH_Profile>();

            // Slot flags and names use keys built from the slot number, e.g. slot 1 reads
            // "Profile1exists" and "Profile1name". Only a value of 1 marks the slot present, and
            // index is set only for present slots.
            bool profileExists = HH_SaveWrapper.Instance.GetInt("Profile" + i + "exists") == 1;
            profiles[i].exists = profileExists;
            if (profileExists)
            {
                profiles[i].name = HH_SaveWrapper.Instance.GetString("Profile" + i + "name");
                profiles[i].index = i;
            }
            // Every slot, present or not, loads its bulk data from the "Data" string of that
            // slot's Profiles container.
            profiles[i].FromString(HH_SaveWrapper.Instance.GetString("Data", string.Empty, HH_SaveController.ContainerType.Profiles, i), HH_SaveController.Instance.GetProfilePath(i));
        }
        // Ends the first-run state that HH_SaveController set while loading the files.
        HH_SaveDataContainer.FirstRun = false;

        // -1 means no slot was stored. Otherwise SetCurrentProfile restores the slot, applying any
        // pending points on the way.
        int currentProfile = HH_SaveWrapper.Instance.GetInt("ProfileCurrent", -1, HH_SaveController.ContainerType.CurrentProfile);
        IsProfileSelected = false;
        if (currentProfile != -1)
            SetCurrentProfile(currentProfile);

        isInitialized = true;
    }

    /// <summary>
    /// Writes only the existence flag and name keys of one slot into memory; it does not write the
    /// slot's bulk data or touch disk.
    /// </summary>
    private void SaveProfile(int index)
    {
        HH_Profile profile = profiles[index];
        HH_SaveWrapper.Instance.SetInt("Profile" + index + "exists", profile.exists ? 1 : 0);
        HH_SaveWrapper.Instance.SetString("Profile" + index + "name", profile.name);
    }

    /// <summary>
    /// Uses the stored current-slot index (0 when none is stored) rather than CurrentProfile.
    /// </summary>
    public void SetCurrentDifficulty(bool easy)
    {
        int current = HH_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);
        profiles[current].easyMode = easy;
    }

    /// <summary>
    /// Stays false after the current profile is deleted, because deletion clears exists but leaves
    /// CurrentProfile pointing at the object.
    /// </summary>
    public bool HasAccount()
    {
        return CurrentProfile != null && CurrentProfile.exists;
    }

    private void Start()
    {
        for (int i = 0; i < profilesNumber; i++)
        {
            profileButtons[i].ButtonPressedEvent += OnProfileButton;
            profileDeleteButtons[i].ButtonPressedEvent += OnProfileDeleteButton;
        }
        profileScreenButton.ButtonPressedEvent += OnProfileScreenButton;

        if (ProfileChanged != null) ProfileChanged();
    }

    public void OnBackButton()
    {
        if (!CurrentProfile) return;
        // CurrentProfile is known non-null here, so this always refreshes the current profile's
        // own slot.
        UpdateVisual(CurrentProfile == null ? 0 : CurrentProfile.index);
    }

    public void SimulateProfileButton()
    {
        // Requires a current profile; replays a press on its slot button, which re-selects it
        // through OnProfileButton.
        profileButtons[CurrentProfile.index].SimulateClickImmediately();
    }
    
    public void OnProfileScreenButton(tk2dButton source)
    {
        StartCoroutine(OnProfileScreenCoroutine());
    }

    /// <summary>
    /// Waits one frame, then refreshes the captions and delete buttons of all three slots.
    /// </summary>
    private IEnumerator OnProfileScreenCoroutine()
    {
        yield return null;

        for (int i = 0; i < profilesNumber; i++)
            UpdateVisual(i);
    }

    /// <summary>
    /// Finds the slot by comparing the sender with each slot button; a sender that matches none is
    /// ignored.
    /// </summary>
    private void OnProfileButton(tk2dButton source)
    {
        int index = -1;
        for (int i = 0; i < profilesNumber; i++)
            if (profileButtons[i] == source)
            {
                index = i;
                break;
            }
        if (index == -1)
            return;

        // A present profile becomes current and the UI moves on. An empty slot is remembered so
        // the create screen knows where to put the new profile.
        if (profiles[index].exists)
        {
            SetCurrentProfile(index);
            HH_UIController.Instance.CurrentState = stateAfterSelect;
        }
        else
        {
            HH_UIController.Instance.CurrentState = createState;
            createdProfile = index;
        }
    }

    /// <summary>
    /// Matches the sender against the delete buttons the same way OnProfileButton matches slot
    /// buttons.
    /// </summary>
    private void OnProfileDeleteButton(tk2dButton source)
    {
        int index = -1;
        for (int i = 0; i < profilesNumber; i++)
            if (profileDeleteButtons[i] == source)
            {
                index = i;
                break;
            }
        if (index == -1)
            return;

        HH_UIController.Instance.CurrentState = deleteState;
        deletedProfile = index;
        if (ProfileChanged != null) ProfileChanged();

        // An empty slot is refreshed at once so its delete button gets hidden.
        if (!profiles[index].exists)
            UpdateVisual(index);
    }

    /// <summary>
    /// Does nothing for an index past the array or for an empty slot. Balance, game-over state and
    /// the first-upgrade flag are reset and content is locked before the queued Save writes the
    /// slot's data. The stored name is left in place, but CheckName and GetNewName ignore
    /// non-existing slots, so it can be reused.
    /// </summary>
    public void DeleteProfile(int index)
    {
        if (index >= profiles.Length)
            return;
        if (!profiles[index].exists)
            return;

        profiles[index].GameOverThree = false;
        profiles[index].GameOverCount = 0;
        profiles[index].IsCanBuyFirstUpgrade = false;
        profiles[index].Balance = 0;

        profiles[index].exists = false;
        HH_SaveWrapper.Instance.SetInt("Profile" + index + "exists", 0);

        profiles[index].LockEverything();
        Save();

        UpdateVisual(index);
    }

    /// <summary>
    /// Shows the delete button only for a present profile. Every text label under the slot button,
    /// inactive ones included, gets the profile name or the localized create caption, laid out
    /// within profileNameBounds. The HH_LocalizableText on a label is turned off while it shows a
    /// name and on while it shows the caption.
    /// </summary>
    private void UpdateVisual(int index)
    {
        if (index >= profiles.Length)
            return;
        
        profileDeleteButtons[index].gameObject.SetActive(profiles[index].exists);

        tk2dTextMesh[] labels = profileButtons[index].gameObject.GetComponentsInChildren<tk2dTextMesh>(true);
        foreach (var label in labels)
        {
            string caption;
            if (profiles[index].exists)
            {
                caption = profiles[index].name;
                HH_LocalizableText localizable = label.GetComponent<HH_LocalizableText>();
                if (localizable)
                    localizable.enabled = false;
            }
            else
            {
                caption = HH_LocalizationController.Get(createProfileLocalizationId);
                HH_LocalizableText localizable = label.GetComponent<HH_LocalizableText>();
                if (localizable)
                    localizable.enabled = true;
            }

            HH_UICurrentProfileToText.SetText(caption, label, profileNameBounds);
        }
    }

    /// <summary>
    /// Rejects the empty string and any exact, case-sensitive match with a present profile's name.
    /// Trimming and space cleanup are left to the caller.
    /// </summary>
    public bool CheckName(string name)
    {
        if (name == string.Empty)
            return false;

        foreach (var profile in profiles)
            if (profile.exists && profile.name == name)
                return false;

        return true;
    }

    public bool ProfileExists(int index)
    {
        if (index >= profiles.Length)
            return false;
        if (!profiles[index].exists)
            return false;
        return true;
    }

    /// <summary>
    /// Only fills an empty slot, and only with a profile already marked present. It stores the
    /// slot's flag and name keys and refreshes the button. Writing the bulk data to disk is left to
    /// a later Save.
    /// </summary>
    public void SetProfile(HH_Profile profile, int index)
    {
        if (index >= profiles.Length)
            return;
        if (profiles[index].exists)
            return;
        if (!profile.exists)
            return;

        profiles[index] = profile;
        SaveProfile(index);
        UpdateVisual(index);
    }

    /// <summary>
    /// Order matters here. CurrentProfile is assigned before ProcessPoints because ProcessPoints
    /// refuses to run without an account. Re-selecting the profile that is already current still
    /// sets IsProfileSelected but skips the rest.
    /// </summary>
    public void SetCurrentProfile(int index)
    {
        if (index >= profiles.Length)
            return;
        if (!profiles[index].exists)
            return;

        IsProfileSelected = true;
        
        if (CurrentProfile == profiles[index])
            return;

        CurrentProfile = profiles[index];

        // Applies points that arrived while no profile could take them.
        ProcessPoints(HH_SaveWrapper.Instance.GetString("PointsMessage", string.Empty, HH_SaveController.ContainerType.CurrentProfile));

        // Persists the choice by writing the current-profile container file straight away.
        HH_SaveWrapper.Instance.SetInt("ProfileCurrent", index, HH_SaveController.ContainerType.CurrentProfile);
        HH_SaveController.Instance.SaveCurrentProfile();

        if (ProfileChanged != null)
            ProfileChanged();
    }

    /// <summary>
    /// Returns false only when there is no present current profile, so HH_SaveController queues the
    /// points instead. The message is a ';'-separated list of integers, and unparsable entries are
    /// logged and skipped.
    /// </summary>
    public bool ProcessPoints(string pointsMessage)
    {
        if (!HasAccount())
            return false;

        if (string.IsNullOrEmpty(pointsMessage))
            return true;

        string[] strs = pointsMessage.Split(';');
        int count = 0;
        int sum = 0;
        for (int i = 0; i < strs.Length; i++)
        {
            if (!int.TryParse(strs[i], out count))
            {
                Debug.LogError("Wrong points format.");
                continue;
            }

            // An entry of exactly 1 activates the install free level instead of adding to the
            // balance. For "5;1;10", 5 and 10 are added, sum is 15 and the level is activated.
            switch (count)
            {
                case 1:
                    HH_UIFreeLevelButton.Activate(HH_Constants.freeLevelForInstall, true);
                    continue;
            }

            // Change balance
            if (HH_PointsController.Instance)
                HH_PointsController.Instance.Balance += count;
            else
                CurrentProfile.Balance += count;

            // The balance goes to HH_PointsController when one exists, otherwise directly to the
            // profile.
            sum += count;
        }

        // The stored queue is cleared only when the total is positive. A message of just "1"
        // therefore activates the level but stays stored.
        if (sum > 0)
        {
            HH_SaveWrapper.Instance.SetString("PointsMessage", string.Empty, HH_SaveController.ContainerType.CurrentProfile);
            HH_UIController.LeaveInGameMessage("msg_gotCoins+{n}+" + sum);
        }

        return true;
    }

    /// <summary>
    /// Saves the flag and name keys of the stored current slot, defaulting to slot 0.
    /// </summary>
    private void SaveCurrentProfile()
    {
        SaveProfile(HH_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile));
    }
    
    /// <summary>
    /// Defaults to the stored current slot, or slot 0 when none is stored, and to the level-select
    /// screen's current location.
    /// </summary>
    public int GetUpgradeLevel(int id, int location = -1)
    {
        int profileIndex = HH_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);
        if (location == -1)
            location = HH_UILevelSelect.Instance.CurrentLocation;
        return profiles[profileIndex].LocationSaveDatas[location].GetUpgradeLevel(id);
    }

    /// <summary>
    /// Same defaults as GetUpgradeLevel. Only the in-memory profile changes until Save.
    /// </summary>
    public void SetUpgradeLevel(int id, int level, int profileIndex = -1, int location = -1)
    {
        if (profileIndex == -1)
            profileIndex = HH_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);

        if (location == -1)
            location = HH_UILevelSelect.Instance.CurrentLocation;
        profiles[profileIndex].LocationSaveDatas[location].SetUpgradeLevel(id, level);
    }
    
    public bool AllUpgradesOnLocation(int location = -1)
    {
        int currentProfile = HH_SaveWrapper.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);
        if (location == -1)
            location = HH_UILevelSelect.Instance.CurrentLocation;
        var upgradeLevels = profiles[currentProfile].LocationSaveDatas[location].UpgradeLevels;
        foreach (var upgradeLevel in upgradeLevels)
        {
        }
        
        return false;
    }

    /// <summary>
    /// Runs the actual write on HH_OtherThread's queue, so the caller does not wait for file I/O.
    /// </summary>
    public void Save()
    {
        HH_OtherThread.Instance.Enqueue(() => SaveThread());
    }

    private void SaveThread()
    {
        // A call that finds a write in progress returns without writing.
        if (saving) return;
        saving = true;

        for (int i = 0; i < profilesNumber; i++)
        {
            // Each slot's profile is serialized into its own Profiles container before
            // HH_SaveController writes all containers to disk.
            HH_SaveWrapper.Instance.SetString("Data", profiles[i].ToString(), HH_SaveController.ContainerType.Profiles, i);
        }
        HH_SaveController.Instance.Save();
        saving = false;
    }
    
    /// <summary>
    /// Lowercases Unity's system-language name, e.g. "English" becomes "english", and maps it to
    /// the localization code.
    /// </summary>
    public static string GetDefaultLanguage()
    {
        return HH_LocalizationController.UnitySystemLanguageToAdSystemLanguageCodes(Application.systemLanguage.ToString().ToLower());
    }

    void OnDrawGizmos()
    {
    }
}
