/*
 * Runs a timed hyper state for a car, polled each frame from DestructionBar.Singleton. When the
 * bar turns hyper, it disables the FlashController, raises the crash handler's maxDamage and
 * starts the particles; with invincibility it also sets armor to 100 and shows the placeholder.
 * After time seconds, unless holdTimer is set, it re-enables the FlashController, hides the bar's
 * hyper object, lowers the car's CurrentDamage by damageIncrease, stops the particles, zeroes the
 * bar and restores defaultArmor. Sibling components are fetched in Start, so they must sit on the
 * same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class HyperMode : MonoBehaviour
{
	public MeshRenderer[] renderers;
	public Material hyperMaterial;
    private float timer = 0;
    private float time = 5;

    private Car car;

    private HealthController health;

	/// <summary>
	/// One container per renderer, capturing its original shared materials so they can be restored
	/// after being swapped for hyperMaterial.
	/// </summary>
	private List<MaterialContainer> startMaterialContainers = new List<MaterialContainer>();

	public float damageIncrease = 10f;

    private FlashController fc;

    private CrashHandler crashHandler;

	public bool invincibility = true;

	public bool isActive { get { return activated; } }

	void Start()
	{
        car = GetComponent<Car>();

        fc = GetComponent<FlashController>();

        health = GetComponent<HealthController>();

        crashHandler = GetComponent<CrashHandler>();

		if (goPlaceHolder)
		{
			goPlaceHolder.SetActive(false);
		}

        initMaterials();

        stopParticles();
    }

    bool activated = false;
	public GameObject goPlaceHolder;

	private void initMaterials()
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			startMaterialContainers.Add(new MaterialContainer(renderers[i]));
		}
	}

	private void changeMaterials()
	{
		for(int i = 0; i < startMaterialContainers.Count; i++)
		{
			startMaterialContainers[i].setMaterial(hyperMaterial);
		}
	}

	private void resetMaterials()
	{
		for (int i = 0; i < startMaterialContainers.Count; i++)
		{
			startMaterialContainers[i].reset();
		}
	}

	public void playParticles()
	{
        // Each system is rewound, activated, cleared and restarted from time zero with its
        // children, so repeated activations start fresh.
        for (int i = 0; i < particleSystem.Length; i++)
        {
            particleSystem[i].Simulate(0, true, true);
            particleSystem[i].gameObject.SetActive(true);
            particleSystem[i].Clear();
            particleSystem[i].time = 0;
            particleSystem[i].Play(true);
        }

	}

	public void stopParticles()
	{
        for (int i = 0; i < particleSystem.Length; i++)
        {
            particleSystem[i].gameObject.SetActive(false);
            particleSystem[i].Stop();
        }

	}
	
    public ParticleSystem[] particleSystem;

    public bool holdTimer = false;
    bool isParticlesPlaying = false;
	void Update()
	{
        if (DestructionBar.Singleton == null) return;
         
        // activated guards this block, so entering hyper applies the damage increase and armor
        // once, not on every frame.
        if(!activated && DestructionBar.Singleton.isHyper)
        {
            fc.enabled = false;
            activated = true;
            crashHandler.maxDamage += damageIncrease;

            if (!isParticlesPlaying)
            {
                playParticles();
                isParticlesPlaying = true;
            }

			if (invincibility)
			{
				health.armorPercent = 100;
				if (goPlaceHolder)
					goPlaceHolder.SetActive(true);
			}
		}

        if(activated)
        {
            timer += Time.deltaTime;
            // While holdTimer is true the timer keeps growing, so releasing it ends the hyper
            // state on the next frame.
            if(timer >= time && !holdTimer) 
            {
				if (goPlaceHolder)
					goPlaceHolder.SetActive(false);
               
                fc.enabled = true;
                activated = false;
                
                if(DestructionBar.Singleton.hyper != null)
                {
                    DestructionBar.Singleton.hyper.gameObject.SetActive(false);
                }

                car.CurrentDamage -= damageIncrease;

                if(isParticlesPlaying)
                {
                    stopParticles();
                    isParticlesPlaying = false;
                }

                // Clearing isHyper and the bar value stops the activation branch above from firing
                // again on the next frame.
                DestructionBar.Singleton.Value = 0;
                DestructionBar.Singleton.isHyper = false;
                timer = 0;

				if (invincibility)
				{
					health.armorPercent = health.defaultArmor;
				}
			}
        }

	}

	[System.Serializable]
	public class MaterialContainer
	{
		public MeshRenderer renderer;
		public Material[] materials;

		public MaterialContainer(MeshRenderer renderer)
		{
			this.renderer = renderer;
			this.materials = this.renderer.sharedMaterials;
		}

		public void reset()
		{
			renderer.sharedMaterials = materials;
		}

		public void setMaterial(Material material)
		{
			// Keeps the renderer's slot count but fills every slot with the one given material.
			Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
			for(int i = 0; i < newMaterials.Length; i++)
			{
				newMaterials[i] = material;
			}

			renderer.sharedMaterials = newMaterials;
		}
	}
}
