using UnityEngine;

public class HF_LogosBuilder : MonoBehaviour
{
	public static HF_LogosBuilder Instance
	{
		get;
		private set;
	}

	void Awake ()
	{
		Instance = this;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	/// <summary>
	/// Called by the last logo of the chain: the game scene loads once the loading screen shows.
	/// </summary>
	public void LaunchGame ()
	{
		HF_LoadingScreen.Instance.OnLoadingShowed = () =>
		{
			HF_LoadingScreen.Instance.OnLoadingShowed = null;
			Application.LoadLevel("Game");
		};
		HF_LoadingScreen.Instance.Show();
	}
}
