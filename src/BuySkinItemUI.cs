/*
 * Shows the store item currently selected in StoreData: its name, an owned or not-owned
 * background, a remaining-time badge and a live preview that SkinPreview draws into a
 * RenderTexture. The texture is built in Awake, before any render. Enabling subscribes to the
 * selection-changed event and refreshes at once. From then on, Update redraws the preview every
 * frame with a growing animation time until the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuySkinItemUI : MonoBehaviour
{
	public Text m_SkinName;
	public Image m_Background;
	public GameObject m_Hightlight;
	public RawImage m_Preview;
	public GameObject m_ExpiredTime;
    public Sprite m_OwnedBackground;
    public Sprite m_NotOwnedBackground;

	GameMessages.SkinStoreItemInfo m_SkinStoreItemInfo;
	private RenderTexture m_RenderTexture;
	private int m_PreivewSkinID;
	private float m_PreviewAnimatingTime;
	private bool m_IsRender;

	void Awake()
	{
		Rect rect = m_Preview.rectTransform.rect;
		// The texture size comes from the preview rect, with the float width and height truncated
		// to whole pixels, and it has no depth buffer.
		m_RenderTexture = new RenderTexture((int)rect.width, (int)rect.height, 0);
		m_Preview.texture = m_RenderTexture;
	}

	void OnEnable()
	{
		StoreData.OnSelectedItemChanged += UpdateInfo;
		UpdateInfo ();
	}

	void OnDisable()
	{
		StoreData.OnSelectedItemChanged -= UpdateInfo;

		// The selected store item's OnHighlight is called and per-frame rendering stops, so
		// nothing is drawn while this panel is hidden.
		StoreData.m_SelectInfo.OnHighlight ();
		m_IsRender = false;
	}

	void Update()
	{
		if (m_IsRender) {
			m_PreviewAnimatingTime += Time.deltaTime;
			// The animation time keeps accumulating across refreshes, so the preview animation
			// continues rather than restarting.
			SkinPreview.Inst.Render (m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);
		}
	}

	public void UpdateInfo()
	{
		GameMessages.SkinStoreItemInfo info = StoreData.m_SelectInfo.GetDataInfo ();
		m_SkinStoreItemInfo = info;
		m_SkinName.text = LocalResources.SkinTable.Get (info.skinID).Name;

        // An equipped skin and a skin that is merely owned both get the owned background; only a
        // skin that is neither gets the not-owned one.
        if (IsSkinUsing())
        {
            m_Background.sprite = m_OwnedBackground;
        }
        else if (IsSkinOwned())
        {
            m_Background.sprite = m_OwnedBackground;
        }
        else
        {
             m_Background.sprite = m_NotOwnedBackground;
        }


		UpdateExpiredTime ();

		UpdatePreview ();
	}

	void UpdateExpiredTime()
	{
		int expiredTime = GetExpiredTimeLeft ();
		if (m_ExpiredTime != null) {
			// A value of zero still shows the badge; only a negative value hides it.
			if (expiredTime >= 0) {
				m_ExpiredTime.SetActive (true);
				m_ExpiredTime.GetComponentInChildren<UITimeText> ().SetTime (expiredTime);
			} else {
				m_ExpiredTime.SetActive (false);
			}
		}
	}

	void UpdatePreview()
	{
		SkinPreview.Inst.Render(m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);

		StoreData.m_SelectInfo.Highlighted = false;
		// One render happens right away, so the preview is filled before the next Update; setting
		// this flag then keeps it animating.
		m_IsRender = true;
	}

    /// <summary>
    /// The player's owned record for this skin wins; the store offer's expiredTime is used only
    /// when no owned entry matches. For example, an owned entry with expiredTimeLeft 3600 yields
    /// 3600 whatever the offer lists.
    /// </summary>
    private int GetExpiredTimeLeft ()
    {
        GameMessages.SkinInfo[] skinsOwned = LocalPlayerDatabase.PlayerInfo.skinsOwned;
        for (int i = 0; i < skinsOwned.Length; ++i)
        {
            if (skinsOwned[i].skinID == m_SkinStoreItemInfo.skinID)
            {
                return skinsOwned[i].expiredTimeLeft;
            }
        }

        return m_SkinStoreItemInfo.expiredTime;
    }

    public bool IsSkinOwned()
    {
        return LocalPlayerDatabase.IsSkinOwned(m_SkinStoreItemInfo.skinID);
    }

    public bool IsSkinUsing()
    {
        return LocalPlayerDatabase.PlayerInfo.currentSkin.skinID == m_SkinStoreItemInfo.skinID;
    }
}
