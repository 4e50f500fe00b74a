/*
 * Keeps a nitro button enabled only while the player's car nitro has not been executed and is at
 * least half full. On enter it raises a nitro start event under the same condition. While nitro is
 * off, each frame tints the shared radial progress bar: the super color when full, the normal
 * color otherwise. Start makes the first instance the Singleton and caches the UIButton on this
 * object.
 */
using UnityEngine;

public class StartNitroAction : Action
{
	public static StartNitroAction Singleton { get; private set; }

	public Action onStartAction;

	public GameObject normalButton;

	public GameObject powerButton;

	private UIButton _btn;

	public StartNitroAction()
	{
	}

	public override void OnEnter()
	{
		if (!GameManager.Player.car.nitro.isExecuted)
		{
			if (GameManager.Player.car.nitro.isHalfFullCapacity)
			{
				Events.instance.Raise(new NitroStartEvent(GameManager.Player.car.nitro));
			}
		}
	}

	private void Start()
	{
		if (Singleton == null)
		{
			StartNitroAction.Singleton = this;
		}
		this._btn = base.GetComponent<UIButton>();
	}

	private void Update()
	{
		// Returning here with no car leaves the button in whatever enabled state it had last.
		if (GameManager.Player.car == null)
		{
			return;
		}
		if (GameManager.Player.car.nitro != null)
		{
			if (!GameManager.Player.car.nitro.isOn)
			{
				NitroRadialProgressbarAction.Singleton.sprite.color = ((!GameManager.Player.car.nitro.isFullCapacity) ? NitroRadialProgressbarAction.Singleton.nitroNormal : NitroRadialProgressbarAction.Singleton.nitroSuper);
			}
		}
		if (GameManager.Player.car.nitro != null && !GameManager.Player.car.nitro.isExecuted && GameManager.Player.car.nitro.isHalfFullCapacity)
		{
			this._btn.isEnabled = true;
		}
		else
		{
			this._btn.isEnabled = false;
		}
	}
}
