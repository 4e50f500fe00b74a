/*
 * Records the object's path as a trail of world positions. A point is added each time the object
 * moves more than 5 units from the last point, and only the newest 30 are kept. In the editor the
 * trail is drawn as yellow lines with small wire spheres.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarTrace : MonoBehaviour 
{
	private int maxTraceCount=30;

	private float distanceBetweenTraces=5;

	private List<Vector3> _traces=new List<Vector3>();

	#region Getters

	public List<Vector3> traces
	{

		get
		{

			return _traces;

		}

	}

	public Vector3 lastTrace
	{

		get
		{

			// Throws if read before Start adds the first point.
			return _traces[_traces.Count-1];

		}

	}

	#endregion

	void Start()
	{

		_traces.Add (this.transform.position);

	}

	void Update () 
	{

		if (Vector3.Distance (this.transform.position, lastTrace) > distanceBetweenTraces) 
		{
		
			_traces.Add (this.transform.position);

			// The oldest point is dropped, so the list never holds more than 30.
			if (_traces.Count > maxTraceCount) 
			{
			
				_traces.RemoveAt (0);
			
			}

		}
	
	}

	void OnDrawGizmos()
	{
	
		if(_traces!=null && _traces.Count>0)
		{
			
			Vector3 previousPoint=_traces[0];

			Gizmos.color=Color.yellow;

			for (int i = 0; i < _traces.Count; i++) 
			{

				Gizmos.DrawLine (previousPoint, _traces [i]);

				previousPoint = _traces [i];

				Gizmos.DrawWireSphere (previousPoint, 0.5f);

			}

		}
	
	}

}
