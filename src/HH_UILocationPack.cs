using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A pack of map locations (its child HH_UILocation objects) sold in the store. The first
/// HH_Constants.boughtPackCount packs come with the game. Pressing the pack buys it, or downloads
/// its content when it is bought but not on disk.
/// </summary>
public class HH_UILocationPack : MonoBehaviour
{
	public HH_DlcPackCode dlcPackCode;

	HH_UILocation[] locations;

	HH_UILocation[] Locations
	{
		get
		{
			if (locations == null)
				FindLocations();
			return locations;
		}
	}

	void FindLocations()
	{
		locations = GetComponentsInChildren<HH_UILocation>(true);
		foreach (var location in locations) {
			location.myPack = this;
		}
	}

	/// <summary>
	/// Bought with the game, owned in the store, or marked bought in the current profile.
	/// </summary>
	public bool Bought
	{
		get
		{
			var index = Array.IndexOf(HH_UILevelSelect.Packs, this);
			if (index >= 0 && index < HH_Constants.boughtPackCount || OwnedInStore())
				return true;
			var profile = HH_ProfileController.Instance.CurrentProfile;
			return profile && profile.IsLocationBought(Locations[0].number);
		}
	}

	void Awake()
	{
		FindLocations();
		var button = GetComponent<tk2dButton>();
		if (button)
			button.ButtonPressedEvent += OnClick;
	}

	void OnDestroy()
	{
		var button = GetComponent<tk2dButton>();
		if (button)
			button.ButtonPressedEvent -= OnClick;
	}

	public void OnClick(tk2dButton source)
	{
		if (Bought)
			Download();
		else
			HH_InAppsController.Instance.PurchaseConsumable(GetComponent<HH_InAppsProductBehaviour>().productType, OnPurchased);
	}

	/// <summary>
	/// With purchased false the full game is bought first; with true every pack is marked bought.
	/// </summary>
	public static void ByAllPacks(bool purchased)
	{
		if (!purchased) {
			HH_InAppsController.Instance.PurchaseConsumable(HH_Constants.FullGameProductType, (product, productID) => ByAllPacks(true));
			return;
		}
		foreach (var pack in HH_UILevelSelect.Packs) {
			pack.SetBought();
		}
	}

	public void Refresh()
	{
		if (!HH_ProfileController.Instance.CurrentProfile)
			return;
		foreach (var location in Locations) {
			location.BoughtUpdate();
		}
	}

	/// <summary>
	/// The content on disk is missing or broken: it is deleted, the loading screen closed and the
	/// download started again.
	/// </summary>
	public void ForceReload()
	{
		if (File.Exists(DlcFilePath))
			File.Delete(DlcFilePath);
		HH_UIController.Instance.HideLoadingScreen();
		HH_UIController.Instance.EscapeAllowed = true;
		Download();
	}

	public bool CheckDlcExisting()
	{
		return dlcPackCode == HH_DlcPackCode.None || File.Exists(DlcFilePath);
	}

	string DlcFilePath
	{
		get { return AdSystemBridge.DlcPath + dlcPackCode + ".unity3d"; }
	}

	bool OwnedInStore()
	{
		var link = GetComponent<HH_InAppsProductBehaviour>();
		if (!link || !HH_InAppsController.Instance || !HH_InAppsController.Instance.inAppsInfo)
			return false;
		var product = HH_InAppsController.Instance.inAppsInfo.currentPlatform.GetProductByType(link.productType);
		return product != null && product.PurchasedInStore;
	}

	void OnPurchased(HH_InAppsProduct product, string productID)
	{
		SetBought();
	}

	void SetBought()
	{
		foreach (var location in Locations) {
			HH_ProfileController.Instance.CurrentProfile.BuyLocation(location.number, true);
		}
		HH_ProfileController.Instance.Save();
		if (HH_UILevelSelect.Instance)
			HH_UILevelSelect.Instance.Init();
		Download();
	}

	void Download()
	{
		if (CheckDlcExisting() || !AdSystemBridge.instance)
			return;
		var container = AdSystemBridge.instance.GetDlc(dlcPackCode.ToString());
		if (container.state == DlcState.Downloading)
			HH_UIDownloadDlcPopUp.Show(container);
	}
}
