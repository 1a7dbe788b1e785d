using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Items by id, in insertion order, and in a grid of cells over [min, max] for range queries. An
/// item stays in the cell of the position it had when added; positions outside the grid go to the
/// border cells.
/// </summary>
public class SpatialItemContainer<T> where T : SpatialBased
{
    private LinkedList<T> m_All = new LinkedList<T>();
    private Dictionary<uint, LinkedListNode<T>> m_Nodes = new Dictionary<uint, LinkedListNode<T>>();
    private Dictionary<uint, int> m_CellOf = new Dictionary<uint, int>();
    private List<T>[] m_Cells;
    private Vector2 m_Min;
    private Vector2 m_CellSize;
    private int m_CellsX;
    private int m_CellsY;

    public bool IsInitialized { get { return m_Cells != null; } }

    public int Count { get { return m_All.Count; } }

    public void Initialize(Vector2 min, Vector2 max, int cellsX, int cellsY)
    {
        m_Min = min;
        m_CellsX = cellsX;
        m_CellsY = cellsY;
        m_CellSize = new Vector2((max.x - min.x) / cellsX, (max.y - min.y) / cellsY);
        m_Cells = new List<T>[cellsX * cellsY];
        for (int i = 0; i < m_Cells.Length; i++)
            m_Cells[i] = new List<T>();
        foreach (T item in m_All)
            AddToCell(item);
    }

    int CellX(float x) { return Mathf.Clamp(Mathf.FloorToInt((x - m_Min.x) / m_CellSize.x), 0, m_CellsX - 1); }
    int CellY(float y) { return Mathf.Clamp(Mathf.FloorToInt((y - m_Min.y) / m_CellSize.y), 0, m_CellsY - 1); }

    void AddToCell(T item)
    {
        int cell = CellY(item.Position.y) * m_CellsX + CellX(item.Position.x);
        m_Cells[cell].Add(item);
        m_CellOf[item.ID] = cell;
    }

    /// <summary>
    /// An item whose id is already kept is ignored, so re-adding a live item keeps the first one.
    /// </summary>
    public void Add(T item)
    {
        if (m_Nodes.ContainsKey(item.ID))
            return;
        m_Nodes[item.ID] = m_All.AddLast(item);
        if (IsInitialized)
            AddToCell(item);
    }

    public T Find(uint id)
    {
        LinkedListNode<T> node;
        return m_Nodes.TryGetValue(id, out node) ? node.Value : null;
    }

    public void Remove(uint id)
    {
        LinkedListNode<T> node;
        if (!m_Nodes.TryGetValue(id, out node))
            return;
        m_Nodes.Remove(id);
        m_All.Remove(node);
        int cell;
        if (m_CellOf.TryGetValue(id, out cell))
        {
            m_Cells[cell].Remove(node.Value);
            m_CellOf.Remove(id);
        }
    }

    /// <summary>
    /// The live list: a caller may remove the current node after it has moved on to the next.
    /// </summary>
    public LinkedList<T> All()
    {
        return m_All;
    }

    /// <summary>
    /// A new list of the items whose current position lies within radius of center.
    /// </summary>
    public List<T> FindInRange(Vector2 center, float radius)
    {
        List<T> result = new List<T>();
        if (!IsInitialized)
            return result;
        float r2 = radius * radius;
        for (int y = CellY(center.y - radius); y <= CellY(center.y + radius); y++)
        {
            for (int x = CellX(center.x - radius); x <= CellX(center.x + radius); x++)
            {
                List<T> cell = m_Cells[y * m_CellsX + x];
                for (int i = 0; i < cell.Count; i++)
                    if ((cell[i].Position - center).sqrMagnitude <= r2)
                        result.Add(cell[i]);
            }
        }
        return result;
    }

    public void Clear()
    {
        m_All.Clear();
        m_Nodes.Clear();
        m_CellOf.Clear();
        if (IsInitialized)
            for (int i = 0; i < m_Cells.Length; i++)
                m_Cells[i].Clear();
    }
}
