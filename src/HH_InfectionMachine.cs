/*
 * Scene infection source reached through a static Instance that is set on Awake and cleared on
 * destroy; it deals damage only while infectious patients exist.
 */
using UnityEngine;

public class HH_InfectionMachine : HH_InteractiveObject 
{
    public static HH_InfectionMachine Instance;

	[SerializeField]
	private string id;
    public float Damage;

    [HideInInspector]
    public float DamageMultiplier = 1;

	[HideInInspector]
	public int InfectiousPatients;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

	public override string ID
	{
		get
		{
			return this.id;
		}
	}

    public float CurrentDamage
    {
        get
        {
            // Example: Damage 2 and multiplier 1.5 give 3 while InfectiousPatients is at least 1;
            // with zero patients the result is 0.
            return InfectiousPatients > 0 ? Damage * DamageMultiplier : 0;
        }
    }
}
