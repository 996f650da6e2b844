using UnityEngine;

/// <summary>
/// The diseases patients of the location can arrive with, looked up by ID for the level's patient
/// orders.
/// </summary>
public class HH_DiseaseController : MonoBehaviour
{
	public static HH_DiseaseController Instance;

	public string UnknownDiseaseSpriteName;
	public HH_Disease[] Diseases = new HH_Disease[0];

	void Awake()
	{
		Instance = this;
	}

	public HH_Disease GetDisease(string id)
	{
		foreach (HH_Disease disease in Diseases)
		{
			if (disease.ID == id)
			{
				return disease;
			}
		}
		Debug.LogError("No disease with id: " + id);
		return null;
	}
}
