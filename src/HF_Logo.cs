/*
 * Plays one logo as a timed fade: after a delay the sprite's alpha goes from 0 to 1, holds, then
 * falls back to 0. It then activates the next logo, or for the last one asks HF_LogosBuilder to
 * launch the game, and destroys its own GameObject. Only a logo marked isFirst starts on its own,
 * and each later one waits for the one before to call Activate.
 */
using UnityEngine;
using System;

public class HF_Logo : MonoBehaviour 
{
	public float m_appearTime = 1.0f;
	public float m_showTime = 1.0f;
	public float m_hideTime = 1.0f;
	public float m_delayTime = 0.0f;
	public HF_Logo nextLogo;
	public bool isFirst = false;

	private tk2dSprite _sprite;
	private tk2dSpriteFromTexture _spriteFromTexture;
	private HF_LocalizableSpriteFromTextureLogo _localizableSprite;

	private tk2dSprite sprite
	{
		get
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<tk2dSprite>();
			}
			return _sprite;
		}
	}

	private tk2dSpriteFromTexture spriteFromTexture
	{
		get
		{
			if (_spriteFromTexture == null)
			{
				_spriteFromTexture = GetComponent<tk2dSpriteFromTexture>();
			}
			return _spriteFromTexture;
		}
	}

	public HF_LocalizableSpriteFromTextureLogo localizableSprite
	{
		get
		{
			if (_localizableSprite == null)
			{
				_localizableSprite = GetComponent<HF_LocalizableSpriteFromTextureLogo>();
			}
			return _localizableSprite;
		}
	}

    /// <summary>
    /// -1 means not started; 0 is appear, 1 show, 2 hide, and stepping past 2 ends the sequence.
    /// </summary>
    int state = -1;

    float currentTimeMultiplier;
	float startTime;
	Color startFade;
	Color endFade;

	readonly Color ZeroFade = new Color(1, 1, 1, 0);
	readonly Color FullFade = new Color(1, 1, 1, 1);

	void Start () 
    {
        sprite.color = new Color(0f, 0f, 0f, 1);
        if (isFirst)
            Activate();
	}

    public void Activate()
    {
        Invoke("OnStart", m_delayTime);
    }

    void OnStart()
    {
        state = -1;
        OnNextState();
    }

    void SwitchState(int state, float timeMultiplier, Color startFade, Color endFade)
	{
        this.state = state;
        this.currentTimeMultiplier = timeMultiplier;
        this.startFade = startFade;
        this.endFade = endFade;
        startTime = Time.time;
    }

	void OnNextState()
	{
		// From state 2 the next value is 3, which falls to the default case and finishes the logo.
		int nextState = state + 1;
		switch (nextState)
		{
            case 0:
                SwitchState(nextState, m_appearTime, ZeroFade, FullFade);
                break;
            case 1:
                SwitchState(nextState, m_showTime, FullFade, FullFade);
                break;
            case 2:
                SwitchState(nextState, m_hideTime, FullFade, ZeroFade);
                break;
            default:
                OnStatesEnd();
                break;
		}
	}

	void OnStatesEnd()
	{
		if (nextLogo == null)
		{
			HF_LogosBuilder.Instance.LaunchGame();
		}
		else
		{
			nextLogo.Activate();
		}
        UnityEngine.Object.Destroy(gameObject);
    }

    void LateUpdate() 
    {
        // Nothing animates until the texture source has a texture.
        if (sprite == null || spriteFromTexture.texture == null) return;

        // The phase value multiplies elapsed time, so 2 finishes a step in 0.5 s and 0.5 takes 2
        // s. Before Activate the multiplier is 0, so lerp stays 0 and no step advances.
        var lerp = (Time.time - startTime) * currentTimeMultiplier;
        sprite.color = Color.Lerp(startFade, endFade, lerp);
        if (lerp >= 1)
        {
            OnNextState();
        }
    }
}
