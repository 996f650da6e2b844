using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings the level's patients in. A patient ordered by the schedule enters at entranceVertex and
/// walks to endOfTheLineVertex, the head of the waiting line. While the line holds
/// MaxPatientsInQueue patients, or the entrance is taken, ordered patients wait outside, and once
/// a full line moves they come in after SpawnPatientsToFreedQueueTime. Diagnosed patients standing
/// at a diagnostic count as in the line until they go to a treatment.
/// </summary>
public class HH_PatientController : MonoBehaviour
{
	public static HH_PatientController Instance;

	public GameObject[] patientPrefabs = new GameObject[0];
	public HH_PathingVertex entranceVertex;
	public HH_PathingVertex endOfTheLineVertex;
	public HH_PathingVertex dieVertex;

	public int basicPatientPrice;
	public int hpBasedPatientPrice;

	public GameObject verticalHealthPrefab;
	public GameObject infectionEffectPrefab;
	public GameObject bedCleaningFXPrefab;
	public string PatientArrivalSoundID = string.Empty;

	private List<HH_PatientOrder> ordered = new List<HH_PatientOrder>();
	private List<HH_Patient> waiting = new List<HH_Patient>();
	private int queueLength;
	private float spawnAllowedTime;

	private int QueueLength
	{
		get { return queueLength + waiting.Count; }
	}

	void Awake()
	{
		Instance = this;
	}

	public void TrySpawnPatient(HH_PatientOrder order)
	{
		ordered.Add(order);
	}

	void Update()
	{
		if (ordered.Count == 0 || HH_GameController.Instance.State != GameState.Game)
		{
			return;
		}
		if (QueueLength >= HH_Constants.MaxPatientsInQueue || entranceVertex.occupiedByPatient
			|| HH_GameController.Instance.GameTime < spawnAllowedTime)
		{
			return;
		}
		SpawnPatient(ordered[0]);
		ordered.RemoveAt(0);
	}

	private void SpawnPatient(HH_PatientOrder order)
	{
		GameObject patientGO = (GameObject)Instantiate(patientPrefabs[order.Type]);
		patientGO.transform.parent = transform;
		HH_Patient patient = patientGO.GetComponent<HH_Patient>();
		patient.StartingVertex = entranceVertex;
		patient.endOfTheLineVertex = endOfTheLineVertex;
		patient.disease = HH_DiseaseController.Instance.GetDisease(order.Disease);
		patient.Orders = order.Orders;
		patient.HP = patient.MaxHP;
	}

	public void IncreaseQueue(HH_Patient patient)
	{
		queueLength++;
	}

	public void DecreaseQueue()
	{
		LeaveQueue();
		queueLength--;
	}

	public void SimulateIncreasingQueue(HH_Patient patient)
	{
		if (!waiting.Contains(patient))
		{
			waiting.Add(patient);
		}
	}

	public void RemovePatientFromWaiting(HH_Patient patient)
	{
		if (waiting.Contains(patient))
		{
			LeaveQueue();
			waiting.Remove(patient);
		}
	}

	private void LeaveQueue()
	{
		if (QueueLength >= HH_Constants.MaxPatientsInQueue)
		{
			spawnAllowedTime = HH_GameController.Instance.GameTime + HH_Constants.SpawnPatientsToFreedQueueTime;
		}
	}

	public void FirstTimeInQueue()
	{
		if (HH_TutorialController.Instance)
		{
			HH_TutorialController.Instance.OnEvent("OnPatientArrived");
		}
	}

	public void OnPatientAngry()
	{
		if (HH_TutorialController.Instance)
		{
			HH_TutorialController.Instance.OnEvent("OnPatientAngry");
		}
	}
}
