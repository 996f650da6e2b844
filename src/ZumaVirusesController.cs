using UnityEngine;

/// <summary>
/// Lets a virus appear now and then at one of the spawn points, one at a time. The virus is a child
/// of this object, so a laser hit on it reaches OnRaycast: it is destroyed, counted in the
/// controller's virusCounter for the results screen, and the next one is due after spawnDelay.
/// </summary>
public class ZumaVirusesController : ZumaRaycastable
{
	public static ZumaVirusesController instance;

	public GameObject virusPrefab;
	public Transform[] spawnPoints;
	public float spawnDelay = 10f;

	GameObject virus;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
		StartSpawn();
	}

	public void StartSpawn()
	{
		CancelInvoke("Spawn");
		if (virus)
		{
			Destroy(virus);
		}
		Invoke("Spawn", spawnDelay);
	}

	void Spawn()
	{
		Transform point = spawnPoints[Random.Range(0, spawnPoints.Length)];
		virus = Instantiate(virusPrefab, point.position, point.rotation) as GameObject;
		virus.transform.parent = transform;
	}

	public override void OnRaycast(int colorType)
	{
		Destroy(virus);
		ZumaController.instance.virusCounter++;
		Invoke("Spawn", spawnDelay);
	}
}
