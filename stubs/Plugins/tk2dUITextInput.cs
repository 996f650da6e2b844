// Stand-in for 2D Toolkit's tk2dUITextInput: a click on its collider focuses it, typed characters go into Text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public string Text = "";

	bool focused;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			focused = tk2dButton.UnderMouse(gameObject);
		}
		if (!focused)
		{
			return;
		}
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (Text.Length > 0)
				{
					Text = Text.Substring(0, Text.Length - 1);
				}
			}
			else if (c != '\n' && c != '\r')
			{
				Text += c;
			}
		}
	}
}
