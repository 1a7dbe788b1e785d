/*
 * Every m_Interval seconds it takes at most one line from the BulletData on the same object and
 * gives it a clone of the hidden template Text. The line starts at the right edge of the current
 * row and DOTween slides it to the left edge over m_Duration seconds, then it is destroyed. Rows
 * are used in turn and wrap after m_RowCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The danmaku display beside BulletData: every m_Interval seconds it takes one queued line and
/// slides it across the area from right to left, on the next of m_RowCount rows.
/// </summary>
public class InGameBulletScreenArea : MonoBehaviour
{
    public Text m_LinePrefab;
    public float m_Interval = 0.8f;
    public float m_Duration = 8f;
    public float m_Width = 1280f;
    public float m_RowHeight = 40f;
    public int m_RowCount = 4;

    BulletData m_Data;
    List<Text> m_Lines = new List<Text>();
    float m_LastTime;
    int m_Row;

    void Start()
    {
        m_Data = GetComponent<BulletData>();
        m_LinePrefab.gameObject.SetActive(false);
    }

    void Update()
    {
        // The timer restarts even when the queue turns out empty, so a line that arrives then
        // waits for the next interval.
        if (Time.time - m_LastTime < m_Interval)
            return;
        m_LastTime = Time.time;
        string words = m_Data.DequeueWords();
        if (string.IsNullOrEmpty(words))
            return;
        Text line = Instantiate(m_LinePrefab);
        line.gameObject.SetActive(true);
        line.transform.SetParent(transform, false);
        line.text = words;
        // Example: with width 1280 and row height 40, row 2 starts at (640, -80) and slides to x
        // -640.
        line.rectTransform.anchoredPosition = new Vector2(m_Width * 0.5f, -m_Row * m_RowHeight);
        // m_RowCount must be above zero, or this modulo throws.
        m_Row = (m_Row + 1) % m_RowCount;
        m_Lines.Add(line);
        line.rectTransform.DOAnchorPosX(-m_Width * 0.5f, m_Duration).OnComplete(() => Remove(line));
    }

    void Remove(Text line)
    {
        m_Lines.Remove(line);
        Destroy(line.gameObject);
    }

    public void Clear()
    {
        for (int i = 0; i < m_Lines.Count; i++)
        {
            // Killing the tween first keeps its OnComplete from later calling Remove on a line
            // that is already destroyed.
            m_Lines[i].rectTransform.DOKill();
            Destroy(m_Lines[i].gameObject);
        }
        m_Lines.Clear();
    }
}
