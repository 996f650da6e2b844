// Stand-in for 2D Toolkit's tk2dUI widgets (manager, item, hover item, mask, scrollbar, progress bar).
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
}

public class tk2dUIItem : MonoBehaviour
{
	public bool isHoverEnabled;
}

public class tk2dUIHoverItem : MonoBehaviour
{
}

public class tk2dUIMask : MonoBehaviour
{
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public int GetCurrentContentNumber()
	{
		return 0;
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}
