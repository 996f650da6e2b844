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
	/// Called by the last logo of the chain.
	/// </summary>
	public void LaunchGame ()
	{
		Application.LoadLevel("Game");
	}
}
