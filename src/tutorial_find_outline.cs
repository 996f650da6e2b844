/*
 * On enable, finds the object named by direction and moves the tutorial's first outline onto it at
 * the given offset and scale.
 */
using UnityEngine;

public class tutorial_find_outline : MonoBehaviour
{
	public string direction;

	public Vector3 offset;

	private HH_TutorialItem tutorial;

	private void OnEnable()
	{
		this.tutorial = base.GetComponent<HH_TutorialItemInfoClick>();
		if (this.tutorial.glowingObjects.Length == 0)
		{
			// Makes room for one glowing object so slot 0 can be filled.
			this.tutorial.glowingObjects = new GameObject[1];
		}
		if (this.tutorial.glowingObjects.Length > 0)
		{
			this.tutorial.glowingObjects[0] = GameObject.Find(this.direction);
			this.tutorial.outlines[0].transform.position = this.tutorial.glowingObjects[0].transform.position + this.offset;
			// Scale is matched to the found object's world scale, and the outline is then parented
			// to it so it follows that object.
			this.tutorial.outlines[0].transform.localScale = this.tutorial.glowingObjects[0].transform.lossyScale;
			this.tutorial.outlines[0].transform.parent = this.tutorial.glowingObjects[0].transform;
		}
	}

	private void Start()
	{
	}
}
