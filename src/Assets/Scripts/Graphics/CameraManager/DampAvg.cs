/*
 * Smooths a stream of Vector3 samples and extrapolates it forward. VDesp runs one Desp per axis.
 * Each Desp keeps an exponential average of its inputs and a second average of that average, and
 * predict combines the two to estimate the value a given number of steps ahead.
 */
using UnityEngine;

public class VDesp
{
    Desp x, y, z;

    public VDesp(float alpha)
    {
        x = new Desp(alpha);
        y = new Desp(alpha);
        z = new Desp(alpha);
    }

    public void step(Vector3 p)
    {
        x.step(p.x);
        y.step(p.y);
        z.step(p.z);
    }

    public Vector3 predict(int steps)
    {
        return new Vector3(x.predict(steps), y.predict(steps), z.predict(steps));
    }

		
}

class Desp
{
    float mSp;
    float mSp2;
    float mAlpha;

    public Desp(float alpha)
    {
        this.mAlpha = alpha;
        this.mSp = 0;
        this.mSp2 = 0;
    }

    public void step(float p)
    {
        // mAlpha weights the newest sample: 1 follows the input exactly, and values near 0 smooth
        // heavily.
        mSp = (1.0f - mAlpha) * mSp + mAlpha * p;
        mSp2 = (1.0f - mAlpha) * mSp2 + mAlpha * mSp;
    }

    public float predict(int steps)
    {
        // The result is (2 + k·a/(1−a))·S1 − (1 + k·a/(1−a))·S2. With a = 0.5 and a single
        // step(10) from zero, S1 is 5 and S2 is 2.5, so predict(1) gives 3·5 − 2·2.5 = 10. Alpha
        // must stay below 1, because the ratio divides by 1 − alpha.
        float A = mAlpha * (steps);
        A /= 1 - mAlpha;
        A += 2;
        A *= mSp;
        float B = mAlpha * (steps);
        B /= 1 - mAlpha;
        B += 1;
        B *= mSp2;
        A -= B;
        return A;
    }
}
