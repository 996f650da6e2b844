/*
 * Picks the active store's catalogue from a list of platform catalogues, falling back to the first
 * entry.
 */
using UnityEngine;

public class HH_InAppsInfo : ScriptableObject
{
	public HH_InApps[] platforms;

	public HH_InApps currentPlatform
	{
		get
		{
			return GetCurrentPlatform();
		}
	}

	private HH_InApps GetCurrentPlatform()
	{
		HH_Store _store = HH_InAppsController.Instance._amazonStore ? HH_Store.Amazon : HH_Store.Google;
		return GetPlatform(_store);
	}

	public HH_InApps GetPlatform(HH_Store store)
	{
		// NoStore and unmatched stores both return platforms[0]. An empty array throws.
		if (store == HH_Store.NoStore)
			return platforms[0];

		for (int i = 0; i < platforms.Length; i++)
		{
			if (platforms[i].store == store)
				return platforms[i];
		}

		return platforms[0];
	}
}
