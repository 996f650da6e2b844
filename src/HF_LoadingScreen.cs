/*
 * Uses the first child as a loading overlay: while it is active, OnLoadingShowed fires after each
 * render, and LoadingDone hides it, then fires OnLoadingDone.
 */
using UnityEngine;

public class HF_LoadingScreen : MonoBehaviour
{
	public static HF_LoadingScreen Instance
	{
		get;
		private set;
	}

	public System.Action OnLoadingShowed;
	public System.Action OnLoadingDone;

	private GameObject _visible;

	void Awake ()
	{
		Instance = this;
		_visible = transform.GetChild(0).gameObject;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	public void Show ()
	{
		_visible.SetActive(true);
	}

	public void LoadingDone()
	{
		_visible.SetActive(false);
		if (OnLoadingDone != null)
		{
			OnLoadingDone.Invoke();
		}
	}

	void OnRenderObject()
	{
		if (!_visible.activeSelf)
			return;
		if (OnLoadingShowed != null)
		{
			OnLoadingShowed.Invoke();
		}
	}
}
