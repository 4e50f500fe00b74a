/*
 * Remembers a widget's depth at creation and sets it to that depth plus an offset.
 */
using UnityEngine;

public class UIWidgetDepth
{
	private UIWidget uiWidget;

	private int startDepth;

	public UIWidgetDepth(UIWidget _uiWidget)
	{
		uiWidget = _uiWidget;
		startDepth = uiWidget.depth;
	}

	public void setDepth(int _depth)
	{
		uiWidget.depth = startDepth + _depth;
	}
}
