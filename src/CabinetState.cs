/// <summary>
/// Steps of a cabinet's work on one patient; Free comes first, as a new cabinet is free.
/// </summary>
public enum CabinetState
{
	Free,
	PatientArrivalAnimation,
	WorkAnimation,
	WorkFinishedAnimation,
	WaitForNurse
}
