// Stand-in for 2D Toolkit's sprite classes (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite); art is blank.
using UnityEngine;

public class tk2dSpriteDefinition
{
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	static readonly tk2dSpriteDefinition blankDefinition = new tk2dSpriteDefinition();

	public Color color = Color.white;
	public int spriteId;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return blankDefinition; }
	}

	/// <summary>
	/// Ignores the name; 2D Toolkit switches the sprite to it.
	/// </summary>
	public void SetSprite(string name)
	{
	}

	public void UpgradeShading()
	{
	}

	/// <summary>
	/// Always zero-sized here.
	/// </summary>
	public Bounds GetBounds()
	{
		return new Bounds();
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipTopRight = new Vector2(1, 1);
}
