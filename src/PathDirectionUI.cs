/*
 * Places a clone of the template at each point sampled from the attached shape, rotated along the
 * path, then fades them with a cosine wave that moves along the items. Items are built once in
 * Start, so later shape changes are not picked up.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ShapeSampler))]
public class PathDirectionUI : MonoBehaviour 
{
	public CanvasGroup	m_ItemTemplate;	
	public float		m_AlphaBase;

	private ShapeSampler 				m_Sampler;
	private List<CanvasGroup>			m_ItemList = new List<CanvasGroup>();
	private float						m_StartTime;
	public float		m_Period = 1;
	public float		m_Speed = 1;
	public float		m_AlphaScale = 1;

	void Awake()
	{
		m_Sampler = GetComponent<ShapeSampler>();

		if(m_ItemTemplate != null)
		{
			m_ItemTemplate.gameObject.SetActive(false);
		}
	}

	void Start()
	{
		GeneratePathDirection();

		m_StartTime = Time.time;
	}

	void Update()
	{
		float currentTime = Time.time - m_StartTime;

		for (int i = 0; i < m_ItemList.Count; i ++) 
		{
			// The phase drops by m_Speed per second, so the peak moves toward higher indices; with
			// period 1 and speed 1, item 2 peaks at 2 seconds with alpha m_AlphaScale plus
			// m_AlphaBase, clamped to 0..1.
			float alpha = Mathf.Clamp01(Mathf.Cos(i * m_Period - currentTime * m_Speed) * m_AlphaScale + m_AlphaBase);
			m_ItemList[i].alpha = alpha;
		}
	}

	private void GeneratePathDirection()
	{
		if(m_ItemTemplate == null)
		{
			return;
		}

		List<Vector3> pointList = m_Sampler.Sample();

		ValidateItems(pointList.Count);

		for (int i = 0; i < pointList.Count; i ++) 
		{
			m_ItemList[i].transform.position = pointList[i];
            // Each item's up axis points toward the next point; the last uses the direction from
            // its predecessor, and a lone point keeps its rotation.
            if (i < pointList.Count - 1)
            {
                m_ItemList[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, (pointList[i + 1] - pointList[i]).normalized);
            }
            else if (i > 0)
            {
                m_ItemList[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, (pointList[i]- pointList[i-1]).normalized);
            }
            m_ItemList[i].alpha = 0;
        }
    }

    private void ValidateItems(int count)
    {
        while (m_ItemList.Count < count)
        {
            CanvasGroup item = GameObject.Instantiate(m_ItemTemplate);
            item.gameObject.SetActive(true);
            item.transform.SetParent(transform, false);
            m_ItemList.Add(item);
        }

        while (m_ItemList.Count > count)
        {
            GameObject.DestroyImmediate(m_ItemList[m_ItemList.Count - 1]);
            m_ItemList.RemoveAt(m_ItemList.Count - 1);
        }
    }
}
