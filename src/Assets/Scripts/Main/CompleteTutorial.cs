/*
 * Component exposing a TopPanel reference and a gold reward amount to the inspector.
 */
using UnityEngine;

public class CompleteTutorial : MonoBehaviour {


	public TopPanel topPanel;
	public int goldReward = 3;


	void OnClick(){
		
	}

}
