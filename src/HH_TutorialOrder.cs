using System;
using System.Xml.Serialization;

/// <summary>
/// One tutorial of a level file: &lt;Tutorial Time="10" ID="au_1"/&gt;. Time is in tenths of a second
/// from the level start, or HH_Constants.UpgradeTutorialTimeCode for the upgrade screen; ID names an
/// HH_Tutorial of the location ("" or "none": no tutorial).
/// </summary>
[Serializable]
[XmlType("Tutorial")]
public class HH_TutorialOrder
{
	[XmlAttribute]
	public int Time;
	[XmlAttribute]
	public string ID;
}
