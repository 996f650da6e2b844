/*
 * Owns the five save containers: one per profile slot, one for options and one for the
 * current-profile record. It loads them from files under a save directory at wake and writes them
 * back on request. Typed Get and Set calls pick a container by ContainerType and slot and change
 * only its in-memory dictionaries; nothing reaches disk until Save, SaveOptions or
 * SaveCurrentProfile. It also takes points from AdSystemBridge, applying them at once when a
 * profile can accept them and otherwise queueing them in the current-profile container.
 */
using System.IO;
using UnityEngine;

public class HH_SaveController : MonoBehaviour
{
    public static HH_SaveController Instance { get; private set; }

    /// <summary>
    /// When left empty, LoadPath fills it with a "Saves" folder under the persistent data path. A
    /// preset value only gets a trailing separator added.
    /// </summary>
    public static string path = string.Empty;

    public enum ContainerType
    {
        Auto,
        Profiles,
        Options,
        CurrentProfile
    }

    /// <summary>
    /// Sized for three slots, matching the loops in this class and HH_ProfileController.
    /// </summary>
    private HH_SaveDataContainer[] Profiles = new HH_SaveDataContainer[3];
    private HH_SaveDataContainer Options;
    private HH_SaveDataContainer CurrentProfile;

    public bool cursorOn;

    private static bool pathLoaded;

    /// <summary>
    /// Runs once per process because of pathLoaded. Any non-empty HH_Constants.directoryName is
    /// appended as a subfolder, and every folder on the final path is created if missing.
    /// GetProfilePath calls it too, so the path is ready even if used before Awake.
    /// </summary>
    public static void LoadPath()
    {
        if (pathLoaded) return;
        char separator = Path.DirectorySeparatorChar;
        if (path == string.Empty)
        {
            path = AdSystemBridge.PersistentDataPath + separator + "Saves" + separator;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        else if (path[path.Length - 1] != separator)
            path += separator;
        
        if (!string.IsNullOrEmpty(HH_Constants.directoryName))
            path = path + HH_Constants.directoryName + separator;
        
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        
        pathLoaded = true;
    }

    private void Awake()
    {
        Instance = this;

        AdSystemBridge.OnPointsReceivedFunction += AdSystemOnPointsReceived;

        // A missing "FirstRun" key counts as a first run. The flag stays true during the loads
        // below, so a recreated file shows the language screen rather than a broken-file message.
        HH_SaveDataContainer.FirstRun = (PlayerPrefs.GetInt("FirstRun", 1) == 1);

        LoadPath();
        string pathToOptions = path + "options.hh";
        string pathToCurrentProfile = path + "currentprofile.hh";
        for (int i = 0; i < 3; i++)
        {
            string pathToProfile = path + "profile" + i + ".hh";

            // Each load falls back to the backup and then to a new empty file, so every container
            // is set after this loop.
            Profiles[i] = HH_SaveDataContainer.LoadAndDecrypt(pathToProfile);
        }
        Options = HH_SaveDataContainer.LoadAndDecrypt(pathToOptions);
        CurrentProfile = HH_SaveDataContainer.LoadAndDecrypt(pathToCurrentProfile);

        if (HH_SaveDataContainer.FirstRun)
        {
            HH_UIController.ShowLanguageScreen();
            HH_UIController.Instance.ShowWaitedMessage();
        }
    }

    private void OnDestroy()
    {
        AdSystemBridge.OnPointsReceivedFunction -= AdSystemOnPointsReceived;
    }

    /// <summary>
    /// Auto and Profiles both select the slot container; the slot number is ignored for the other
    /// two types.
    /// </summary>
    private HH_SaveDataContainer GetContainer(ContainerType containerType, int profile = 0)
    {
        switch (containerType)
        {
            case ContainerType.CurrentProfile:
                return CurrentProfile;
            case ContainerType.Options:
                return Options;
            default:
                return Profiles[profile];
        }
    }

    public string GetProfilePath(int profile)
    {
        LoadPath();
        return path + "profile" + profile + ".hh";
    }

    /// <summary>
    /// Adds or overwrites the value in memory only. The three setters differ only in which
    /// dictionary they use.
    /// </summary>
    public void SetInt(string name, int value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);

        if (c.IntDataEntries.ContainsKey(name))
            c.IntDataEntries[name] = value;
        else
            c.IntDataEntries.Add(name, value);
    }

    public void SetFloat(string name, float value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);

        if (c.FloatDataEntries.ContainsKey(name))
            c.FloatDataEntries[name] = value;
        else
            c.FloatDataEntries.Add(name, value);
    }

    public void SetString(string name, string value, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);

        if (c.StringDataEntries.ContainsKey(name))
            c.StringDataEntries[name] = value;
        else
            c.StringDataEntries.Add(name, value);
    }

    /// <summary>
    /// Returns defaultValue for a missing key without adding it.
    /// </summary>
    public int GetInt(string name, int defaultValue = 0, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);
        if (c.IntDataEntries.ContainsKey(name))
            return c.IntDataEntries[name];
        return defaultValue;
    }

    public float GetFloat(string name, float defaultValue = 0, ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);
        if (c.FloatDataEntries.ContainsKey(name))
            return c.FloatDataEntries[name];
        return defaultValue;
    }

    public string GetString(string name, string defaultValue = "", ContainerType container = ContainerType.Profiles, int profile = 0)
    {
        HH_SaveDataContainer c = GetContainer(container, profile);
        if (c.StringDataEntries.ContainsKey(name))
            return c.StringDataEntries[name];
        return defaultValue;
    }

    /// <summary>
    /// If the profile controller can apply the points now, only the current-profile file is saved.
    /// Otherwise the count is appended to the queued message, e.g. "5" followed by 10 becomes
    /// "5;10", which ProcessPoints applies on the next profile selection.
    /// </summary>
    private bool AdSystemOnPointsReceived(int count)
    {
        if (!Instance) return false;

        if (HH_ProfileController.Instance && HH_ProfileController.Instance.ProcessPoints(count.ToString()))
        {
            Instance.SaveCurrentProfile();
            return true;
        }
        
        string msg = HH_SaveWrapper.Instance.GetString("PointsMessage", string.Empty, ContainerType.CurrentProfile);
        if (string.IsNullOrEmpty(msg))
            msg = count.ToString();
        else
            msg = string.Format("{0};{1}", msg, count);
        HH_SaveWrapper.Instance.SetString("PointsMessage", msg, ContainerType.CurrentProfile);
        Instance.SaveCurrentProfile();

        return true;
    }

    #region Save/Load

    /// <summary>
    /// Writes all three slot files, then the options file and then the current-profile file, each
    /// through the temp-file swap in SaveAndEncrypt.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < 3; i++)
        {
            Profiles[i].SaveAndEncrypt(path + "profile" + i + ".hh");
        }
        SaveOptions();
        SaveCurrentProfile();
    }
    
    public void SaveOptions()
    {
        Options.SaveAndEncrypt(path + "options.hh");
    }

    public void SaveCurrentProfile()
    {
        CurrentProfile.SaveAndEncrypt(path + "currentprofile.hh");
    }

    #endregion
}
