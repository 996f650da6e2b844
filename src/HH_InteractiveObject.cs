/*
 * Base behaviour for clickable and draggable scene objects. Each one adds itself to the static
 * Interactables list on Awake and removes itself on destroy, so controllers can find objects by ID
 * or type. OnDown sends a press either to OnInteraction or, for drag-type objects, disables the
 * collider and hands the object to HH_InteractionController.Dragging. Hover feedback scales the
 * object through HH_Scale by a multiplier based on its largest sprite dimension. The static
 * StopTime and ResumeTime freeze the clock read through GetTime and block input for every object
 * except one exception.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class HH_InteractiveObject : HH_Entity
{
	// The base class of an interactive object.
	// It could be clicked or dragged...
	// Seat, Waiting room, Bath, Bed, Garbage, Paper etc
	// For variety of properties of patients it has function OnDown:

	// Properties:
	public HH_InteractionType Interaction;
	public HH_PathingVertex AssociatedVertex;
	public HH_PathingVertex PatientAnchor;
	public HH_PathingVertex ChildAnchor;
	public Transform taskIconTransform;
	/// <summary>
	/// Added by the interaction controller to the dragged object's position each frame.
	/// </summary>
	public Vector3 DraggingOffset = Vector3.zero;
	public bool scaleOnSelectionActive = true;
	protected int upgradeLevel = 0;
	public GameObject[] UpgradeLevels;
	/// <summary>
	/// DisableOnLevel turns these off and EnableOnLevel turns them back on; the enable list below
	/// is switched the opposite way.
	/// </summary>
	public GameObject[] ObjectsToDisableWhenIdIsBanned;
	public GameObject[] ObjectsToEnableWhenIdIsBanned;
    [SerializeField]
    private float _scaleOnBecameImage = 1f;
    [SerializeField]
    protected Vector3 offsetOnBecameImage = Vector3.zero;

    /// <summary>
    /// The one object whose time keeps running, and whose allowed interaction still works, while
    /// StopTime is in effect.
    /// </summary>
    public static HH_InteractiveObject TimeBlockException;
    private static bool timeBlock = false;
    private static HH_InteractionType allowedInteractionType = HH_InteractionType.SingleClick;

    // Handlers
    public System.Action OnDraggingInteraction;
    public System.Action OnDownInteraction;
    public System.Action OnDownImmediately;
    [HideInInspector] public int TaskCount = 0;

	/// <summary>
	/// Computed once in Awake from sprite sizes and used by GrowUp.
	/// </summary>
	private float _scaleMultiplier;
	private HH_Scale _scale;

	/// <summary>
	/// Shared by every interactable and scanned by the controllers; ClearAll empties it.
	/// </summary>
	public static List<HH_InteractiveObject> Interactables = new List<HH_InteractiveObject>();

    private static float blockStartTime = 0;

    public static void StopTime(HH_InteractiveObject exception = null, HH_InteractionType exceptionInteractionType = HH_InteractionType.SingleClick, bool patientsBlocked = true)
    {
        TimeBlockException = exception;
        allowedInteractionType = exceptionInteractionType;
        HH_InteractivePatient.allBlocked = patientsBlocked;
        // A repeated StopTime changes the exception and interaction type but keeps the first start
        // time, so the frozen clock does not move between nested calls.
        if (!timeBlock)
        {
            blockStartTime = Time.time;
        }
        timeBlock = true;
    }

    public static void ResumeTime()
    {
        // TimeBlockException is left set, which has no effect because every check also requires
        // timeBlock.
        timeBlock = false;
        HH_InteractivePatient.allBlocked = false;
    }

    protected float GetTime()
    {
        // Example: if time stopped at 10 s, a blocked object still reads 10 at 15 s, while the
        // exception reads 15.
        if (timeBlock && this != TimeBlockException)
        {
            return blockStartTime;
        }
        return Time.time;
    }

    protected bool Blocked()
    {
        return timeBlock && this != TimeBlockException;
    }

    protected bool Blocked(HH_InteractionType interactionType)
    {
        // Even the exception is blocked for types other than allowedInteractionType. For example,
        // StopTime(bed, SingleClick) lets that bed take single clicks and blocks its other
        // interaction types.
        return timeBlock && (Blocked() || allowedInteractionType != interactionType);
    }

    protected virtual void Awake()
    {
        // Registration comes before the sprite scan, so the object is listed even if its sprites
        // log errors.
        Interactables.Add(this);
        List<tk2dSprite> sprites = GetComponentsInChildren<tk2dSprite>(true).ToList();
        if (GetComponent<tk2dSprite>() != null)
        {
            sprites.Add(GetComponent<tk2dSprite>());
        }
        // Takes the largest width or height across all sprites, including inactive children; for
        // sprites sized 1.2×0.8 and 0.5×2 the result is 2. It stays 0 when no sprite has a current
        // frame.
        float maxDimension = 0;
        foreach (tk2dSprite sprite in sprites)
        {
            if (sprite.CurrentSprite == null)
            {
                Debug.LogError("CurrentSprite is null: " + sprite.name);
                continue;
            }
            if (sprite.GetBounds().size.x > maxDimension)
            {
                maxDimension = sprite.GetBounds().size.x;
            }
            if (sprite.GetBounds().size.y > maxDimension)
            {
                maxDimension = sprite.GetBounds().size.y;
            }
        }
        _scaleMultiplier = HH_Constants.ScaleMultiplierOnSelectionDepended(maxDimension);
    }

    protected virtual void OnDestroy()
    {
        if (Interactables != null)
        {
            Interactables.Remove(this);
        }
    }

    public static void ClearAll()
    {
        // Unity's Destroy is deferred, so the list is cleared here first; the later OnDestroy
        // removals then find nothing to remove.
        foreach (HH_InteractiveObject entity in Interactables)
        {
            if (entity)
            {
                Destroy(entity.gameObject);
            }
        }
        Interactables.Clear();
    }

	public HH_Scale Scale
    {
		get 
        {
			// Fetched lazily, and an HH_Scale component is added when the object has none.
			if (_scale == null)
            {
				_scale = GetComponent<HH_Scale>();

				if (!_scale)
                {
					_scale = gameObject.AddComponent<HH_Scale>();
				}
			}
			return _scale;
		}
	}

    // By default, ID returns string.Empty. It must be overriden in interactable object
    public virtual string ID
    {
        get 
        {
            return string.Empty;
        }
    }

    public virtual string IDIfEnabled
    {
        get
        {
            // `.activeSelf` field doesn't take into account changes in parent object,
            // so we need to check parent manually
            if (gameObject.activeSelf == false || transform.parent.gameObject.activeSelf == false)
            {
                return string.Empty;
            }

            return ID;
        }
    }

    public virtual int Prc
    {
        get
        {
            return -1;
        }
    }

    public virtual int PrcIfEnabled
    {
        get
        {
            // Checks only the object's own active flag, unlike IDIfEnabled, which also checks the
            // parent.
            if (gameObject.activeSelf == false)
            {
                return -1;
            }

            return Prc;
        }
    }

	public virtual void OnDown()
    {
        // The block check always uses SingleClick, even for objects that start a drag.
        if (Blocked(HH_InteractionType.SingleClick))
        {
            return;
        }

        if (OnDownImmediately != null)
        {
            OnDownImmediately();
        }

		if (Interaction == HH_InteractionType.SingleClick)
        {
			OnInteraction();
		} 
        else
        {
			// With the collider off, raycasts during the drag pass through this object to whatever
			// lies below; the controller turns it back on at release.
			collider.enabled = false;
			HH_InteractionController.Instance.Dragging = this;
			OnDragging();
		}
	}

	public virtual bool DoNotScale()
    {
		return false;
	}

	public virtual void OnInteraction()
    {
	}

	public virtual bool OnInteraction(HH_InteractiveObject dropped)
    {
		return false;
	}

	public virtual void OnDragging()
    {
	}

	public virtual void OnDropped()
    {
	}

	public virtual void OnChildDown(GameObject child)
    {
	}

	public virtual bool OnSelectionOver(HH_InteractiveObject couldBeDropped)
    {
		return false;
	}

	public virtual void OnSelectionActive()
    {
		// Subclasses that return true from DoNotScale get no hover growth.
		if (this.DoNotScale())
        {
			return;
		}
        GrowUp();
    }

	public virtual void GrowUp()
	{
		// Hover scale is StartValue times the multiplier computed in Awake; GrowDown restores
		// StartValue.
		Scale.Set(Scale.StartValue * _scaleMultiplier);
	}

	public virtual void GrowDown()
	{
		Scale.Set(Scale.StartValue);
	}

    public virtual void OnSelectionLost()
    {
		GrowDown();
	}

    // Обработчик инвокается после любой успешной операции, в этот момент можно сделать начисление очков и т.п.
    protected virtual void OnDraggingSuccess()
    {
        if (OnDraggingInteraction != null)
        {
            OnDraggingInteraction();
        }
    }

    /// <summary>
    /// Subclasses call this after a successful press; HH_ComboInteractiveObject calls it from
    /// OnNurseInteraction.
    /// </summary>
    protected virtual void OnDownSuccess()
    {
        if (OnDownInteraction != null)
        {
            OnDownInteraction();
        }
    }

	public virtual void Destroy()
	{
		Destroy(gameObject);
	}

    /// <summary>
    /// A positive t keeps x, while zero or a negative t mirrors it; y is kept and z is always 0.
    /// For example, an offset of (0.3, 0.1, 5) with t = -1 gives (-0.3, 0.1, 0).
    /// </summary>
    public Vector3 GetOffset(int t) {
        if (t > 0) {
            return new Vector3(offsetOnBecameImage.x, offsetOnBecameImage.y, 0);
        }
        return new Vector3(-offsetOnBecameImage.x, offsetOnBecameImage.y, 0); 

    }

    public void OnBecameImage(bool hasSecond = false, bool isSecond = true)
    {
        // Removes the collider, rescales the object, destroys its particle emitters and finally
        // this component, leaving a static visual.
        if (collider)
        {
            Destroy(collider);
        }
		Scale.Value = Vector2.one * HH_Constants.ScaleMultiplierOnBecameImage * _scaleOnBecameImage;

        var particles = gameObject.GetComponentsInChildren<ParticleEmitter>(true);
        foreach (ParticleEmitter p in particles)
        {
            if (p != null)
            {
                Destroy(p.gameObject);
            }
        }

        // Destroying this component runs OnDestroy, which removes it from Interactables.
        Destroy(this);
    }

    public void SetUpgradeLevel(int level)
    {
        // The level is stored even when out of range. For example, with three entries, level 1
        // activates only index 1, level 3 leaves the visuals unchanged, and -1 deactivates all of
        // them.
        upgradeLevel = level;
        if (level >= UpgradeLevels.Length)
        {
            return;
        }
        for (int i = 0; i < UpgradeLevels.Length; i++)
        {
            UpgradeLevels[i].SetActive(level == i);
        }
    }

    public virtual void DisableOnLevel()
    {
        gameObject.SetActive(false);
        foreach (GameObject objectToDisable in ObjectsToDisableWhenIdIsBanned)
        {
            if (objectToDisable)
            {
                // Upgrade widgets reload their config and profile before their container is
                // deactivated.
                HH_UIUpgrade[] uiUpgrades = objectToDisable.GetComponentsInChildren<HH_UIUpgrade>(true);
                foreach (HH_UIUpgrade uiUpgrade in uiUpgrades)
                {
                    uiUpgrade.LoadFromConfig();
                    uiUpgrade.LoadFromProfile();
                }
                objectToDisable.SetActive(false);
            }
            else
            {
                Debug.Log("Can't find BannedObjects GO for object named as: " + transform.name);
            }
        }

        foreach (GameObject objectToEnable in ObjectsToEnableWhenIdIsBanned)
        {
            if (objectToEnable)
            {
                objectToEnable.SetActive(true);                
            }
            else
            {
                Debug.Log("Can't find EnableObjects GO for object named as: " + transform.name);
            }
        }
    }

    // Different from Disable on level because it keeps interactable worth (repair, bank, etc...)
    public void DisableUpgrading()
    {
        foreach (GameObject objectToDisable in ObjectsToDisableWhenIdIsBanned)
        {
            if (objectToDisable)
            {
                HH_UIUpgrade[] uiUpgrades = objectToDisable.GetComponentsInChildren<HH_UIUpgrade>(true);
                foreach (HH_UIUpgrade uiUpgrade in uiUpgrades)
                {
                    uiUpgrade.LoadFromConfig();
                    uiUpgrade.LoadFromProfile();
                    uiUpgrade.ApplyUpgrade(-1);
                }
                // A linked object is deactivated only when it holds at least one HH_UIUpgrade;
                // otherwise it stays active after its widgets are reset.
                if (uiUpgrades.Length > 0)
                {
                    objectToDisable.SetActive(false);
                }
            }
            else
            {
                Debug.Log("Can't find BannedObjects GO for object named as: " + transform.name);
            }
        }
    }

    public virtual void EnableOnLevel()
    {
        // Reverses DisableOnLevel without reloading any upgrade widgets.
        gameObject.SetActive(true);
        foreach (GameObject objectToDisable in ObjectsToDisableWhenIdIsBanned)
        {
            if (objectToDisable)
                objectToDisable.SetActive(true);
            
        }
        foreach (GameObject objectToEnable in ObjectsToEnableWhenIdIsBanned)
        {
            if (objectToEnable)
                objectToEnable.SetActive(false);
        }
    }

    protected void StopAnimationIfPlaying(HH_Animations animationToStop)
    {
        // Handles a null reference and an animation that is already stopped.
        if (animationToStop && animationToStop.isPlaying)
        {
            animationToStop.Stop();
        }
    }
}
