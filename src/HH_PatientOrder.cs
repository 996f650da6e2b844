using System;
using System.Xml.Serialization;

/// <summary>
/// One patient of a level file: &lt;Patient Time="20" Type="0" Disease="au_cold"&gt; with its bed orders
/// in &lt;Orders&gt;&lt;Order&gt;item:pills&lt;/Order&gt;&lt;/Orders&gt;. Time is in tenths of a second from the level
/// start, Type indexes HH_PatientController.patientPrefabs, and an order's parts ("item:id",
/// "sr:id", "analysis") are joined by commas.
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
	[XmlArrayItem("Order")]
	public string[] Orders = new string[0];
}
