/*
 * Drives an FMOD engine sound from the car's speed. Start disables the component on AIBoss
 * objects, reads the car's top speed, loads the FMOD event with its RPM and Gear parameters,
 * places it at FMODManager's position and starts it; any missing piece logs an error and ends
 * setup. Update maps speed to RPM, moves a continuous gear value up or down against a threshold
 * and writes both parameters. OnDestroy stops and releases the event.
 */
using UnityEngine;


public class FMODCarAudioController : MonoBehaviour
{
    private FMOD.Studio.ParameterInstance parRPM;
    private FMOD.Studio.ParameterInstance parGear;
    private FMOD.Studio.EventInstance eventEngine;
	private Car car;

    /// <summary>
    /// Lower end of the speed range; nothing in this class assigns it, so it stays 0.
    /// </summary>
    private float carMinMaxSpeed;//per second
    private float carMaxMaxSpeed = 44.5f;//per second
    private float carCurrentSpeed;//per second
     
    [Range(0,20)]
    public float maxSpeedOffset;

    public string eventName = "event:/allroundergears";
    public float minRPM = 800;
    public float maxRPM = 5000;
    public float startGearSwitchingFromRPM = 4000;
    public float rpm = 1000;
    public int gearCount = 5;
    public float gearPosition = 0;
    public float gearUPSpeed = 1;
    public float gearDownSpeed = 1;

    void Start()
    {
		if (this.GetComponent<AIBoss>() != null)
		{
			this.enabled=false;
			return;
		}
		car = GetComponent<Car> ();
        if (car != null)
            carMaxMaxSpeed = car.pattern.getEngineMaxSpeed(10);
        else
        {
            Debug.LogError("car script not found");
            return;
        }

        eventEngine = FMOD_StudioSystem.instance.GetEvent(eventName);
        if (eventEngine == null)
        {
            Debug.LogError("eventEngine event not found");
            return;
        }

        if (eventEngine.getParameter("RPM", out parRPM) != FMOD.RESULT.OK)
        {
            Debug.LogError("rpm parameter not found on eventEngine event");
            return;
        }

        if (eventEngine.getParameter("Gear", out parGear) != FMOD.RESULT.OK)
        {
            Debug.LogError("load parameter not found on eventEngine event");
            return;
        }
        
        FMOD.Studio.ATTRIBUTES_3D attributes3d = FMOD.Studio.UnityUtil.to3DAttributes(FMODManager.Singleton.transform.position);
        eventEngine.set3DAttributes(attributes3d);
        eventEngine.start();  
    }

    /// <summary>
    /// Top of the speed-to-RPM range: the top speed minus maxSpeedOffset, clamped between 0 and
    /// carMaxMaxSpeed. With 44.5 and an offset of 20 this gives 24.5.
    /// </summary>
    public float currentCarMaxSpeed
    {
        get {
            float max = carMaxMaxSpeed - maxSpeedOffset;
            max = Mathf.Clamp(max, 0, carMaxMaxSpeed);
            return max;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Volume drops to 0 while sound is disabled or an ad has muted audio, but the event keeps
        // running, so RPM and gear stay current.
        if (!FMODManager.IsSFXEnabled || FMODManager.Mute)
        {
            eventEngine.setVolume(0);
        }
        else eventEngine.setVolume(1);

		if (car != null)
		{
            carCurrentSpeed = car.m_rigidbody.velocity.magnitude;
            // Speed is clamped to carMaxMaxSpeed, but the mapping below tops out at
            // currentCarMaxSpeed. With an offset, a speed between those two values lies above the
            // mapped range.
            carCurrentSpeed = Mathf.Clamp(carCurrentSpeed, carMinMaxSpeed, carMaxMaxSpeed);
            rpm = Calculator.Map(carCurrentSpeed, carMinMaxSpeed, currentCarMaxSpeed, minRPM, maxRPM);
			// The gear value rises by gearUPSpeed per second while RPM is at or above the
			// threshold, and falls by gearDownSpeed per second otherwise. With gearUPSpeed 1 it
			// reaches 2 after two seconds above 4000 RPM, and it stops at gearCount.
			if (rpm >= startGearSwitchingFromRPM)
				gearPosition += Time.deltaTime * gearUPSpeed;
			else
				gearPosition -= Time.deltaTime * gearDownSpeed;

			gearPosition = Mathf.Clamp(gearPosition, 0, gearCount);
        }


        if (parRPM != null) parRPM.setValue(rpm);
        if (parGear != null) parGear.setValue(gearPosition);
    }

    void positionController()
    {
        FMOD.VECTOR pos = new FMOD.VECTOR();
        pos.x = 0;
        pos.y = 0;
        pos.z = 0;

        FMOD.Studio.ATTRIBUTES_3D attributes3d = new FMOD.Studio.ATTRIBUTES_3D();
        attributes3d.position = pos;

        eventEngine.set3DAttributes(attributes3d);
    }

    void OnDestroy()
    {
        // Stops the sound immediately and releases the event; clearing the field keeps a later
        // call from releasing it again.
        if (eventEngine != null)
        {
            eventEngine.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            eventEngine.release();
            eventEngine = null;
        }
    }
}
