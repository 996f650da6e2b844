using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using adsystem.impl;

/// <summary>
/// The game's way to the ad system: events, pack downloads, offers and granted coins, over the
/// adsystem.impl modules, whose listener this object is. It lives for the whole run.
/// </summary>
public class AdSystemBridge : MonoBehaviour, adsystem.ICommunicator, adsystem.IDLC, adsystem.IPoints, adsystem.IOffers
{
	public class Offer
	{
		public BridgeOfferType type;
	}

	public static AdSystemBridge instance;

	/// <summary>
	/// Raised with the coins the ad system grants; a handler returns true once it has credited or
	/// queued them.
	/// </summary>
	public static event Func<int, bool> OnPointsReceivedFunction;

	public event Action<BridgeOfferType> OnOfferUpdated;
	public event Action OnOfferExpired;

	public Offer currentOffer = new Offer();

	private static AndroidJavaObject activity;

	private Communicator communicator;
	private Events events;
	private DLC dlc;
	private Points points;
	private Offers offers;
	private readonly Dictionary<string, DlcStateContainer> dlcs = new Dictionary<string, DlcStateContainer>();

	public static string PersistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// The folder of the packs' "&lt;code&gt;.unity3d" files, with a trailing separator.
	/// </summary>
	public static string DlcPath
	{
		get { return Path.Combine(PersistentDataPath, "DLC") + Path.DirectorySeparatorChar; }
	}

	public static AndroidJavaObject currentActivity
	{
		get
		{
			if (activity == null)
				activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			return activity;
		}
	}

	/// <summary>
	/// The placeholder ad system has no connection, so the game is always offline.
	/// </summary>
	public static bool IsOnline()
	{
		return false;
	}

	public static void CopyToClipboard(string text)
	{
		currentActivity.Call<AndroidJavaObject>("getSystemService", "clipboard").Call("setText", text);
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		Parameters parameters = new Parameters();
		communicator = new Communicator(this, parameters);
		events = new Events(communicator, parameters);
		dlc = new DLC(communicator, this, parameters);
		points = new Points(communicator, this);
		offers = new Offers(communicator, this);
		communicator.Start();
	}

	private void OnDestroy()
	{
		offers.Release();
		points.Release();
		dlc.Release();
		events.Release();
		communicator.Release();
		instance = null;
	}

	public void SendEvent(string name)
	{
		events.SendEvent(name);
	}

	/// <summary>
	/// Registers the packs, each with its container; a pack whose file is already there is ready.
	/// </summary>
	public void SetupDlc(string[] codes)
	{
		foreach (string code in codes)
			Container(code);
	}

	/// <summary>
	/// The pack's live state, the same object for a code on every call; starts the download of a
	/// pack that is neither there nor on its way.
	/// </summary>
	public DlcStateContainer GetDlc(string code)
	{
		DlcStateContainer container = Container(code);
		if (container.state == DlcState.None)
		{
			container.id = dlc.UpdateDlcFile(code + ".unity3d", false);
			if (container.id >= 0)
				container.state = DlcState.Downloading;
		}
		return container;
	}

	public void CancelDlc(DlcStateContainer container)
	{
		if (container.state != DlcState.Downloading)
			return;
		dlc.CancelDlcUpdate(container.id);
		container.state = DlcState.None;
		container.progress = 0f;
	}

	/// <summary>
	/// The points module's callback: the ad system grants count coins. True when they were taken.
	/// </summary>
	public bool OnPointsReceived(int count)
	{
		return OnPointsReceivedFunction != null && OnPointsReceivedFunction(count);
	}

	private DlcStateContainer Container(string code)
	{
		DlcStateContainer container;
		if (!dlcs.TryGetValue(code, out container))
			dlcs.Add(code, container = new DlcStateContainer());
		if (container.state == DlcState.None && File.Exists(DlcPath + code + ".unity3d"))
			container.state = DlcState.Ready;
		return container;
	}
}
