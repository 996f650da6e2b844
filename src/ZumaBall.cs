/*
 * Visual for one ball pair: two ball sprites and a connecting line, recoloured together from a
 * ZumaColorInfo. Awake must find the children "0", "1" and "line" before SetColor runs.
 */
using UnityEngine;

public class ZumaBall : MonoBehaviour {
	
	private Transform _first;
	private Transform _second;
	public Transform firstBall;
	public Transform secondBall;
    public GameObject[] Glows;
	private tk2dSprite ball0;
	private tk2dSprite ball1;
	private tk2dSlicedSprite line;
    public ZumaColorInfo color;
	
	public bool active
	{
		get {
			return this.gameObject.activeSelf;
		}
		set {
			this.gameObject.SetActive(value);
		}
	}
	
	void Awake()
	{
		ball0 = transform.FindChild("0").GetComponent<tk2dSprite>();
		ball1 = transform.FindChild("1").GetComponent<tk2dSprite>();
		line = transform.FindChild("line").GetComponent<tk2dSlicedSprite>();
		
	}
	
	public void SetColor(ZumaColorInfo info, bool isSlowMotion)
	{
        color = info;

        // Glows are visible only in slow motion, tinted with the colour.
        foreach (GameObject glow in Glows)
        {
            glow.SetActive(isSlowMotion);
            glow.GetComponent<tk2dSprite>().color = info.color;
        }

		ball0.spriteId = isSlowMotion ? info.slowMoBallSpriteId : info.ballSpriteId;
        ball1.spriteId = ball0.spriteId;
		// The line sprite stays the same in both modes.
		line.spriteId = info.lineSpriteId;
	}
}
