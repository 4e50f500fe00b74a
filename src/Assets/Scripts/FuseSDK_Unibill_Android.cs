/*
 * Unity component with no methods, carrying only a serialized public logging flag.
 */
using UnityEngine;

public class FuseSDK_Unibill_Android : MonoBehaviour
{
    public bool logging;
}
