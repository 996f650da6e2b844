using System;

/// <summary>
/// A patient's disease. spriteName is "disease_&lt;specialty&gt;_&lt;name&gt;"; the specialty names the
/// doctor who treats it. Damage is the health, out of the patient's MaxHP, lost each second while
/// the patient waits.
/// </summary>
[Serializable]
public class HH_Disease
{
	public string ID;
	public string spriteName;
	public float Damage;
	public bool IsInfectious;
	public bool IsUnidentified;
	public bool IsUnique;
}
