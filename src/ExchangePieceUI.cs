/*
 * Lists the skins the player owns that can still be composed and have pieces. It lets the player
 * pick one and choose how many exchanges to make at its per-skin rate. Store or player-info
 * changes and full-screen toggles mark the list dirty, and Update rebuilds it at most once per
 * frame. The rebuild reuses pooled item objects and reselects an item, which fires the selection
 * event that UpdateExchangeInfo listens to. The count field is clamped by ShowExchangeTxt and read
 * back by the exchange button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ExchangePieceUI : MonoBehaviour
{
	public Transform m_Content;
	public ExchangePieceSkinItem m_ItemPrefab;


	public Text m_ExchangeProportion;
	public Text m_ExchangeSavings;
	public GameObject m_ExchangeBtn;

        public InputField m_ExchangeNum;
	List<GameMessages.SkinPieceInfo> m_ShowSkinInfos = new List<GameMessages.SkinPieceInfo>();

	/// <summary>
	/// The last clamped count shown in the field; the +1 and -1 buttons step from this value, not
	/// from the field text.
	/// </summary>
	int currExchangeNum;
	
	private bool m_Dirty = true;
	private List<ExchangePieceSkinItem> m_Items = new List<ExchangePieceSkinItem>();

	void Start()
	{
		// The prefab serves only as a template for clones and stays hidden itself.
		m_ItemPrefab.gameObject.SetActive (false);
		GameSettings.Inst.OnFullScreenChanged += MarkDirtyLater;
		LocalPlayerDatabase.OnStoreInfoChanged += MarkDirty;
		LocalPlayerDatabase.OnPlayerInfoChanged += MarkDirty;
                // Refreshing the store on start leads to OnStoreInfoChanged, which marks the list
                // dirty and rebuilds it.
                LocalPlayerDatabase.RefreshStore(null);
	}

        void OnDestroy()
	{
            GameSettings.Inst.OnFullScreenChanged -= MarkDirtyLater;

            LocalPlayerDatabase.OnStoreInfoChanged -= MarkDirty;
            LocalPlayerDatabase.OnPlayerInfoChanged -= MarkDirty;
	}

	void OnEnable()
	{
            StoreData.OnSelectedExchangeItemChanged += UpdateExchangeInfo;


            // The main store selection loses its highlight while this panel is open, and OnDisable
            // restores it.
            if (StoreData.m_SelectInfo != null)
            {
                StoreData.m_SelectInfo.Highlighted = false;
            }


            UpdateExchangeInfo();
	}

	void OnDisable()
	{
            StoreData.OnSelectedExchangeItemChanged -= UpdateExchangeInfo;

            if (StoreData.m_SelectInfo != null)
            {
                StoreData.m_SelectInfo.Highlighted = true;
            }
	}

	void Update()
	{
            if (m_Dirty)
            {
                UpdateItems();
                m_Dirty = false;
            }
	}

	void MarkDirty()
	{
            m_Dirty = true;
	}

	void MarkDirtyLater()
	{
            // Invoke finds the method by name, so renaming MarkDirty breaks this delay. The
            // 0.1-second wait lets the layout settle after a full-screen change.
            Invoke("MarkDirty", 0.1f);
	}

	void UpdateItems()
	{

		if (LocalPlayerDatabase.PlayerInfo != null)
		{
			GameMessages.SkinPieceInfo[] m_SkinsOwned = LocalPlayerDatabase.PlayerInfo.skinsOwnedPiece;

			m_ShowSkinInfos.Clear();
				
                        for (int i = 0; i < m_SkinsOwned.Length; ++i)
                        {

                            // Eligibility is tested against the seven-day offer only; a skin
                            // without that offer is skipped.
                            GameMessages.SkinStoreItemInfo info = LocalPlayerDatabase.FindSkinStoreItemInfo(m_SkinsOwned[i].skinID, StoreData.BuySevenDaySec);

                            if (info == null)
                                continue;

                            bool showCompose = GameMessages.SkinObtainType.TestFlag(info.obtainType, GameMessages.SkinObtainType.Compose);

                            // A skin is listed only if it has a non-zero id, is owned, allows
                            // composing and has at least one piece.
                            if (m_SkinsOwned[i].skinID != 0 && LocalPlayerDatabase.IsSkinOwned(m_SkinsOwned[i].skinID) && showCompose && m_SkinsOwned[i].pieceNum > 0)
					{
                            GameMessages.SkinPieceInfo pieceInfo = m_SkinsOwned[i];

                            m_ShowSkinInfos.Add(pieceInfo);
                        }
			}






			// resize items
			ResizeItems(m_ShowSkinInfos.Count);
			
			// setup items
			for (int itemIndex = 0; itemIndex < m_ShowSkinInfos.Count ; ++itemIndex)
			{
                            GameMessages.SkinStoreItemInfo showSkinInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(m_ShowSkinInfos[itemIndex].skinID, StoreData.BuySevenDaySec);

				// After ResizeItems, the item list has exactly one entry per shown skin, so the
				// indexes line up.
				m_Items[itemIndex].UpdateInfo(showSkinInfo);
			}
				
			// setup selected
			if (StoreData.m_ExchangePieceSelectInfo != null && StoreData.IsCanExchange(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID))
			{
                            StoreData.m_ExchangePieceSelectInfo.Selected();
			}
			else if (m_ShowSkinInfos.Count > 0)
			{
                            m_Items[0].Selected();
			}
			else
			{
                            ShowDefaultTxt();
			}

		}
	}

	void ResizeItems(int count)
	{
            while (m_Items.Count < count)
            {
                ExchangePieceSkinItem item = Instantiate<ExchangePieceSkinItem>(m_ItemPrefab);
                item.gameObject.SetActive(true);
                // Passing false keeps the prefab's local layout values under the content parent.
                item.transform.SetParent(m_Content, false);
                m_Items.Add(item);
            }

            // Extra items are destroyed from the end, so the remaining items keep their order.
            while (m_Items.Count > count)
            {
                int lastItemIndex = m_Items.Count - 1;
                Destroy(m_Items[lastItemIndex].gameObject);
                m_Items.RemoveAt(lastItemIndex);
            }
	}

        void UpdateExchangeInfo()
        {
            if (StoreData.m_ExchangePieceSelectInfo != null)
            {
                m_ExchangeBtn.GetComponent<Button>().interactable = true;
                
                GameMessages.SkinPieceInfo m_SkinPieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID);

                SkinInfo m_CurrentSkinInfo = LocalResources.SkinTable.Get(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID);
                if (m_SkinPieceInfo != null)
                {
                    // The starting count is the maximum possible, using integer division. For
                    // example, 25 pieces at 10 per exchange gives 2.
                    ShowExchangeTxt(m_SkinPieceInfo.pieceNum / m_CurrentSkinInfo.ExchangeNum);
                }
                else
                {
                    ShowDefaultTxt();
                }
            }
            else
            {
                ShowDefaultTxt();
            }
        }

        void ShowDefaultTxt()
        {
            m_ExchangeBtn.GetComponent<Button>().interactable = false;
            m_ExchangeNum.text = "--";
            currExchangeNum = 0;
        }

        /// <summary>
        /// The count is clamped to the range from zero to pieceNum / ExchangeNum. This method
        /// assumes a piece record exists for the selected skin, as UpdateExchangeInfo checked.
        /// </summary>
        void ShowExchangeTxt(int exchangeNum)
        {
            if (exchangeNum < 0)
            {
                exchangeNum = 0;
            }

            GameMessages.SkinPieceInfo m_SkinPieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID);
            SkinInfo m_CurrentSkinInfo = LocalResources.SkinTable.Get(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID);

            if (exchangeNum > m_SkinPieceInfo.pieceNum / m_CurrentSkinInfo.ExchangeNum)
            {
                exchangeNum = m_SkinPieceInfo.pieceNum / m_CurrentSkinInfo.ExchangeNum;
            }


            m_ExchangeProportion.text = string.Format(Localization.ExchangeProportion, m_CurrentSkinInfo.ExchangeNum.ToString());
            currExchangeNum = exchangeNum;
            m_ExchangeNum.text = exchangeNum.ToString();
            // The first value is the pieces used and the second is the pieces left. For example, 2
            // exchanges at 10 each out of 25 shows 20 and 5.
            m_ExchangeSavings.text = string.Format(Localization.ExchangeSavings, (exchangeNum * m_CurrentSkinInfo.ExchangeNum).ToString(), (m_SkinPieceInfo.pieceNum - exchangeNum * m_CurrentSkinInfo.ExchangeNum).ToString());
            if (exchangeNum == 0)
            {
                m_ExchangeBtn.GetComponent<Button>().interactable = false;
            }
            else
            {
                m_ExchangeBtn.GetComponent<Button>().interactable = true;
            }
        }

        public void ChangeExchangeNum()
        {
            if (StoreData.m_ExchangePieceSelectInfo != null)
            {
                // An empty field is treated as zero, which then clamps to zero and disables the
                // button.
                if (m_ExchangeNum.text == string.Empty)
                {
                    m_ExchangeNum.text = "0";
                }

                int exchangeNum = System.Convert.ToInt32(m_ExchangeNum.text);
                
                ShowExchangeTxt(exchangeNum);
            }
        }

	public void AddExchange()
	{
            if (StoreData.m_ExchangePieceSelectInfo != null)
            {
                ShowExchangeTxt(currExchangeNum + 1);
            }
	}

        public void ReduceExchange()
	{
            if (StoreData.m_ExchangePieceSelectInfo != null)
            {
                ShowExchangeTxt(currExchangeNum - 1);
            }
	}

	public void ExchangePieceBtnClick()
	{

            if (StoreData.m_ExchangePieceSelectInfo != null)
            {
                // The field text has been clamped by ShowExchangeTxt, so it holds the count that
                // is sent.
                int exchangeNum = int.Parse(m_ExchangeNum.text);
                if (exchangeNum != 0)
                {
                    LocalPlayerDatabase.ExchangePiece(StoreData.m_ExchangePieceSelectInfo.GetDataInfo().skinID, exchangeNum, onSuccess);
                }
            }
	}

        private void onSuccess()
        {
            UILobby.Current.ShowTips("兑换成功");
        }
}
