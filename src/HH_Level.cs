using System.IO;
using System.Xml.Serialization;

/// <summary>
/// A level's data, read from the XML text of "Levels/&lt;Location&gt; &lt;n&gt;". The schedules are in
/// tenths of a second from the level start, in time order; LevelLength is in seconds.
/// </summary>
public class HH_Level
{
	public int Target;
	public int StarTarget;
	public float LevelLength;
	[XmlArrayItem("ID")]
	public string[] ObjectIDsToDisable = new string[0];
	public HH_PatientOrder[] Patients = new HH_PatientOrder[0];
	[XmlArrayItem("Time")]
	public int[] HarmfulConditions = new int[0];
	public HH_TutorialOrder[] Tutorials;

	public static HH_Level LoadFromText(string text)
	{
		return (HH_Level)new XmlSerializer(typeof(HH_Level)).Deserialize(new StringReader(text));
	}

	public bool TargetReached()
	{
		return HH_PointsController.Instance.Points >= Target;
	}

	public bool StarTargetReached()
	{
		return HH_PointsController.Instance.Points >= StarTarget;
	}
}
