/*
 * Labels a tier button with its tier name, and when disabled dims the background, the label and
 * the button's default colour to half alpha.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PVPTierSelectorItem : MonoBehaviour 
{
	public UIButton	button;
	public UILabel	label;
	public UISprite buttonBackground;

	private Car.Tier _carTier;
	private bool _isEnabled = true;

	public Car.Tier carTier
	{
		get{return _carTier;}
		set{
			_carTier = value;
			label.text = _carTier.ToString();			
		}
	}

	public bool isEnabled
	{
		get{return _isEnabled;}
		set{
			_isEnabled = value;

			buttonBackground.alpha = !value ? 0.5f : 1.0f;
			label.alpha = buttonBackground.alpha;
			
			// The button's default colour takes the same alpha so its tint matches the dimmed
			// background.
			Color color = button.defaultColor;
			color.a = buttonBackground.alpha;
			button.defaultColor = color;
		}
	}
}
