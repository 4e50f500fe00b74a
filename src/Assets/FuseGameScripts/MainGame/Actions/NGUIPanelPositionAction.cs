/*
 * Snaps the object's local position to one of nine screen anchors while keeping its z. The origin
 * is treated as bottom centre: x runs from -width/2 to width/2 and y from 0 to the full height.
 */
using UnityEngine;

public class NGUIPanelPositionAction : Action {
	public Snap snap = Snap.Left;
	public enum Snap {Top,Top_Left,Top_Right,Left,Center,Right,Bottom,Bottom_Left,Bottom_Right};
	
	public override void OnEnter(){
		if(snap == Snap.Top){
			transform.localPosition = new Vector3(0,Screen.height,transform.localPosition.z);
		}else if(snap == Snap.Top_Left){
			// Screen.width/2 is integer division, so a 1025 px wide screen gives -512.
			transform.localPosition = new Vector3(-Screen.width/2,Screen.height,transform.localPosition.z);
		}else if(snap == Snap.Top_Right){
			transform.localPosition = new Vector3(Screen.width/2,Screen.height,transform.localPosition.z);
		}else if(snap == Snap.Left){
			// Left, Center and Right sit at half height, for example y 384 on a 768 px tall
			// screen.
			transform.localPosition = new Vector3(-Screen.width/2,Screen.height/2,transform.localPosition.z);
		}else if(snap == Snap.Center){
			transform.localPosition = new Vector3(0,Screen.height/2,transform.localPosition.z);
		}else if(snap == Snap.Right){
			transform.localPosition = new Vector3(Screen.width/2,Screen.height/2,transform.localPosition.z);
		}else if(snap == Snap.Bottom){
			transform.localPosition = new Vector3(0,0,transform.localPosition.z);
		}else if(snap == Snap.Bottom_Left){
			transform.localPosition = new Vector3(-Screen.width/2,0,transform.localPosition.z);
		}else if(snap == Snap.Bottom_Right){
			transform.localPosition = new Vector3(Screen.width/2,0,transform.localPosition.z);
		}
	}
}
