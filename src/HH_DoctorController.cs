using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The location's doctors. A bed with a patient waiting for a doctor registers its call buttons: the
/// doctor button shows while a doctor of the patient's specialty is free (inactiveDoctor otherwise),
/// the professor button while the professor is free.
/// </summary>
public class HH_DoctorController : MonoBehaviour
{
	public static HH_DoctorController Instance;

	public HH_Doctor[] doctors = new HH_Doctor[0];
	public int RewardForCombo;
	public GameObject trashExample;
	public GameObject analysisExample;

	private class CallButtons
	{
		public GameObject doctor;
		public GameObject professor;
		public GameObject inactiveDoctor;
		public string specialty;
	}

	private List<CallButtons> callButtons = new List<CallButtons>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Sends a free doctor of the bed patient's specialty, or the free professor, to the bed; null
	/// when none is free.
	/// </summary>
	public HH_Doctor CallDoctor(HH_Bed bed, bool professor)
	{
		HH_Doctor doctor = FreeDoctor(bed.currentPatient.disease.spriteName.Split('_')[1], professor);
		if (doctor)
		{
			doctor.GoToBed(bed);
		}
		return doctor;
	}

	private HH_Doctor FreeDoctor(string specialty, bool professor)
	{
		foreach (HH_Doctor doctor in doctors)
		{
			if (doctor.Free && doctor.professor == professor && (professor || doctor.specialty == specialty))
			{
				return doctor;
			}
		}
		return null;
	}

	public void RegisterButtons(GameObject doctorBtn, GameObject professorBtn, string specialty, GameObject inactiveDoctor)
	{
		UnregisterButtons(doctorBtn, professorBtn);
		CallButtons buttons = new CallButtons();
		buttons.doctor = doctorBtn;
		buttons.professor = professorBtn;
		buttons.inactiveDoctor = inactiveDoctor;
		buttons.specialty = specialty;
		callButtons.Add(buttons);
		UpdateButtons();
	}

	public void UnregisterButtons(GameObject doctorBtn, GameObject professorBtn)
	{
		for (int i = callButtons.Count - 1; i >= 0; i--)
		{
			if (callButtons[i].doctor == doctorBtn)
			{
				if (callButtons[i].inactiveDoctor)
				{
					callButtons[i].inactiveDoctor.SetActive(false);
				}
				callButtons.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Called whenever a doctor is sent out or comes free.
	/// </summary>
	public void UpdateButtons()
	{
		bool professorFree = FreeDoctor(null, true) != null;
		foreach (CallButtons buttons in callButtons)
		{
			bool doctorFree = FreeDoctor(buttons.specialty, false) != null;
			buttons.doctor.SetActive(doctorFree);
			buttons.professor.SetActive(professorFree);
			if (buttons.inactiveDoctor)
			{
				buttons.inactiveDoctor.SetActive(!doctorFree);
			}
		}
	}
}
