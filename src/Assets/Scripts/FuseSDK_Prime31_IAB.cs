/*
 * Unity component with no behaviour of its own, holding only a public logging flag that the
 * Inspector can edit.
 */
using UnityEngine;

public class FuseSDK_Prime31_IAB : MonoBehaviour
{
    public bool logging;
}
