/*
 * Sets a device wallpaper from image files under the public Pictures folder, unpacking them first
 * from a DLC bundle if needed. A click runs SetSelectedWallpaperCoroutine, which finds a language
 * Extras folder and the image for the scrollbar's page. If either is missing, it runs the Init
 * coroutine, which waits for the pack to download, asks for write permission and extracts the
 * files. Both coroutines wait on shared flags: isUnpacking while extraction runs, and
 * permissionGrantedCallback until the permission plugin answers. Each failure path ends in
 * ShowErrorMessage.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class HH_Wallpaper : MonoBehaviour {
    tk2dButton button;
	
	public tk2dUIScrollbar scrollBar;
	
	/// <summary>
	/// Handle of the running set coroutine, kept so a new click can stop it; cleared at the end of
	/// the coroutine and in ShowErrorMessage.
	/// </summary>
	private IEnumerator settingCoroutine;
	private IEnumerator dlcUnpack;
	private bool isUnpacking = false;
	
	private string wallpaperDirectory = string.Empty;
    void Start() {
        button = GetComponent<tk2dButton>();
		wallpaperDirectory = GetWallpaperDirectory();
        if (button) {
            button.ButtonPressedEvent += OnClick;
		} else {
			Debug.LogError("No button");
		}
    }

    void OnDestroy() {
        if (button) {
            button.ButtonPressedEvent -= OnClick;
        }
		StopAllCoroutines();
    }

    /// <summary>
    /// Disabling the object during an unpack shows the error message and clears the flag, so the
    /// failure reaches the player.
    /// </summary>
    void OnDisable() {
        if (HH_UIController.Instance && isUnpacking) {
            ShowErrorMessage();
            isUnpacking = false;
        }
    }

	void OnClick(tk2dButton source) {
		if (settingCoroutine != null) {
			StopCoroutine(settingCoroutine);
		}
		
		settingCoroutine = SetSelectedWallpaperCoroutine();
		StartCoroutine(settingCoroutine);
	}
	
	private IEnumerator SetSelectedWallpaperCoroutine() {
		// The scrollbar page index plus one, so page 0 selects wallpaper 1.
		int wallpaperNumber = scrollBar.GetCurrentContentNumber() + 1;
		string basePath = "/";
        string path = GetExtrasDir(basePath);
		if (string.IsNullOrEmpty(path)) {
			CallInit();
            // Polls once per frame until Init clears isUnpacking, then looks for the folder again.
            while (isUnpacking) {
                yield return null;
            }
            path = GetExtrasDir(basePath);
			if (string.IsNullOrEmpty(path)){
				if (HH_Constants.debugMode) Debug.LogError("Can't find any extras directory.");
                ShowErrorMessage();
                yield break;
			}
		}
        basePath = path;
        path = GetWallpaperPath(basePath, wallpaperNumber);
		
		Debug.Log("path = " + path);
		if (!File.Exists(path)) {
			CallInit();
            // After a missing image the unpack still runs, but the path is not rebuilt; the same
            // file is checked again below.
            while (isUnpacking) {
                yield return null;
            }
		}
		if (File.Exists(path)) {
			GrantPermission(false);
			// GrantPermission sets the flag to false, and the plugin callback sets it back to
			// true, so this loop waits for the answer.
			while (permissionGrantedCallback == false) {
				yield return null;
			}
			
			if (permissionGrantedSuccess) {
				// The info popup is opened first, and ShowWallpaperMessage then fills in its text.
				HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp);
				try {
					WallpaperController.Set(path);
					ShowWallpaperMessage();
				} catch(AndroidJavaException ajex) {
					Debug.LogException(ajex);
					ShowErrorMessage();
				} catch(System.Exception ex) {
					Debug.LogException(ex);
					ShowErrorMessage();
				}
			} else {
				GrantPermissionFailed();
			}
		} else {
			if (HH_Constants.debugMode) Debug.LogError("No wallpaper file " + path);
			ShowErrorMessage();
		}
		
		
		settingCoroutine = null;
	}
	
	/// <summary>
	/// Starts true so that no wait loop blocks before the first request.
	/// </summary>
	private bool permissionGrantedCallback = true;
	private bool permissionGrantedSuccess = false;
	
	/// <summary>
	/// Returns the path relative to the wallpaper directory for the first language whose Extras
	/// folder exists, for example "/Extras_" plus the language plus "/". Returns empty if none
	/// exists.
	/// </summary>
	private string GetExtrasDir(string basePath) {
		string[] langs = HH_LocalizationController.Instance.GetAllLanguages();
		foreach(string lang in langs) {
			string extrasDir = wallpaperDirectory + basePath + "Extras_" + lang;
			if (Directory.Exists(extrasDir)) {
				return basePath + "Extras_" + lang + "/";
			}
		}		
		return string.Empty;
	}
	
	/// <summary>
	/// For example, wallpaper 3 in the collectors build gives the wallpaper directory, then the
	/// extras path, then "Android/wallpaper_03_Coll_1920x1080.jpg".
	/// </summary>
	private string GetWallpaperPath(string basePath, int wallpaperNumber) {
		string collectorsSuffix = string.Empty;
        if (HH_Constants.isCollectors) {
			collectorsSuffix = "_Coll";
		}
	    basePath = basePath + "Android" + "/wallpaper_0" + wallpaperNumber + collectorsSuffix + "_1920x1080";
        basePath = basePath + ".jpg";
		
		return wallpaperDirectory + basePath;
	}
	
	/// <summary>
	/// Calls Android's public Pictures directory through JNI and adds the window title as a
	/// subfolder.
	/// </summary>
	public static string GetWallpaperDirectory() {
        AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
        string dir = environment.GetStatic<string>("DIRECTORY_PICTURES");
        AndroidJavaObject mediaPicturesDirectory = environment.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", dir);
        
        string path = mediaPicturesDirectory.Call<string>("getPath");
        return path + "/" + HH_Constants.WindowTitle;
    }
	
	private void ShowWallpaperMessage() {
		HH_UIPopUpBase.Instance.SetParameters(HH_LocalizationController.Get("wallpappers_set"));
	}
	
	#region Dlc
	public void CallInit() {
		if (dlcUnpack != null) {
			StopCoroutine(dlcUnpack);
		}
		dlcUnpack = Init();
		StartCoroutine(dlcUnpack);
	}
	
	private IEnumerator Init() {
        isUnpacking = true;
		// Uses the CE pack container. When it is not Ready, the last pack in the list checks
		// whether the DLC exists, and if it does not, its click handler is called.
		var dlcContainer = AdSystemBridge.instance.GetDlc(HH_DlcPackCode.CE.ToString());
		bool dlcExist = false;
		if (dlcContainer.state != DlcState.Ready) {
			var pack = HH_UILevelSelect.Packs[HH_UILevelSelect.Packs.Length - 1];
			dlcExist = pack.CheckDlcExisting();
			if (!dlcExist) {
				pack.OnClick(null);
			}
		}
		if (dlcExist == false) {
			
			// Waits while the download runs, then closes the download popup only if it shows this
			// container.
			while (dlcContainer.state == DlcState.Downloading && dlcExist == false) {
				yield return null;
			}
			HH_UIDownloadDlcPopUp.CloseIfMy(AdSystemBridge.instance.GetDlc(HH_DlcPackCode.CE.ToString()));
			
			while (HH_UIAnimatingWindow.windows.Count > 0) {
				yield return null;
			}
			// Still not Ready after waiting: once the info popup and animations are gone,
			// isUnpacking is cleared and the coroutine ends without unpacking.
			if (dlcContainer.state != DlcState.Ready) {
				while (HH_UIController.Instance.CurrentState == HH_UIScreenState.InfoPopUp || HH_UIAnimatingWindow.windows.Count > 0) {
					yield return null;
				}
                isUnpacking = false;
				yield break;
			}
		}
		
		
		// Write permission is needed before files are extracted into the public folder.
		GrantPermission(true);
		while (permissionGrantedCallback == false) {
			yield return null;
		}
		
		if (permissionGrantedSuccess) {
			UnpackDlc();
		} else {
			GrantPermissionFailed();
		}
        isUnpacking = false;
		dlcUnpack = null;
	}
	
	/// <summary>
	/// The flags are reset before the request, and the callback subscribes after it.
	/// GrantPermissionCallback unsubscribes itself, so each request is handled once.
	/// </summary>
	private void GrantPermission(bool write) {
		permissionGrantedCallback = false;
		permissionGrantedSuccess = false;		
		NoodlePermissionGranter.GrantPermission(write ? NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE : NoodlePermissionGranter.NoodleAndroidPermission.READ_EXTERNAL_STORAGE);
		NoodlePermissionGranter.PermissionRequestCallback += GrantPermissionCallback;
	}
	
	private void GrantPermissionCallback(bool result) {
		permissionGrantedCallback = true;
		NoodlePermissionGranter.PermissionRequestCallback -= GrantPermissionCallback;
		permissionGrantedSuccess = result;
	}
	
	private void GrantPermissionFailed() {
		Debug.Log("There should me a message about permission failed.");
		ShowErrorMessage();
	}
	
	/// <summary>
	/// The bundle's "extras" asset holds an Int32 count, then for each entry a length-prefixed path
	/// string, an Int32 byte length and that many bytes. Each file is written under the wallpaper
	/// directory with "Images/" removed from its path, and the media scanner is told about it.
	/// </summary>
	private void UnpackDlc() {
		string path = string.Format("{0}{1}.unity3d", AdSystemBridge.DlcPath, HH_DlcPackCode.CE.ToString());
		if (File.Exists(path)) {
			var bundle = AssetBundle.CreateFromFile(path);
			
			TextAsset extras = (TextAsset)bundle.Load("extras");
			BinaryReader reader = new BinaryReader(new MemoryStream(extras.bytes, false));
			
			int count = reader.ReadInt32();
			string wpPath = GetWallpaperDirectory();
			string wpRoot = Path.GetFullPath(wpPath).Replace('\\', '/').TrimEnd('/') + "/";
			AndroidJavaClass mediaScanner = new AndroidJavaClass("android.media.MediaScannerConnection");
			for (int i = 0; i < count; i++) {
				try {
				string filePath = wpPath + "/" + reader.ReadString();
				filePath = filePath.Replace('\\', '/');
				filePath = filePath.Replace("Images/", string.Empty);
				
				// The bytes are read before the directory check, so a skipped entry still leaves
				// the reader at the start of the next one.
				byte[] data = reader.ReadBytes(reader.ReadInt32());
				string fullPath = Path.GetFullPath(filePath).Replace('\\', '/');
				// Entries whose full path does not stay under the wallpaper root are skipped.
				if (!fullPath.StartsWith(wpRoot, System.StringComparison.Ordinal)) {
					Debug.LogError("Skipping extras entry outside wallpaper directory: " + filePath);
					continue;
				}
				
				Directory.CreateDirectory(filePath.Substring(0, filePath.LastIndexOf("/")));
				File.WriteAllBytes(filePath, data);
					
				mediaScanner.CallStatic("scanFile", AdSystemBridge.currentActivity, new string[] { filePath }, null, null);
				} catch (System.Exception ex) {
					Debug.LogException(ex);
					reader.Close();
					bundle.Unload(true);
					GrantPermissionFailed();
					return;
				}
			}
			
			reader.Close();
			bundle.Unload(true);
		} else {
			Debug.LogError("Trying unpack DLC, but it doesn't exist.");
		}
	}
	#endregion
	
	/// <summary>
	/// Leaves the "wallpappers_false" message to be shown, displays it, and clears the set
	/// coroutine handle, so the next click starts fresh.
	/// </summary>
	private void ShowErrorMessage() {
        HH_UIController.LeaveMessage("wallpappers_false");
        HH_UIController.Instance.ShowWaitedMessage();
		settingCoroutine = null;
	}
}
