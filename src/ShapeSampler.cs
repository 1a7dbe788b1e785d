/*
 * Produces world-space sample points for a shape taken from a child collider. A CubicSpline shape
 * is a spline fitted through an EdgeCollider2D's points and sampled every m_Interval. A Disc shape
 * is random points inside a CircleCollider2D's radius. Points are converted from the collider's
 * local space with TransformPoint, and selecting the object draws them as gizmos.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeSampler : MonoBehaviour
{
	public enum ShapeType
	{
		CubicSpline,
		Disc
	}
	public ShapeType m_Shape;
	public float m_Interval = 0.1f;
	
	private List<Vector3> m_CacheSamples = new List<Vector3>();
	
	/// <summary>
	/// 采样顶点坐标(世界坐标系)
	/// </summary>
	/// <returns>采样点列表, 不能长期缓存</returns>
	public List<Vector3> Sample()
	{
		// The same list is cleared and refilled on each call, so earlier results change; with no
		// matching collider it comes back empty.
		m_CacheSamples.Clear();
		switch (m_Shape)
		{
		case ShapeType.CubicSpline:
			SampleCubicSpline();
			break;
		case ShapeType.Disc:
			SampleDisc();
			break;
		}
		return m_CacheSamples;
	}
	
	private void SampleCubicSpline()
	{
		EdgeCollider2D ec = GetComponentInChildren<EdgeCollider2D>();
		if(ec == null)
			return;
		
		int num = ec.pointCount;
		Vector2[] points = ec.points;
		
		float[] xs = CubicSpline.FloatArrayCache.Acquire(num);
		float[] ys = CubicSpline.FloatArrayCache.Acquire(num);
		for (int i = 0; i < num; i++)
		{
			xs[i] = points[i].x;
			ys[i] = points[i].y;
		}
		
		float[] cx;
		float[] cy;
		
		// Floored at 0.001 so a zero or negative interval cannot cause a division by zero or an
		// unbounded sample count.
		float sampleInterval = Mathf.Max(0.001f, m_Interval);
		int c;
		CubicSpline.CubicSpline.FitParametricDt(num, xs, ys, sampleInterval, out c, out cx, out cy);
		
		Transform pt = ec.transform;
		for(int i = 0; i < c; ++i)
		{
			m_CacheSamples.Add(pt.TransformPoint(new Vector3(cx[i], cy[i], 0)));
		}
		
		// All four arrays go back to the cache after the samples are copied out.
		CubicSpline.FloatArrayCache.Release(cx);
		CubicSpline.FloatArrayCache.Release(cy);
		CubicSpline.FloatArrayCache.Release(xs);
		CubicSpline.FloatArrayCache.Release(ys);
	}
	
	private void SampleDisc()
	{
		CircleCollider2D cc = GetComponentInChildren<CircleCollider2D>();
		if(cc == null)
			return;
		
		float r = cc.radius;
		float sampleInterval = Mathf.Max (0.001f, m_Interval);
		// The count grows with area: r=2 and interval 0.1 give 40 points, placed at random, so
		// each call differs.
		int num = (int)(r * r / sampleInterval);
		
		Transform pt = cc.transform;
		for(int i = 0; i < num; ++i)
		{
			Vector2 p = Random.insideUnitCircle * r;
			m_CacheSamples.Add(pt.TransformPoint(p));
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		List<Vector3> samples = Sample();
		for(int i = 0; i < samples.Count; ++i)
		{
			// The sphere diameter equals the interval, scaled by the x axis of the object's world
			// scale.
			Gizmos.DrawWireSphere(samples[i], m_Interval * 0.5f * transform.lossyScale.x);
		}
	}
}
