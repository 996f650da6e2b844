/*
 * One pair in the Zuma chain, stored in a linked list. Each pair holds a scalar path position that
 * the controller maps to world points for its two balls. Changing Type recolours the pair through
 * the controller's colour table. When a pair is removed by DestroyInChain, it spawns tinted
 * particles and can switch on slow motion.
 */
using UnityEngine;

public class ZumaBallPair : ZumaRaycastable {
	
	public float position;
    [HideInInspector]
    public bool destroyNextStep;
	
	public System.Collections.Generic.LinkedListNode<ZumaBallPair> linkedListItem;

    private int _type;
    public int Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            CurrBalls.SetColor(ZumaController.instance.colors[_type], isSlowMotion);
        }
    }
	
    public bool isSlowMotion = false;
	
	public ZumaBall CurrBalls;
	
	private Transform firstBall {get { return CurrBalls.firstBall; }}
	private Transform secondBall {get { return CurrBalls.secondBall; }}
	
	private Vector3 firstBallPosition 
	{
		set 
		{
			CurrBalls.firstBall.position = value;
		}
	}
	private Vector3 secondBallPosition 
	{
		set 
		{
			CurrBalls.secondBall.position = value;
		}
	}
	
	
	internal bool attachedToNext;
	
	void Start () {
		if (linkedListItem.Next != null)
		{
			// Places this pair minBallDistance behind the next node: next at 3 with distance 0.5
			// gives 2.5.
			position = linkedListItem.Next.Value.position - ZumaController.instance.minBallDistance;
			// Values above 5 are reset to the path start.
			if (position > 5f)
			{
				position = 0f;
			}
		}
		CurrBalls.active = true;
		
		 // Snaps into place once; after that, Update eases toward the targets.
		 firstBallPosition = ZumaController.instance.Interpolate(position, 0);
		 secondBallPosition = ZumaController.instance.Interpolate(position, 1);
	}

	void Update () {
		// Moves each frame a deltaTime × 10 share of the remaining gap.
		firstBallPosition = Vector3.Lerp(firstBall.position, ZumaController.instance.Interpolate(position, 0), Time.deltaTime * 10);
		secondBallPosition = Vector3.Lerp(secondBall.position, ZumaController.instance.Interpolate(position, 1), Time.deltaTime * 10);
	}
	
	public void GrowHitzone(float coef)
	{
		SphereCollider[] colliders = GetComponentsInChildren<SphereCollider>();
		foreach(SphereCollider col in colliders)
		{
			// Repeated calls compound: coefficients 2 and 2 give four times the radius.
			col.radius *= coef;
		}
		
	}
	
		private bool isQuit = false;
	
	private void OnApplicationQuit()
	{
		isQuit = true;
	}
	
	void OnDestroy()
	{
		// Skips game logic when the object is destroyed by application shutdown.
		if (isQuit)
		{
			return;
		}
		if (destroyedInChain)
		{
			if (isSlowMotion)
			{
				ZumaController.instance.slowMotion = true;
			}
			SetupDestroyParticle(firstBall);
			SetupDestroyParticle(secondBall);
		}
		ZumaController.instance.CheckForGameEnd();
	}

    private void SetupDestroyParticle(Transform ball)
    {
        GameObject particle  = HF_Particles.Spawn("OnZumaBallDestroy", ball, false);
        // Reparents the particle so it no longer follows this ball's transform.
        particle.transform.parent = ZumaController.instance.toDestroyParent;
        foreach (ParticleSystem system in particle.GetComponentsInChildren<ParticleSystem>())
        {
           system.startColor  = CurrBalls.color.color;
        }        
    }

	public override void OnRaycast (int colorType)
	{
        // Sound plays only when the colour actually changes.
        if (Type != colorType)
        {
			Type = colorType;
			HH_AudioController.Play(ZumaController.instance.Ball_Swap_Color, false, 0f);
		}
	}
    
	private bool destroyedInChain;
	public enum MovingDirection {None, Forward, Backward};
	public MovingDirection movingDirection = MovingDirection.None;
	public void DestroyInChain()
	{
		// Set before Destroy so OnDestroy spawns particles only for chain removals.
		destroyedInChain = true;
		Destroy(gameObject);
	}
}
