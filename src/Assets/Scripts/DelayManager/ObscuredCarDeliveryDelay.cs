/*
 * Serializable pairing of a car name with its delivery delay in seconds, read by DelayManager.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class CarDeliveryDelay
{
    public ObscuredString carName;

    public ObscuredInt delayInSeconds;
}
