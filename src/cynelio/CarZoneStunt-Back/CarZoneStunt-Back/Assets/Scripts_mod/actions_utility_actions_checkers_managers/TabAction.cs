/*
 * Highlights one tab in a set. On enter, the tab at activeIndex gets the active option and every
 * other tab gets the deactive option. An option sets the Background child's Y scale and Y position
 * and the Label child's Y position. It also scales the label's X and Y by fontSize and applies its
 * color.
 */
using System;
using UnityEngine;

public class TabAction : Action
{
	public override void OnEnter()
	{
		for (int i = 0; i < this.tabs.Length; i++)
		{
			if (i == this.activeIndex)
			{
				this.tabs[i].execute(this.active);
			}
			else
			{
				this.tabs[i].execute(this.deactive);
			}
		}
	}

	/// <summary>
	/// An index outside the tabs array matches no tab, so every tab is drawn deactivated.
	/// </summary>
	public int activeIndex;

	public TabAction.TabButton[] tabs;

	public TabAction.Option active;

	public TabAction.Option deactive;

	[Serializable]
	public class TabButton
	{
		
		public UIButton tab;

		public void execute(TabAction.Option _option)
		{
			Transform transform = this.tab.transform.FindChild("Background");
			UILabel component = this.tab.transform.FindChild("Label").GetComponent<UILabel>();
			transform.localScale = new Vector3(transform.localScale.x, _option.height, transform.localScale.z);
			transform.localPosition = new Vector3(transform.localPosition.x, _option.pozitionY, transform.localPosition.z);
			component.transform.localPosition = new Vector3(component.transform.localPosition.x, _option.pozitionY, component.transform.localPosition.z);
			component.transform.localScale = new Vector3((float)_option.fontSize, (float)_option.fontSize, component.transform.localScale.z);
			component.color = _option.fontColor;
		}
	}

	[Serializable]
	public class Option
	{
		public Color fontColor;

		public int fontSize = 28;

		public float pozitionY = 2.5f;

		public float height = 40f;
	}
}
