/*
 * Serializable nitro state: a start time, a capacity and its properties.
 */
using UnityEngine;

[System.Serializable]
public class NitroData {

    public float startTime;
    public float capacity;

    public NitroProperties properties;
}
