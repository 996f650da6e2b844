using System.Collections;
using UnityEngine;

/// <summary>
/// A laser beam stretched from the gun to the point it hits. The controller keeps one as the aiming
/// pointer (Draw each frame, Hide otherwise); each shot is a new one that fades out and destroys
/// itself, and while any shot is in flight lazersCount is above zero.
/// </summary>
public class ZumaLaser : MonoBehaviour
{
	public static int lazersCount;

	public tk2dSlicedSprite beam;
	public float fadeTime = 0.3f;

	float alpha = 1f;
	bool fired;

	public void SetPointerMode(float alpha)
	{
		this.alpha = alpha;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Draw(int colorType, Vector3 from, Vector3 to)
	{
		gameObject.SetActive(true);
		Vector3 direction = to - from;
		transform.position = from;
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90);
		beam.dimensions = new Vector2(beam.dimensions.x, direction.magnitude);
		SetColor(ZumaController.instance.colors[colorType].color, alpha);
	}

	public void Init(int colorType, Vector3 from, Vector3 to)
	{
		fired = true;
		lazersCount++;
		Draw(colorType, from, to);
		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut()
	{
		Color color = beam.color;
		for (float time = 0; time < fadeTime; time += Time.deltaTime)
		{
			SetColor(color, alpha * (1 - time / fadeTime));
			yield return null;
		}
		Destroy(gameObject);
	}

	void SetColor(Color color, float a)
	{
		color.a = a;
		beam.color = color;
	}

	void OnDestroy()
	{
		if (fired)
		{
			lazersCount--;
		}
	}
}
