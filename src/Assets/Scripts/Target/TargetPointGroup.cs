using UnityEngine;

// A group of TargetPoints in a scene, named by TargetPointGroupEvent; nothing reads more of it.
public class TargetPointGroup : MonoBehaviour
{
}
