/*
 * A playhead from 0 to 1 over an AnimationCurve. play rewinds it, update advances it by
 * realDeltaTime times speed, and value samples the curve at the current position. With the default
 * linear curve, value equals position, and speed 2 finishes in about half a second.
 */
using UnityEngine;

[System.Serializable]
public class AnimationFloatCurve
{
    [SerializeField]
    public AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    public float position = 0.0f;

    public float speed;

    public float value 
    {
        get
        {
            return curve.Evaluate(position);
        }
    }

    public bool isPlaying
    {
        get
        {
            // The curve counts as playing until position reaches exactly 1, which the clamp in
            // update guarantees. With speed 0 it never finishes.
            return position != 1.0f;
        }
    }

    public void play(float _speed = -1, float _position = 0)
    {
        position = _position;
        
        // -1 means keep the current speed.
        if(_speed != -1)
            speed = _speed;
    }

    public void stop()
    {
        position = 1;
    }

    public void update()
    {
        if (!isPlaying)
            return;

        position += GameManager.Pause.realDeltaTime * speed;
        position = Mathf.Clamp(position, 0.0f, 1.0f);
    }
}
