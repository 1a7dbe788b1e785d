/*
 * Builds a strip mesh along the sampled shape on Awake and shows loading progress by driving the
 * material's _Fill value. A light sprite is revealed once progress reaches 1.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// extrude a mesh from a shape
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(ShapeSampler))]
public class LoadingSlither : MonoBehaviour
{
	public SpriteRenderer m_Light;

	public float m_Width = 0.5f;
	public float m_LightFade = 0.3f;
	
	Material m_Material;
	float m_Progress;
	
	void Awake()
	{
		var mesh = new Mesh();
		var ss = GetComponent<ShapeSampler>();
		var meshFilter = GetComponent<MeshFilter>();
		
		var vertices = new List<Vector3>();
		var uv = new List<Vector2>();
		var triangles = new List<int>();
		
		MeshUtility.SampleStripMesh(ss, m_Width, vertices, uv, triangles);
		
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uv);
		mesh.SetTriangles(triangles, 0);
		mesh.name = name;
		
		meshFilter.mesh = mesh;
		
		// Reading .material gives this renderer its own material instance, so _Fill changes don't
		// affect other users of the shared material.
		m_Material = GetComponent<MeshRenderer>().material;

		if(m_Light != null)
		{
			m_Light.gameObject.SetActive(false);
			m_Light.color = new Color(1, 1, 1, 0);
		}
	}
	
	public void SetProgress(float p)
	{
		m_Progress = p;
		// Fill runs opposite to progress, so p 0.25 sets _Fill to 0.75.
		m_Material.SetFloat("_Fill", Mathf.Clamp01(1f - p));

		if(m_Light != null && p >= 1.0f)
		{
			m_Light.gameObject.SetActive(true);
			m_Light.DOFade(1, m_LightFade);
		}
	}
	
	public float GetProgress()
	{
		return m_Progress;
	}
}
