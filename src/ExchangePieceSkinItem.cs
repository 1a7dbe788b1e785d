/*
 * A single row in the piece-exchange list that is cheap when scrolled out of view. Its content
 * root starts hidden and is shown only when the item becomes visible in the UI mask, and a fresh
 * RenderTexture is created each time that happens. UpdateInfo stores the data and marks the
 * preview dirty. Update then renders once while the item is unselected, or every frame while it is
 * the selected item. Selected makes this row the shared selection in StoreData and notifies
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangePieceSkinItem : MonoBehaviour
{
        public GameObject m_RootItem;
	public Text m_SkinName;
	public Image m_Background;
	public GameObject m_Hightlight;
	public RawImage m_Preview;
	public GameObject m_ExpiredTime;
	public Sprite m_OwnedBackground;
	public Sprite m_NotOwnedBackground;
        public GameObject m_PieceLable;

	GameMessages.SkinStoreItemInfo m_SkinStoreItemInfo;
	private RenderTexture m_RenderTexture;
	private bool m_IsRender;
	/// <summary>
	/// This is set whenever the data or the texture changes; UpdatePreview clears it after one
	/// render.
	/// </summary>
	private bool m_PreviewDirty;

	private float m_PreviewAnimatingTime;

	void Awake()
	{
            m_RootItem.SetActive(false);
	}

	void Update()
	{
            // No rendering happens while the content is hidden, so off-screen items cost nothing.
            if (m_RootItem.activeSelf)
            {
                if (m_IsRender)
                {
                    m_PreviewAnimatingTime += Time.deltaTime;
                    SkinPreview.Inst.Render(m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);
                }
                else
                {
                    UpdatePreview();
                }
            }
	}

	/// <summary>
	/// Becoming visible activates the content, builds a texture sized to the preview rect and draws
	/// immediately.
	/// </summary>
	void OnVisibleInUIMask()
	{
            if (!m_RootItem.activeSelf)
            {
                m_RootItem.SetActive(true);

                Rect rect = m_Preview.rectTransform.rect;
                m_RenderTexture = new RenderTexture((int)rect.width, (int)rect.height, 0);
                m_Preview.texture = m_RenderTexture;
                m_PreviewDirty = true;

                UpdatePreview();
            }
	}

	void OnInvisibleInUIMask()
	{
            if (m_RootItem.activeSelf)
            {
                m_RootItem.SetActive(false);
            }
	}

	public void UpdateInfo(GameMessages.SkinStoreItemInfo info)
	{
		m_SkinStoreItemInfo = info;
		m_SkinName.text = LocalResources.SkinTable.Get (info.skinID).Name;

                GameMessages.SkinPieceInfo pieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(m_SkinStoreItemInfo.skinID);

                if (pieceInfo != null)
                {
                    // When a piece record exists, only the raw count is shown; otherwise the label
                    // shows zero of the required amount in white.
                    m_PieceLable.GetComponent<Text>().text = pieceInfo.pieceNum.ToString();
                }
                else
                {

                    m_PieceLable.GetComponent<Text>().text = string.Format(Localization.HaveExchangePiece, 0, m_SkinStoreItemInfo.needPiece);

                    m_PieceLable.GetComponent<Text>().color = Color.white;
                }

		m_PreviewDirty = true;
	}

	void UpdatePreview()
	{
		// UpdateInfo can run before the item has ever been visible, when there is no texture yet;
		// the flag stays set so the first visible frame draws it.
		if (!m_PreviewDirty || m_RenderTexture == null)
                {
                    return;
                }

		SkinPreview.Inst.Render (m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);
            
		m_PreviewDirty = false;
	}

	public GameMessages.SkinStoreItemInfo GetDataInfo()
	{
            return m_SkinStoreItemInfo;
	}

	/// <summary>
	/// The previous selection loses its highlight and stops animating before this item takes over,
	/// so at most one item animates. Listeners are told afterwards, so they see the new selection.
	/// </summary>
	public void Selected()
	{
		if (StoreData.m_ExchangePieceSelectInfo != null)
		{
                    StoreData.m_ExchangePieceSelectInfo.m_Hightlight.gameObject.SetActive (false);
                    StoreData.m_ExchangePieceSelectInfo.m_IsRender = false;
		}

		StoreData.m_ExchangePieceSelectInfo = this;

		StoreData.m_ExchangePieceSelectInfo.m_Hightlight.gameObject.SetActive (true);


		StoreData.m_ExchangePieceSelectInfo.m_IsRender = true;

		if (StoreData.OnSelectedExchangeItemChanged != null) {
                    StoreData.OnSelectedExchangeItemChanged ();
		}
	}

}
