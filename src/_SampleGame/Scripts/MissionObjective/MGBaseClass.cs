/*
 * Caches the attached Rigidbody on first read; while none is attached, each read looks it up
 * again.
 */
using UnityEngine;

public class MGBaseClass : MonoBehaviour {
	#region Member Properties

	private Rigidbody _rigidbody;
	public Rigidbody m_rigidbody
	{
		get
		{
			if(_rigidbody == null)
			{
				_rigidbody = GetComponent<Rigidbody>();
			}
			return _rigidbody;
		}
		
	}

	#endregion

}
