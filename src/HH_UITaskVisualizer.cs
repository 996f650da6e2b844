using UnityEngine;

/// <summary>
/// Shows the nurse's task queue: one slot icon per queued task, in queue order.
/// </summary>
public class HH_UITaskVisualizer : MonoBehaviour
{
	public static HH_UITaskVisualizer Instance;

	public GameObject[] slots = new GameObject[0];

	void Awake()
	{
		Instance = this;
	}

	public void SetTasks(HH_InteractiveObject[] tasks)
	{
		for (int i = 0; i < slots.Length; i++) {
			slots[i].SetActive(i < tasks.Length);
		}
	}

	public void Reset()
	{
		SetTasks(new HH_InteractiveObject[0]);
	}
}
