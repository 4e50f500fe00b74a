/*
 * Declares an empty serializable class with no fields or behaviour.
 */
using UnityEngine;

[System.Serializable]
public class RaceRecorder
{
}
