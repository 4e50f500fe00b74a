/*
 * Shows nitro particles for the Nitro component on this GameObject. Start spawns a blue and a red
 * NitroVisualization as stopped children at offset. If no blue prefab is set, it disables this
 * component instead, which through OnDisable also drops the event listeners. A start event from an
 * active, not yet executed sender plays blue at full capacity and red otherwise, and a stop event
 * halts both.
 */
using UnityEngine;

public class NitroVisualizationManager : MonoBehaviour
{
	public Car raceCar;
	public NitroVisualization nitroVisualizationBluePrefab;
	public NitroVisualization nitroVisualizationRedPrefab;
	private NitroVisualization nitroVisualizationBlueInstance;
	private NitroVisualization nitroVisualizationRedInstance;

	private NitroVisualization nitroVisualizationInstance;

	public Vector3 offset = Vector3.zero;

	void OnEnable() 
	{
		Events.instance.AddListener<NitroStartEvent>(OnNitroStart);
		Events.instance.AddListener<NitroStopEvent>(OnNitroStop);
	}
	
	void OnDisable() 
	{
		Events.instance.RemoveListener<NitroStartEvent>(OnNitroStart);
		Events.instance.RemoveListener<NitroStopEvent>(OnNitroStop);
	}
	
	void OnNitroStart (NitroStartEvent e)
	{
		// Events are global, so the sender's GameObject must match this one to ignore other cars'
		// nitro.
		if(e.sender.gameObject != this.gameObject) return;	
		if(!e.sender.isActive) return;
		if(e.sender._executed) return;

		if(e.sender.isFullCapacity) {
			nitroVisualizationInstance = nitroVisualizationBlueInstance;
		}
		else {
			nitroVisualizationInstance = nitroVisualizationRedInstance;
		}
		nitroVisualizationInstance.start();
	}
	
	void OnNitroStop (NitroStopEvent e)
	{
		if(e.sender.gameObject != this.gameObject) return;
		
		if(e.sender.isFullCapacity) {
			nitroVisualizationInstance = nitroVisualizationBlueInstance;
		}
		else {
			nitroVisualizationInstance = nitroVisualizationRedInstance;
		}
		// Both instances are stopped regardless of the colour chosen, so an effect started at
		// another capacity level still ends.
		if(nitroVisualizationBlueInstance) {
			nitroVisualizationBlueInstance.stop();
		}
		if(nitroVisualizationRedInstance) {
			nitroVisualizationRedInstance.stop();
		}
	}
	
	void Start()
	{
		if( nitroVisualizationBluePrefab == null ) {
			enabled = false;
			return;
		}
		
		nitroVisualizationBlueInstance = (NitroVisualization)Instantiate(nitroVisualizationBluePrefab, transform.localPosition, transform.localRotation);
		nitroVisualizationBlueInstance.transform.parent = transform;
		nitroVisualizationBlueInstance.transform.localPosition = offset;
		nitroVisualizationBlueInstance.stop();
		
		nitroVisualizationRedInstance = (NitroVisualization)Instantiate(nitroVisualizationRedPrefab, transform.localPosition, transform.localRotation);
		nitroVisualizationRedInstance.transform.parent = transform;
		nitroVisualizationRedInstance.transform.localPosition = offset;
		nitroVisualizationRedInstance.stop();
	}
}
