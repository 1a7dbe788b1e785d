/*
 * Keeps its transform first or last among its siblings. With m_EveryFrame set it checks every
 * LateUpdate, also in edit mode. Otherwise it reorders once after each enable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SiblingOrder : MonoBehaviour
{
	public enum Order
	{
		Frist, Last,
	}

	public Order m_Order;

	private bool initialized;

	public bool m_EveryFrame = true;

	private void OnEnable()
	{
		// Resetting here makes the next LateUpdate reorder even when m_EveryFrame is off.
		initialized = false;
	}

	private void LateUpdate()
	{
		if(m_EveryFrame || !initialized)
		{
			initialized = true;

			switch(m_Order)
			{
			case Order.Frist:
				SetAsFirstSibling(transform);
				break;
			case Order.Last:
				SetAsLastSibling(transform);
				break;
			}
		}
	}

	public static void SetAsLastSibling(Transform t)
	{
		// A root object has no parent to measure childCount against, so it is left alone.
		if(t == null || t.parent == null)
			return;

		if(t.GetSiblingIndex() != t.parent.childCount-1)
		{
			t.SetAsLastSibling();
		}
	}

	public static void SetAsFirstSibling(Transform t)
	{
		if(t == null)
			return;
		
		// The setter is called only when the index would change.
		if(t.GetSiblingIndex() != 0)
		{
			t.SetAsFirstSibling();
		}
	}
}
