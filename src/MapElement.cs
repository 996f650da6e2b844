/*
 * Base for clickable map items. Awake takes the button's press sound and keeps it, so the sound
 * plays only while enabledToPress is true. Enable and Disable set that flag and refresh hover
 * through OnEnable. The click handler is subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

public abstract class MapElement : MonoBehaviour {
	
	public int number = 0;
	
	protected tk2dButton button;
	protected Collider collider;
	
	private AudioClip stealedButtonSound;
	
	private bool _enabledValue;
	
	protected bool enabledToPress{
		get { return _enabledValue; }
		set {
			_enabledValue = value;
			if (button)
				button.buttonPressedSound = value ? stealedButtonSound : null;
		}
	}
	
	protected virtual void Awake(){
		button = GetComponent<tk2dButton>();
		collider = GetComponent<Collider>();
		button.ButtonPressedEvent += OnClick;
		
		stealedButtonSound = button.buttonPressedSound;
		button.buttonPressedSound = null;
	}

	protected virtual void OnDestroy(){
		if (button) button.ButtonPressedEvent -= OnClick;
	}
	
	protected abstract void OnClick(tk2dButton source);
	
	protected abstract void OnUnlockConfirm(bool success);
	
	public virtual void OnEnable(){
		// An item numbered -1 keeps its hover setting unchanged.
		if (number != -1)
		{
			var uiItem = GetComponent<tk2dUIItem>();
			if (uiItem)
				uiItem.isHoverEnabled = enabledToPress;
		}
	}
	
	public virtual void Enable()
	{
		enabledToPress = true;
		OnEnable();
	}
	
	public virtual void Disable()
	{
		enabledToPress = false;
		OnEnable();
	}
	
	public virtual void Activate(){}
}
