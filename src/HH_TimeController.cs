using UnityEngine;

/// <summary>
/// HUD clock: shows the time left of the level, as minutes and seconds of game time.
/// </summary>
public class HH_TimeController : MonoBehaviour
{
	public static HH_TimeController Instance;

	public HH_UILabel timeLabel;

	float levelLength;
	float startTime;
	bool running;

	void Awake()
	{
		Instance = this;
	}

	public void SetTime(float levelLength)
	{
		this.levelLength = levelLength;
		startTime = HH_GameController.Instance.GameTime;
		running = true;
	}

	public void Reset()
	{
		running = false;
	}

	void Update()
	{
		if (!running || !timeLabel)
			return;
		int secondsLeft = Mathf.FloorToInt(Mathf.Clamp(levelLength - (HH_GameController.Instance.GameTime - startTime), 0, levelLength));
		timeLabel.Set(secondsLeft / 60 + ":" + (secondsLeft % 60 < 10 ? "0" : string.Empty) + secondsLeft % 60);
	}
}
