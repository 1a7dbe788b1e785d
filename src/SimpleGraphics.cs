/*
 * A UI Graphic whose mesh is always emptied, so it draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SimpleGraphics : Graphic {
	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear();
	}
}
