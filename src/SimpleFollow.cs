/*
 * Each frame, places this object at the target position plus m_DistanceOffset. With
 * m_AdjustRotation on, it turns its forward axis along -m_DistanceOffset, which points back toward
 * the target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour {

	public Transform m_Target;
	public Vector3 m_DistanceOffset;
	public bool m_AdjustRotation;
	
	private void Update()
	{
		// With no target the object stays where it is.
		if(m_Target != null)
		{
			//apply relative position
			transform.position = m_Target.position + m_DistanceOffset;
			
			//apply relative rotation
			if(m_AdjustRotation)
				transform.rotation = Quaternion.FromToRotation(Vector3.forward, -m_DistanceOffset.normalized);
		}
	}
}
