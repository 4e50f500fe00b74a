/*
 * Shows a live free-fuel countdown while the fuel manager reports remaining seconds. Otherwise it
 * shows the plain button label.
 */
using UnityEngine;

public class FreeFuelTimeButton : MonoBehaviour
{

	public GameObject timeGroup;
	public UILabel lbTime;
	public UILabel lbBtn;
	
	private bool canUpdate = false;
	
	/// <summary>
	/// The choice is made only when the object is enabled. If the countdown reaches zero, Update
	/// keeps writing the time until the object is enabled again.
	/// </summary>
	void OnEnable()
	{
				Debug.Log("Free fuel button");
				
				if (FuelManager.Singleton != null && FuelManager.Singleton.freeFuelRemainingSeconds > 0)
				{
						timeGroup.SetActive(true);
						lbBtn.gameObject.SetActive(false);
						
						canUpdate = true;
				}
				else
				{
						canUpdate = false;
						
						timeGroup.SetActive(false);
						lbBtn.gameObject.SetActive(true);
				}
	}
	
	void Update()
	{
				if (canUpdate)
				{
						lbTime.text = Calculator.ToTimeFromSecToDay(FuelManager.Singleton.freeFuelRemainingSeconds, "{0:00}:{1:00}:{2:00}:{3:00}");
				}
	}
	
	
}
