/*
 * Flashes a car's meshes with a single material when the player car and an AI car collide, in
 * either direction. FlashRenderer snapshots each renderer's shared materials in init and swaps
 * between that snapshot and an all-flash array. init subscribes to the sibling CrashHandler's hit
 * event. A qualifying hit starts a timed flash coroutine, camera shake, sparks and a screen flash.
 * If the damaged car is not a chaser and the hit was heavy or lethal, it also triggers slow motion
 * and a zoom. OnEnable restores the original materials if a flash was cut off before its coroutine
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FlashController : MonoBehaviour
{

	CrashHandler _crashHandler;

	[System.Serializable]
	public class FlashRenderer
	{
		public MeshRenderer renderer;

		Material[] startMats;
		Material[] flashMaterials;
		
		/// <summary>
		/// Builds an array of the same length as the renderer's material slots, filled with the
		/// flash material. It also copies the current shared materials, so any materials assigned
		/// after init are not what a flash restores.
		/// </summary>
		public void init(Material flashMaterial)
		{
			if (renderer == null) return;
			startMats = new Material[renderer.sharedMaterials.Length];
			flashMaterials = new Material[renderer.sharedMaterials.Length];
			for(int i = 0; i < startMats.Length; i++)
			{
				startMats[i] = renderer.sharedMaterials[i];
				flashMaterials[i] = flashMaterial;
			}
		}
		
		public void flash(bool _value)
		{
			if (_value)
			{
				renderer.sharedMaterials = flashMaterials;
			}
			else
			{
				renderer.sharedMaterials = startMats;
			}
		}
		
	}
	
	public float time = 0.05f;
	public Material flashMaterial = null;
	public FlashRenderer[] flashObjectsl = null;
	
	private bool canReset = false;


	void Start()
	{
		// When a CarSkinController is present, init is not called here and must be invoked from
		// elsewhere before hits can flash. Each call to init subscribes onHitByOther to the
		// CrashHandler again.
		if (GetComponent<CarSkinController>() == null)
		{
			init();
		}
	}

	public void init()
	{
		_crashHandler = transform.GetComponent<CrashHandler>();
		if (_crashHandler)
		{
			_crashHandler.OnHitByOther += onHitByOther;
		}
		
		foreach (FlashRenderer renderer in flashObjectsl)
		{
			renderer.init(flashMaterial);	
		}
	}
	void OnEnable()
	{
		// canReset is still true only when the flash coroutine stopped before its restore step,
		// which happens if the object was deactivated during a flash.
		if (canReset)
		{
			foreach (FlashRenderer renderer in flashObjectsl)
				renderer.flash(false);
		}
	}

    void onHitByOther(float _damage, GameObject hitByGameObject){
		if (!enabled) return;
		
		bool isPlayerCarHit 	= gameObject == GameManager.Player.car.gameObject;
		bool isChaserCarHit 	= gameObject.GetComponent<AIChase>() != null;
		bool isEscaperCarHit 	= gameObject.GetComponent<AIEscape>() != null;
		bool isBossCarHit                   = gameObject.GetComponent<AIBoss>() != null;
		bool isTutorialCarHit 	= gameObject.GetComponent<AITutorial>() != null;

		bool isPlayerCarHitBy 	= hitByGameObject == GameManager.Player.car.gameObject;
		bool isChaserCarHitBy 	= hitByGameObject.GetComponent<AIChase>() != null;
		bool isEscaperCarHitBy 	= hitByGameObject.GetComponent<AIEscape>() != null;
		bool isBossCarHitBy 	= hitByGameObject.GetComponent<AIBoss>() != null;
		bool isTutorialCarHitBy = hitByGameObject.GetComponent<AITutorial>() != null;

		// Only collisions between the player car and a chaser, escaper, boss or tutorial car, in
		// either direction, produce feedback. AI-versus-AI hits are ignored.
		if ((isPlayerCarHit && isChaserCarHitBy) ||
			(isPlayerCarHit && isEscaperCarHitBy) ||
			(isEscaperCarHit && isPlayerCarHitBy)||
			(isChaserCarHit && isPlayerCarHitBy)  ||
			(isBossCarHit && isPlayerCarHitBy)  ||
			(isPlayerCarHit && isBossCarHitBy)  ||
			(isTutorialCarHit && isPlayerCarHitBy) ||
			(isPlayerCarHit && isTutorialCarHitBy)
			){

			StartCoroutine(startFlash());
			
			CameraManager.Shake.doShake();
	
			_crashHandler.playBigSparkParticle();

			if (FlashScreen.Singleton) FlashScreen.Singleton.play();

			
			HealthController healthController = GetComponent<HealthController>();
			// The hit's damage is rescaled against the player car's CurrentDamage through
			// Calculator.Map. The result is compared with 0.8 below.
			float damagePercentage = Calculator.Map(_damage, 0, GameManager.Player.car.CurrentDamage, 0, 1);
			
			// Slow motion is skipped whenever the car receiving this hit is a chaser, whatever the
			// damage.
			if(!isChaserCarHit)
				if (damagePercentage > 0.8f || healthController.currentHealth == 0)
				{
					GameManager.Pause.setState(false, 0.7f);
					CameraManager.Zoom.play(1);
					Events.instance.Raise(new TriggerSlowmotionEvent());
				}
		}
	}


	IEnumerator startFlash()
	{
		foreach (FlashRenderer renderer in flashObjectsl)
			renderer.flash(true);
		canReset = true;
		

		// The flash lasts time seconds, 0.05 by default, before the snapshot materials come back.
		yield return new WaitForSeconds(time);
		
		canReset= false;
		foreach (FlashRenderer renderer in flashObjectsl)
			renderer.flash(false);

	}

}
