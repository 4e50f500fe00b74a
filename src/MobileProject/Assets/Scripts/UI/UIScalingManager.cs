/*
 * Sets one manualHeight on both UIRoots at Start, chosen from the screen aspect ratio.
 */
using UnityEngine;

public class UIScalingManager : MonoBehaviour 
{
	public UIRoot First;
	public UIRoot Second;


	public int Aspect4i3_height =1300;
	public int Aspect16i9_height =1100;
	public int Aspect3i2_height =1300;

	// Use this for initialization
	void Start () 
	{

		// 4:3 (1.33) falls below 1.4 and 16:9 (1.78) lies above 1.6. 3:2 (1.5) and exactly 1.6
		// take the last branch, and portrait ratios below 1 take the first.
		if (((float)Screen.width/(float)Screen.height)< 1.4) 
		{
			First.manualHeight=Aspect4i3_height;
			Second.manualHeight=Aspect4i3_height;
		}else if (((float)Screen.width/(float)Screen.height)> 1.6) 
		{

			First.manualHeight=Aspect16i9_height;
			Second.manualHeight=Aspect16i9_height;
		}
		else
		{
			First.manualHeight=Aspect3i2_height;
			Second.manualHeight=Aspect3i2_height;

		}

			
	}
	
}
