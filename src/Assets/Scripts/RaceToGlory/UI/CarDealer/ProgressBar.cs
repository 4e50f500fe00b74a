/*
 * Sizes a bar's foreground by scaling its x against the background's x scale. It can also size and
 * color a second impact segment placed right after the fill, to preview a change.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour 
{
	public Transform background;
	public Transform foreground;
	public Transform upgradeImpact;

	public Color positiveImpactColor;
	public Color negativeImpactColor;


	/// <summary>
	/// Plain fill with the impact segment collapsed to zero width. For example, background x 200
	/// and value 0.25 give a foreground x of 50.
	/// </summary>
	public void setValue(float _value = 0){
		foreground.localScale = new Vector3(background.localScale.x * _value, foreground.localScale.y, foreground.localScale.z);
		if(upgradeImpact != null){
				upgradeImpact.localScale = new Vector3(0, foreground.localScale.y, foreground.localScale.z);
		}
	}

	public void setValue(float _value, float _impact, bool _positiveImpact){
				// sets the value of progress bar (between 0 - 1)
				foreground.localScale = new Vector3(background.localScale.x * _value, foreground.localScale.y, foreground.localScale.z);

				// sets value of impact bar between old value (foreground trnasform) and new value calc. (impact) 
				if (upgradeImpact != null && _impact != 0) {
						upgradeImpact.localScale = new Vector3 (background.localScale.x * _impact, foreground.localScale.y, foreground.localScale.z);

						Vector3 posi = upgradeImpact.localPosition;
						// Puts the impact segment at the foreground's x plus its width, directly
						// after the fill.
						posi.x = foreground.localPosition.x + foreground.localScale.x;

						if (_impact < 0) {
								// A negative impact gives the segment a negative x scale, so its
								// position moves right by that width. For example, impact -0.1 on
								// a 200 background shifts it 20 to the right.
								posi.x -= _impact * background.localScale.x;
						}
						upgradeImpact.localPosition = posi;

						if (_positiveImpact) {
								upgradeImpact.GetComponent<UISprite> ().color = positiveImpactColor;
						} else {
								upgradeImpact.GetComponent<UISprite> ().color = negativeImpactColor;
						}
				}else if(upgradeImpact != null && _impact == 0){
					Vector3 scale = upgradeImpact.localScale;
					scale.x = 0;
					upgradeImpact.localScale = scale;
				}
	}
}
