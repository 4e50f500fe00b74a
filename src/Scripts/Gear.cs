/*
 * Serializable class with no fields, properties or methods declared.
 */
using System;
using UnityEngine;

[Serializable]
public class Gear {


}
