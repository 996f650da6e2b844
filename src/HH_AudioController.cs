using UnityEngine;

/// <summary>
/// Sound and music. Nothing is heard here: the calls are accepted and the volumes kept.
/// </summary>
public class HH_AudioController : MonoBehaviour
{
	public static HH_AudioController Instance;

	public float MusicVolume = 1f;
	public float SoundsVolume = 1f;

	private void Awake()
	{
		Instance = this;
	}

	public static void Play(string id, bool loop = false, float duration = 0f)
	{
	}

	public static void Play(AudioClip clip, bool loop = false, float duration = 0f)
	{
	}

	public static void PlayMusic(AudioClip clip)
	{
	}

	public static void EnableMenuMusic()
	{
	}
}
