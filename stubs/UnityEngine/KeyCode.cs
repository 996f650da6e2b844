// Stand-in for UnityEngine.KeyCode: the keys the game reads, with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8,
		Return = 13,
		Escape = 27,
		KeypadEnter = 271,
		RightAlt = 307,
		LeftAlt = 308
	}
}
