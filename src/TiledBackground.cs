/*
 * Covers the camera's view with copies of one sprite by keeping a pool of child GameObjects with
 * SpriteRenderers. Each Update turns the camera's world bounds into a range of tile indices, grows
 * or trims the pool to the needed count, and places each active tile on the grid. The pool is
 * emptied at Start and OnDestroy, and m_MaxTileCount caps how many tiles can exist.
 */
using UnityEngine;
using System.Collections.Generic;


public class TiledBackground : MonoBehaviour
{
    public Sprite m_TilableSprite;
    public Camera m_Camera;
    public int m_SortingOrder;

    public int m_MaxTileCount = 1000;

    private List<GameObject> m_ActiveTiles = new List<GameObject>();

    void OnDestroy()
    {
        ClearCache();
    }

    void Start()
    {
        ClearCache();
    }

    void Update()
    {
        if (m_Camera == null || m_TilableSprite == null)
            return;

        AABB bounds = MathUtility.Camra2DWorldAABB(m_Camera);
        Vector3 size = m_TilableSprite.bounds.size;

        // One extra tile on each side keeps edges covered while the camera moves between frames.
        Vector3 min = MathUtility.Floor(MathUtility.Div(bounds.Min, size)) - Vector3.one;
        Vector3 max = MathUtility.Floor(MathUtility.Div(bounds.Max, size)) + Vector3.one;

        // Shifts tiles by the pivot, taken as a fraction of the sprite rect and scaled to world
        // size, so the grid lines up with how the sprite is anchored.
        Vector3 offset = (Vector3)MathUtility.Mul(MathUtility.Div(m_TilableSprite.pivot , m_TilableSprite.rect.size), (Vector2)m_TilableSprite.bounds.size);

        // Columns times rows, capped; for index range (0,0) to (5,3) this is 6 times 4, 24 tiles.
        int totalCount = Mathf.Min(((int)max.x - (int)min.x + 1) * ((int)max.y - (int)min.y + 1), m_MaxTileCount);
        UpdateCache(totalCount);

        // count runs across both loops so each grid cell gets its own pooled tile, stopping once
        // the cap is reached.
        for (int count = 0, x = (int)min.x; x <= max.x && count < m_MaxTileCount; x++)
        {
            for (int y = (int)min.y; y <= max.y && count < m_MaxTileCount; count++, y++)
            {
                Vector3 pos = MathUtility.Mul(new Vector3(x, y, 0), size) + offset;

                m_ActiveTiles[count].SetActive(true);
                m_ActiveTiles[count].transform.position = pos;
                // The slight extra scale makes neighbouring tiles overlap a little.
                m_ActiveTiles[count].transform.localScale = Vector3.one * 1.001f;
            }
        }
    }

    /// <summary>
    /// New tiles take the sprite and sorting order current at creation; later changes to those
    /// fields do not reach existing tiles.
    /// </summary>
    private void UpdateCache(int count)
    {
        while (m_ActiveTiles.Count < count)
        {
            GameObject go = new GameObject("Tile");
            go.transform.SetParent(transform);

            SpriteRenderer sp = go.AddComponent<SpriteRenderer>();
            sp.sprite = m_TilableSprite;
            sp.sortingOrder = m_SortingOrder;

            m_ActiveTiles.Add(go);
        }
        // Surplus tiles are deactivated, not destroyed, so they can be reused later.
        for (int i = count; i < m_ActiveTiles.Count; i++)
        {
            m_ActiveTiles[i].SetActive(false);
        }
    }

    public void ClearCache()
    {
        for (int i = 0; i < m_ActiveTiles.Count; ++i)
        {
            // DestroyImmediate removes tiles at once, so the list can be cleared right after.
            DestroyImmediate(m_ActiveTiles[i]);
        }
        m_ActiveTiles.Clear();
    }
}
