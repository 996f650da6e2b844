using UnityEngine;

/// <summary>
/// One level of the mini-game: its object holds the gun, the two tracks the ball pairs roll along
/// (first and second ball of each pair) and the effect shown while balls reach the end of the path.
/// </summary>
public class ZumaLevelInfo : MonoBehaviour
{
	public Transform shootPoint;
	public Transform gunRoot;
	public BezierCurve[] curves;
	public int ColorsCount = 4;
	/// <summary>
	/// Ball pairs rolled out in the level.
	/// </summary>
	public int Count = 50;
	/// <summary>
	/// Chance that a new pair is a slow-motion one, which slows the chain when it is destroyed.
	/// </summary>
	public float slowMoChance = 0.05f;
	public GameObject[] endEffects;

	public bool active
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}

	public bool IsNextSlowMo()
	{
		return Random.value < slowMoChance;
	}

	public void levelEndEffect(bool on)
	{
		foreach (GameObject effect in endEffects)
		{
			effect.SetActive(on);
		}
	}
}
