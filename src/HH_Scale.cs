using UnityEngine;

/// <summary>
/// Eases an object's scale towards a target; StartValue is the scale it had at start.
/// </summary>
public class HH_Scale : MonoBehaviour
{
	public float speed = 10f;

	Vector2 startValue;
	Vector2 target;

	public Vector2 StartValue
	{
		get { return startValue; }
	}

	/// <summary>
	/// Setting it jumps to the scale at once.
	/// </summary>
	public Vector2 Value
	{
		get { return transform.localScale; }
		set
		{
			target = value;
			Apply(value);
		}
	}

	void Awake()
	{
		startValue = transform.localScale;
		target = startValue;
	}

	public void Set(Vector2 value)
	{
		target = value;
	}

	void Update()
	{
		Apply(Vector2.Lerp(transform.localScale, target, speed * Time.deltaTime));
	}

	void Apply(Vector2 value)
	{
		transform.localScale = new Vector3(value.x, value.y, transform.localScale.z);
	}
}
