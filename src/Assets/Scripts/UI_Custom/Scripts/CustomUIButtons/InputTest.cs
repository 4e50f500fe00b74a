/*
 * A MonoBehaviour whose Start and Update hooks are both empty, so attaching it has no effect.
 */
using UnityEngine;

public class InputTest : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
