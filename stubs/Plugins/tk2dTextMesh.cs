// Stand-in for 2D Toolkit's tk2dTextMesh: text is the label's visible text.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
}
