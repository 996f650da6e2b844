// Stand-in for 2D Toolkit's tk2dSpriteFromTexture: a sprite made from the assigned texture.
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
}
