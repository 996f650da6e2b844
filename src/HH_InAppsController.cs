/*
 * A MonoBehaviour singleton that sets up the market module and collects in-app purchase log
 * output. Awake publishes the instance, and OnDestroy clears it. Start keeps the object across
 * scene loads, adds and initializes a market module chosen by _amazonStore, and reads the logging
 * flag from PlayerPrefs. Purchase, restore and autorestore calls are forwarded to that module. Log
 * stores messages newest first for an on-screen debug panel and also sends them to Android's
 * logcat.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HH_InAppsController : MonoBehaviour
{
	public HH_InAppsInfo inAppsInfo;

	[HideInInspector]
	public MarketModule marketModule;
	public static bool debugModeOn = false;

	private List<string> debugStrings = new List<string>();
	
	private Vector2 onGuiScrollPosition;
	private bool onGuiBackColor = false;
	private AndroidJavaClass logger;

	//after loose everything restore transactions
	public List<HH_InAppsProductType> AutorestoredProductIds = new List<HH_InAppsProductType>();

	public enum InAppControllerState
	{
		Ready,
		Purchasing,
		Consuming,
		Init,
		InitFailed,
		SignedOut
	};

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. HH_InApps and HH_InAppsInfo read it without checking
	/// for null.
	/// </summary>
	public static HH_InAppsController Instance = null;

	private void Awake() 
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void OnGUI() {

		if (!debugModeOn) return;

		GUI.color = Color.magenta;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * 1.3f);
		GUILayout.Label(string.Empty);

		if (GUILayout.Button(string.Format("Copy To Clipboard"), GUILayout.MaxWidth(300))) {
			string consoleStrings = string.Empty;
			// Copies at most the 25 newest entries, because Log inserts new entries at the front.
			for (int i = 0; i < 25; i++) {
				if (i >= debugStrings.Count) break;
				consoleStrings += debugStrings[i] + "\n";
			}
			AdSystemBridge.CopyToClipboard(consoleStrings);
		}

		onGuiBackColor = GUILayout.Toggle(onGuiBackColor, "Read Mode");
		onGuiScrollPosition = GUILayout.BeginScrollView(onGuiScrollPosition, GUILayout.Width(300), GUILayout.Height(Screen.height - 200));
		if (onGuiBackColor) GUILayout.BeginVertical("box");
		foreach (string s in debugStrings) {
			GUILayout.Label(s);
		}
		if (onGuiBackColor) GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}

	public void Log(object s) {
		bool c = false;
		if (c) {
			debugStrings.Add(s.ToString());
		} else {
			debugStrings.Insert(0, s.ToString());
		}
		// The Java log class is looked up on first use and reused afterwards. Each message goes to
		// Android's error level with a fixed tag.
		if (logger == null) logger = new AndroidJavaClass ("android.util.Log");
		if (logger != null) logger.CallStatic<int>("e", "HH_InAppsController", s.ToString());
	}

	void Start () 
	{
		DontDestroyOnLoad(this.gameObject);
		
	
		// When _amazonStore is true, the editor module is added; otherwise the Google module is
		// added. Either way, Init runs immediately after.
		Type marketType = _amazonStore ? typeof(EditorMarketModule) : typeof(GoogleMarketModule);
		marketModule = gameObject.AddComponent(marketType) as MarketModule;
		marketModule.Init ();

		// Logging shows on screen only when the PlayerPrefs key "InAppLoggingMode" holds 1.
		debugModeOn = PlayerPrefs.GetInt("InAppLoggingMode", 0) == 1;
	}

	public void RestoreTransactions(tk2dButton source)
	{
		marketModule.RestoreTransactions();
	}

	public void PurchaseConsumable(HH_InAppsProductType productType, MarketModule.ProductDelegate onPurchased)
	{
		marketModule.PurchaseProduct(productType, onPurchased);
	}

	[SerializeField]
	public bool _amazonStore = false;

	/// <summary>
	/// The IDs are always recorded, but a restore is requested only when not on the Amazon store.
	/// </summary>
	public void AddAutorestoredProductIds(params HH_InAppsProductType[] newIds)
	{
		AutorestoredProductIds.AddRange(newIds);
		if (!_amazonStore)
			marketModule.RestoreTransactions();
	}
}
