using System;
using UnityEngine;

/// <summary>
/// Root of a cutscene scene. It plays for its duration after the start delay, or until a click or
/// Escape once skipping is allowed; then OnEnd fires and the cutscene is removed.
/// </summary>
public class HH_UICutScene : MonoBehaviour
{
	public Action OnEnd;

	public float duration = 5f;

	float startTime;
	bool ended;

	void Start()
	{
		startTime = Time.time;
	}

	void Update()
	{
		if (ended)
			return;
		var time = Time.time - startTime;
		var skip = time > HH_Constants.cutSceneStartDelay + HH_Constants.cutSceneSkipDelay
			&& (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape));
		if (skip || time >= HH_Constants.cutSceneStartDelay + duration) {
			ended = true;
			// Listeners still find the cutscene object: it is destroyed at the end of the frame.
			if (OnEnd != null)
				OnEnd();
			Destroy(gameObject);
		}
	}
}
