/*
 * A behaviour whose Start is empty, so attaching it does nothing.
 */
using UnityEngine;

public class StartupTypeUiVisiblity : MonoBehaviour
{
		void Start()
		{

		}
}
