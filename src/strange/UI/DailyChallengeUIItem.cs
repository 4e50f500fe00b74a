/*
 * One challenge row: set fills the title, info and gold labels and keeps the numeric reward, while
 * Feedback plays the row's tweens forward or rewinds them.
 */
using UnityEngine;

public class DailyChallengeUIItem : MonoBehaviour
{
	public UILabel title;
	public UILabel info;
	public UILabel reward_gold;
    /// <summary>
    /// Kept as a number so GridAnimation can add up rewards without parsing the label.
    /// </summary>
    [HideInInspector]public int rewardValue;

	/// <summary>
	/// {0} receives the reward, so a reward of 50 displays as "+ 50 [G]".
	/// </summary>
	public string goldFormat = "+ {0} [G]";

    public Feedback feedback = new Feedback();


	public void set(string _title, string _info, int _reward)
	{
		title.text = _title;
		info.text = _info;
		reward_gold.text = string.Format(goldFormat, _reward);
        rewardValue = _reward;
		
	}

    public void PlayAnimation() {
        feedback.Play();
    }


    public void ResetAnimation() {
        feedback.Reset();
    }

    [System.Serializable]
    public class Feedback {

        public TweenPosition[]      tweenPosition;
        public TweenAlpha[]         tweenAlpha;
        public ParticleSystem       particleSystem;

        public void Play()
        {
            // Tweens are enabled before they play forward, so a tween left disabled by Reset plays
            // again.
            for(int i=0; i<tweenAlpha.Length; i++) {
                tweenAlpha[i].enabled = true;
                tweenAlpha[i].Play(true);
            }

            for(int i=0; i<tweenPosition.Length; i++) {
                tweenPosition[i].enabled = true;
                tweenPosition[i].Play(true);
            }
        }

        public void Reset()
        {
            // Disabling and then resetting leaves each tween at its start, ready for the next
            // Play.
            for(int i=0; i<tweenAlpha.Length; i++) {
                tweenAlpha[i].enabled = false;
                tweenAlpha[i].Reset();
            }

            for(int i=0; i<tweenPosition.Length; i++) {
                tweenPosition[i].enabled = false;
                tweenPosition[i].Reset();
            }
        }

    }

}
