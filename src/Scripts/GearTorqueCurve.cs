/*
 * Builds a four-key torque curve over RPM from peak values and samples it. Evaluate rebuilds the
 * curve on every call, replacing the serialized one.
 */
using System;
using UnityEngine;

[Serializable]
public class GearTorqueCurve
{
  public float PeakRPMPosition = 0.9f; // relative 0 - 1;
  public AnimationCurve curve = AnimationCurve.Linear(0, 5000f, 7000f, 0);

  public float PeakTorque;
  public float PeakRPM;
  public float TorqueDecreaseAfterPeak;
  public float TorqueIncreaseToPeak;

  public float Evaluate(float rpm, float maxRPM = 7000f)
  {
    setCurve(maxRPM);
    return curve.Evaluate(rpm);
  }

  public void setCurve(float maxRPM)
  {
    // With maxRPM 7000 and PeakRPMPosition 0.9, the peak key sits at 6300 RPM. Torque falls to a
    // tenth of peak at 7000 and reaches zero at 7001.
    Keyframe[] keys = new Keyframe[4];
    keys[0] = new Keyframe(0, PeakTorque * TorqueIncreaseToPeak); 
    keys[1] = new Keyframe(
      maxRPM * PeakRPMPosition, 
      PeakTorque, 
      Mathf.Atan2(PeakTorque + (PeakTorque * 2), maxRPM * PeakRPMPosition)
      , 0
    );
    keys[2] = new Keyframe(
      maxRPM, 
	PeakTorque * 0.1f, 
      0,
	Mathf.Atan2(PeakTorque * 0.1f - (PeakTorque * 0.1f * 2), maxRPM)
    );
    keys[3] = new Keyframe(Mathf.Max(7000f, maxRPM + 1f), 0); 

    curve = new AnimationCurve(keys);
  }

}
