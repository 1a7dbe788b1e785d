/*
 * Holds boxes in this object's local space and answers world-space containment and nearest-point
 * queries, converting each box on every call, so moving the object moves the boxes. The
 * selected-object gizmo draws the same converted boxes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoundingBoxGroup : MonoBehaviour
{
    public List<Bounds> m_BoundsGroup;
    public bool Contains(Vector3 pos)
    {
        for(int i=0; i<m_BoundsGroup.Count; i++)
        {
            Bounds b = GetWorldBounds(m_BoundsGroup[i]);
            if(b.Contains(pos))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Returns pos unchanged when it lies inside any box, otherwise the nearest surface point
    /// across all boxes; with an empty list it returns pos.
    /// </summary>
    public Vector3 ClosestPoint(Vector3 pos)
    {
        if(Contains(pos))
        {
            return pos;
        }
        float minDist = float.MaxValue;
        Vector3 theClosestPoint = pos;
        for (int i = 0; i < m_BoundsGroup.Count; i++)
        { 
            Bounds b = GetWorldBounds(m_BoundsGroup[i]);
            Vector3 closestPoint = b.ClosestPoint(pos);
            float dist = Vector3.Distance(closestPoint, pos);
            if(dist<minDist)
            {
                minDist = dist;
                theClosestPoint = closestPoint;
            }
        }
        return theClosestPoint;
    }

    private void OnDrawGizmosSelected()
    {
        if (m_BoundsGroup != null)
        {
            Gizmos.color = Color.green;
            for (int i = 0; i < m_BoundsGroup.Count; i++)
            {
                Bounds bounds = GetWorldBounds(m_BoundsGroup[i]);
                Gizmos.DrawWireCube(bounds.center, bounds.size);
            }
        }
    }

    /// <summary>
    /// Transforms the center as a point and the size as a vector, then takes absolute values
    /// because negative scale or rotation can flip signs; e.g. scale (-2,1,1) turns size (1,1,1)
    /// into (-2,1,1), stored as (2,1,1).
    /// </summary>
    Bounds GetWorldBounds(Bounds bounds)
    {
        Vector3 center = transform.TransformPoint(bounds.center);
        Vector3 size = transform.TransformVector(bounds.size);
        size.x = Mathf.Abs(size.x);
        size.y = Mathf.Abs(size.y);
        size.z = Mathf.Abs(size.z);
        return new Bounds(center, size);
    }
}
