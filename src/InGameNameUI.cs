/*
 * Every frame, places one pooled name label over the head of each slither in the scene.
 * ValidateCache first sends the labels of slithers that left the list to a free queue. AcquireItem
 * then returns a slither's cached label, dequeues a free one, or instantiates the prefab.
 * Positions go from world space to viewport coordinates and then into this rect.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class InGameNameUI : MonoBehaviour {
    public InGameNameItem m_NameItemPrefab;
	public Vector2 m_Offset = new Vector2 (0f, -0.5f);
	public float m_PlayerSelfHideDelay = 3f;

    private RectTransform rectTransform;

    /// <summary>
    /// A list of slither-label pairs searched one by one. Each slither appears at most once,
    /// because AcquireItem adds a pair only after a failed lookup.
    /// </summary>
    private List<KeyValuePair<Slither, InGameNameItem>> m_NameItemCache = new List<KeyValuePair<Slither, InGameNameItem>>();
    private Queue<InGameNameItem> m_FreeNameItems = new Queue<InGameNameItem>();
	private PlayerController m_LastPlayer;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // The template is hidden so it never shows itself; clones are activated when they are
        // handed out.
        m_NameItemPrefab.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        List<Slither> slithers = InGameScene.Inst.Slithers;

        ValidateCache(slithers);

        Rect rect = rectTransform.rect;
        for (int i = 0; i < slithers.Count; ++i)
        {
            Slither slither = slithers[i];
			// A slither whose head is inactive keeps its cached label, but the label stays at its
			// last position and is not updated this frame.
			if (!slither.Body.m_Head.gameObject.activeSelf) {
				continue;
			}

            InGameNameItem item = AcquireItem(slither);

			// Moves the point half the body width along the offset direction, then adds the
			// offset. With offset (0,-0.5) and width 2, the label sits 1.5 units below the head.
			Vector2 pos = (Vector2)slither.Body.m_Head.position + m_Offset.normalized * slither.Width * 0.5f + m_Offset;
			pos = Camera.main.WorldToViewportPoint (pos);

			CanvasGroup group = item.GetComponent<CanvasGroup> ();

			item.SetName(slither.name);
			item.SetBlueVipInfo(slither.ID);
			if (!item.HasAreaShown && !string.IsNullOrEmpty(slither.Area)) {
				string arr = string.Empty;
				// An area of exactly two space-separated parts uses the second part, so "A B"
				// gives "B". Any other area uses the first part.
				string[] areaArr = slither.Area.Split (' ');
				if (areaArr.Length == 2)
				{
					arr = areaArr[1];
				}
				else {
					arr = areaArr[0];
				}
				item.SetArea (arr);
			}

			if (slither.ID == InGameScene.Inst.PlayerID) {
				if (m_LastPlayer != PlayerController.Inst) {
					m_LastPlayer = PlayerController.Inst;
					group.alpha = 1f;
					
				}
			} else 
				group.alpha = 1;

            (item.GetComponent<RectTransform>()).anchoredPosition = MathUtility.Lerp(rect.min, rect.max, pos);
        }
    }

    private InGameNameItem AcquireItem(Slither slither)
    {
        for (int i = 0; i < m_NameItemCache.Count; ++i) {
            if (m_NameItemCache[i].Key == slither) {
                return m_NameItemCache[i].Value;
            }
        }

        if (m_FreeNameItems.Count > 0) {
            InGameNameItem item = m_FreeNameItems.Dequeue();
            item.gameObject.SetActive(true);

            m_NameItemCache.Add(new KeyValuePair<Slither, InGameNameItem>(slither, item));
            return item;
        }

        InGameNameItem n = Instantiate(m_NameItemPrefab);
        n.gameObject.SetActive(true);
        n.transform.SetParent (transform, false);

        m_NameItemCache.Add(new KeyValuePair<Slither, InGameNameItem>(slither, n));
        return n;
    }

    private void ValidateCache(List<Slither> slithers)
    {
        int i = 0;
        while(i< m_NameItemCache.Count) {
            KeyValuePair<Slither, InGameNameItem> p = m_NameItemCache[i];
			if (!slithers.Contains(p.Key)) {
				p.Value.SetFree ();
				// Kills the label's running CanvasGroup tweens so a recycled label does not keep
				// animating from its old owner.
				p.Value.GetComponent<CanvasGroup> ().DOKill ();
				m_FreeNameItems.Enqueue (p.Value);
				m_NameItemCache.RemoveAt (i);
			} else {
				i++;
			}
        }
    }
}
