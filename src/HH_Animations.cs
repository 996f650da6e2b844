using System;
using UnityEngine;

/// <summary>
/// A timed animation of an object: it plays for GetTime() seconds (or a given duration), moving
/// the object along the waypoints of its move animations, and isPlaying turns false at the end.
/// </summary>
public class HH_Animations : MonoBehaviour
{
	[Serializable]
	public class MoveAnimation
	{
		public Vector3[] waypoints = new Vector3[0];
	}

	public float length = 1f;
	public bool playOnEnable;
	public MoveAnimation[] moveAnimations = new MoveAnimation[0];

	bool playing;
	bool reverse;
	bool realTime;
	float startTime;
	float duration;

	public bool isPlaying
	{
		get { return playing && Now - startTime < duration; }
	}

	float Now
	{
		get { return realTime ? Time.realtimeSinceStartup : Time.time; }
	}

	public float GetTime()
	{
		return length;
	}

	public void Play()
	{
		Play(false, false);
	}

	/// <summary>
	/// Plays stretched to the given duration.
	/// </summary>
	public void Play(float duration)
	{
		Begin(duration, false, false);
	}

	public void Play(bool reverse, bool realTime)
	{
		Begin(length, reverse, realTime);
	}

	public void Stop()
	{
		playing = false;
	}

	void Begin(float duration, bool reverse, bool realTime)
	{
		this.duration = duration;
		this.reverse = reverse;
		this.realTime = realTime;
		startTime = Now;
		playing = true;
	}

	void OnEnable()
	{
		if (playOnEnable)
			Play();
	}

	void Update()
	{
		if (!playing)
			return;
		var t = duration > 0 ? Mathf.Clamp01((Now - startTime) / duration) : 1f;
		if (reverse)
			t = 1f - t;
		foreach (var move in moveAnimations) {
			var points = move.waypoints;
			if (points.Length == 0)
				continue;
			int last = points.Length - 1;
			float position = t * last;
			int i = Mathf.FloorToInt(position);
			transform.localPosition = i >= last ? points[last] : Vector3.Lerp(points[i], points[i + 1], position - i);
		}
		if (!isPlaying)
			playing = false;
	}
}
