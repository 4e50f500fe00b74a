/* MGUIText
 * 
 * Add to any gameobject with a UILable attached.
 * To change text from script use:
 * GetComponent<MGUIText>().setText("your text")
 * 
 * 
 */

using UnityEngine;

public class MGUIText : MonoBehaviour {

	public UILabel lb_text;
	
	/// <summary>
	/// lb_text must be assigned in the inspector before this is called.
	/// </summary>
	public void setText(string _text){
		
		lb_text.text = _text;
	}
}
