using UnityEngine;

/// <summary>
/// Counts the number on the HH_UILabel of the same object up to Points. The count takes between
/// minTime and maxTime, longer for more points (minPoints or fewer take minTime).
/// </summary>
public class HH_AnimatedCounter : MonoBehaviour
{
	public int Points;
	public float minTime = 0.5f;
	public float maxTime = 1.5f;
	public int minPoints = 50;
	public int maxPoints = 900;

	int from;
	float startTime;
	bool playing;

	public float GetTotalTime()
	{
		return Mathf.Lerp(minTime, maxTime, (float)(Points - minPoints) / (maxPoints - minPoints));
	}

	public void Play()
	{
		PlayRange(Points, 0);
	}

	public void PlayRange(int newValue, int oldValue)
	{
		Points = newValue;
		from = oldValue;
		startTime = Time.time;
		playing = true;
		Show(from);
	}

	/// <summary>
	/// Ends the count at once, showing Points, or the start value when reset is true.
	/// </summary>
	public void Stop(bool reset)
	{
		playing = false;
		Show(reset ? from : Points);
	}

	void Update()
	{
		if (!playing)
			return;
		var t = (Time.time - startTime) / GetTotalTime();
		if (t >= 1f)
			Stop(false);
		else
			Show(from + (int)((Points - from) * t));
	}

	void Show(int value)
	{
		GetComponent<HH_UILabel>().Set(value);
	}
}
