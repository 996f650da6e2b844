using System;
using System.Xml.Serialization;

/// <summary>
/// One patient of a level file: &lt;Patient Time="20" Type="0" Disease="au_cold" Orders="item:pills sr:xray"/&gt;.
/// Time is in tenths of a second from the level start, Type indexes
/// HH_PatientController.patientPrefabs, and each Orders entry is one order of the bed, its parts
/// joined by commas.
/// </summary>
[Serializable]
[XmlType("Patient")]
public class HH_PatientOrder
{
	[XmlAttribute]
	public int Time;
	[XmlAttribute]
	public int Type;
	[XmlAttribute]
	public string Disease;
	[XmlAttribute]
	public string[] Orders = new string[0];
}
