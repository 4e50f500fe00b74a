/*
 * Sets a label's text and a translator's key when the chosen trigger fires. The trigger can be a
 * click, hover in or out, press, release, or re-enable. Hover, press and click are ignored while
 * the component is disabled.
 */
using UnityEngine;

public class UIChangeText : MonoBehaviour {

	public enum Trigger {
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnEnable
	}
	
	public Trigger trigger = Trigger.OnClick;
	public UILabel lable;
	public UILableTranslator lableTranslator;
	public string text;
	public string textKey;
	
	/// <summary>
	/// Makes the first OnEnable a no-op, so the OnEnable trigger fires only on later re-enables.
	/// </summary>
	private bool skipFirstAction = true;
	
	
	void OnHover(bool isOver)
	{
		if (enabled)
		{
			// && binds tighter than ||, so this fires on entering for OnMouseOver and on leaving
			// for OnMouseOut.
			if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut)
			{
				onAction();
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)
			{
				onAction();
			}
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			onAction();
		}
	}
	
	void OnEnable() {
		if (!skipFirstAction && trigger == Trigger.OnEnable)
			onAction();
		
		skipFirstAction = false;
	}
	
	/// <summary>
	/// Either target may be null and is then skipped. The translator gets textKey in both key and
	/// textKey.
	/// </summary>
	void onAction () {
		if (lable!=null) {
			lable.text = text;
		}
		if (lableTranslator!=null) {
			lableTranslator.key = textKey;
			lableTranslator.textKey = textKey;
		}
	}
}
