/*
 * Sprite ids for normal and slow-motion balls, the line, and the tint.
 */
using UnityEngine;

[System.Serializable]
public class ZumaColorInfo {
	public int ballSpriteId;
	public int slowMoBallSpriteId;
	public int lineSpriteId;
	public Color color;
}
