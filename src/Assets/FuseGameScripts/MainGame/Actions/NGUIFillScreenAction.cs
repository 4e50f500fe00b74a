/*
 * Stretches this object's local scale to the screen's pixel width, height or both when the action
 * is entered, leaving the other axes unchanged.
 */
using UnityEngine;

public class NGUIFillScreenAction : Action {
	public Fill fill;
	public enum Fill {X,Y,XY};
	
	public override void OnEnter(){
		
		switch (fill) {
		case Fill.X:
			transform.localScale = new Vector3(Screen.width,transform.localScale.y,transform.localScale.z);
			break;
		case Fill.Y:
			transform.localScale = new Vector3(transform.localScale.x,Screen.height,transform.localScale.z);
			break;
		case Fill.XY:
			transform.localScale = new Vector3(Screen.width,Screen.height,transform.localScale.z);
			break;
		}
	}
}
