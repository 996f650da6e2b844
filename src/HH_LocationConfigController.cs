using System.Xml;

/// <summary>
/// Per-location tuning, kept in "Config/&lt;Location&gt;/Location" as XmlHelper parameters
/// (&lt;basicPatientPrice value="20"/&gt;), applied to the loaded location's controllers.
/// </summary>
public static class HH_LocationConfigController
{
	public static void LoadConfig(string locationName)
	{
		XmlNode config = XmlHelper.GetXmlDocument("Config/" + locationName + "/Location").DocumentElement;
		HH_PatientController.Instance.basicPatientPrice = XmlHelper.GetIntParam(config, "basicPatientPrice");
		HH_PatientController.Instance.hpBasedPatientPrice = XmlHelper.GetIntParam(config, "hpBasedPatientPrice");
		HH_DoctorController.Instance.RewardForCombo = XmlHelper.GetIntParam(config, "RewardForCombo");
	}
}
