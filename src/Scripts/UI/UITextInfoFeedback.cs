/*
 * Text pop-up: play sets the text, starts both curves and shows the label. While it plays, each
 * frame drives scale and height offset from the curves, and once both curves stop the label hides.
 */
using UnityEngine;

public class UITextInfoFeedback : MonoBehaviour {

    public UILabel lable;

    [AnimationFloatCurve(0,10,false)]
    public AnimationFloatCurve scaleCurve;
    [AnimationFloatCurve(0,10,false)]
    public AnimationFloatCurve yPositionOffsetCurve;

    Vector3 startPosition;
    bool isPlaying = false;

    void Awake() {
        startPosition = transform.localPosition;
        NGUITools.SetActive(lable.gameObject, false);
    }

    public void play(string text) {
        lable.text = text;
        scaleCurve.play();
        yPositionOffsetCurve.play();
        isPlaying = true;
        NGUITools.SetActive(lable.gameObject, true);
    }

    void Update() {
        if (!isPlaying) return;

        scaleCurve.update();
        yPositionOffsetCurve.update();

        transform.localScale = Vector3.one * scaleCurve.value;
        // The offset is negated and scaled by 100, so a curve value of 0.5 puts the object 50
        // units below its start.
        transform.localPosition = startPosition + Vector3.up * yPositionOffsetCurve.value * -100;

        if (!scaleCurve.isPlaying && !yPositionOffsetCurve.isPlaying) {
            NGUITools.SetActive(lable.gameObject, false);
            isPlaying = false;
        }

    }
}
