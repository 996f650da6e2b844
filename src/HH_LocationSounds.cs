using UnityEngine;

/// <summary>
/// The location's music and looping ambient sounds, started when its level is loaded.
/// </summary>
public class HH_LocationSounds : MonoBehaviour
{
	public static HH_LocationSounds Instance;

	public AudioClip Music;
	public AudioClip[] AmbientSounds = new AudioClip[0];

	void Awake()
	{
		Instance = this;
	}

	public void OnPlay()
	{
		if (Music)
		{
			HH_AudioController.PlayMusic(Music);
		}
		foreach (AudioClip clip in AmbientSounds)
		{
			HH_AudioController.Play(clip, true);
		}
	}
}
