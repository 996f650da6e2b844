using UnityEngine;

/// <summary>
/// Marks a logo whose tk2dSpriteFromTexture shows a localized texture; HF_Logo only looks it up.
/// </summary>
public class HF_LocalizableSpriteFromTextureLogo : MonoBehaviour
{
}
