/*
 * Serializable class that declares no fields, properties or methods.
 */
using System;
using UnityEngine;

[Serializable]
public class Engine
{
}
