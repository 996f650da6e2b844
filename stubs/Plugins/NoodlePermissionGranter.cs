// Stand-in for Noodlecake's Android permission plugin: reports the request on the log and grants it a frame later.
using System;
using UnityEngine;

public class NoodlePermissionGranter : MonoBehaviour
{
	public enum NoodleAndroidPermission
	{
		WRITE_EXTERNAL_STORAGE,
		READ_EXTERNAL_STORAGE
	}

	public static Action<bool> PermissionRequestCallback;

	static NoodlePermissionGranter instance;
	bool pending;

	public static void GrantPermission(NoodleAndroidPermission permission)
	{
		Debug.Log("NoodlePermissionGranter.GrantPermission(" + permission + ")");
		if (!instance)
		{
			GameObject go = new GameObject("NoodlePermissionGranter");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<NoodlePermissionGranter>();
		}
		instance.pending = true;
	}

	void Update()
	{
		if (!pending)
			return;
		pending = false;
		if (PermissionRequestCallback != null)
			PermissionRequestCallback(true);
	}
}
