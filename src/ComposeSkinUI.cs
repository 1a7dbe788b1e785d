/*
 * Lets the player compose the selected skin from pieces for a duration chosen by three toggles.
 * ShowInfo finds the store offer for that duration and compares the player's own pieces plus the
 * allowed universal pieces with what the offer needs. It then colours the count, fills the label
 * and enables or disables the compose button. ComposeSkin re-reads the toggles and sends a
 * piece-based purchase, and success shows a tip, records the skin and leaves the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComposeSkinUI : MonoBehaviour
{
	public GameObject m_MyPiece;
	public GameObject m_UniversalPiece;
	public GameObject m_CanUsingLable;
        public GameObject m_BuySevenDayToggle;
        public GameObject m_BuyThirtyDayToggle;
        public GameObject m_BuyForeverToggle;

        public Text m_BuySevenDayTxt;
        public Text m_BuyThirtyDayTxt;

        public Text m_BuyForeverDayTxt;

        public GameObject ComposeBtn;

	public Color m_SatisfyColor;
	void Start () {
		
	}

    void OnDestroy()
    {
        // Unsubscribing here as well as in OnDisable is harmless, because removing a missing
        // handler from a C# event does nothing.
        StoreData.OnSelectedItemChanged -= ShowInfo;
    }

    void OnEnable()
    {
        StoreData.OnSelectedItemChanged += ShowInfo;

        ShowInfo ();
    }

    void OnDisable()
    {
        StoreData.OnSelectedItemChanged -= ShowInfo;
    }

	public void ShowInfo()
	{
                // The offer depends on which duration toggle is on, so any toggle change must call
                // ShowInfo again to keep the counts right.
                GameMessages.SkinStoreItemInfo info = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, getComposeType());

		GameMessages.SkinPieceInfo  mySkinPieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(StoreData.m_SelectInfo.GetDataInfo().skinID);
		// A missing piece record or offer is shown as 0, so the text always formats.
		m_MyPiece.GetComponent<Text> ().text = string.Format (Localization.HavePiece, mySkinPieceInfo == null ? 0 : mySkinPieceInfo.pieceNum, info == null ? 0 : info.needPiece);

		GameMessages.SkinPieceInfo  universalPiecfeInfo = LocalPlayerDatabase.FindSkinPieceInfo(StoreData.UniversalPieceId);
		m_UniversalPiece.GetComponent<Text> ().text = string.Format (Localization.UniversalPiece, universalPiecfeInfo == null ? 0 : universalPiecfeInfo.pieceNum);

                            int canUsingPieceNum;
                            // Universal pieces count only up to the offer's canUseAll cap. For
                            // example, 12 universal pieces with canUseAll 5 gives 5, while 3
                            // universal pieces gives 3. Without an offer, the full universal count
                            // is used.
                            if (universalPiecfeInfo != null && info != null && universalPiecfeInfo.pieceNum >= info.canUseAll)
                            {
                                canUsingPieceNum = info.canUseAll;
                            }
                            else
                            {
                                canUsingPieceNum = universalPiecfeInfo == null ? 0 : universalPiecfeInfo.pieceNum;
                            }



		// All three records must exist before composing is possible; if any is missing, the button
		// is disabled and the count is red.
		if (info != null && mySkinPieceInfo != null && universalPiecfeInfo != null)
		{

                                int okRed = 0;
                    
                                // For example, owning 3 pieces against a need of 10 with 5 usable
                                // universal pieces gives 3 + 5 = 8 < 10, so composing is blocked.
                                if ((info.needPiece > mySkinPieceInfo.pieceNum + canUsingPieceNum))
                                {

                                    m_MyPiece.GetComponent<Text>().color = Color.red;
                    
                                    m_CanUsingLable.GetComponent<Text>().text = canUsingPieceNum.ToString();

                                    ComposeBtn.GetComponent<Button>().interactable = false;
                                }
                                else
                                {

                                    // okRed is how many universal pieces the compose would use.
                                    // Owning 7 of 10 gives 3, and owning 12 of 10 gives 0. Owning
                                    // exactly 10 takes the second branch: 10 - 10 = 0.
                                    okRed = (mySkinPieceInfo.pieceNum - info.needPiece) > 0 ? 0 : info.needPiece - mySkinPieceInfo.pieceNum;

                                    m_CanUsingLable.GetComponent<Text>().text = okRed.ToString();

                                    m_MyPiece.GetComponent<Text>().color = m_SatisfyColor;
                    
                                    ComposeBtn.GetComponent<Button>().interactable = true;
                                }

                            }
                            else
                            {
                                m_MyPiece.GetComponent<Text>().color = Color.red;
                
                                m_CanUsingLable.GetComponent<Text>().text = canUsingPieceNum.ToString();
                
                                ComposeBtn.GetComponent<Button>().interactable = false;
                            }

                            // Every duration's requirement is shown, whichever toggle is selected.
                            ShowNeedPieceTxt(m_BuySevenDayTxt, StoreData.BuySevenDaySec);
                            ShowNeedPieceTxt(m_BuyThirtyDayTxt, StoreData.BuyThirtyDaySec);
                            ShowNeedPieceTxt(m_BuyForeverDayTxt, StoreData.BuyForeverSec);

    }

        private void ShowNeedPieceTxt(Text currText, int currTime)
        {
            GameMessages.SkinStoreItemInfo info = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, currTime);

           

            if (info != null)
            {
                currText.text = info.needPiece.ToString();
            }
            else
            {
                // A dash placeholder marks a duration that has no offer for this skin.
                currText.text = "---";
            }
        }

	public void ComposeSkin()
	{
                        // HasForeverOfSkin shows its own tip when it returns true, so nothing else
                        // needs to be shown here.
                        if(!HasForeverOfSkin()){
                            GameMessages.SkinStoreItemInfo info = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, getComposeType());

                            

                            LocalPlayerDatabase.BuySkin(info.id, StoreData.BuyStoreTypeOfPiece, onSuccess);
                        }
	}

        /// <summary>
        /// The thirty-day toggle is checked before the seven-day one, and forever is the fallback
        /// when neither is on.
        /// </summary>
        public int getComposeType()
        {
            if (m_BuyThirtyDayToggle.GetComponent<Toggle>().isOn)
            {
                return StoreData.BuyThirtyDaySec;
            }
            else if(m_BuySevenDayToggle.GetComponent<Toggle>().isOn)
            {
                return StoreData.BuySevenDaySec;
            }
            else
            {
                return StoreData.BuyForeverSec;
            }
        }

        bool HasForeverOfSkin()
        {
            if (StoreData.HasForeverOfSkin(StoreData.m_SelectInfo.GetDataInfo().skinID))
            {
                UILobby.Current.ShowTips(Localization.HasForeverSkin);

                return true;
            }

            return false;
        }

        void onSuccess()
        {
            UILobby.Current.ShowTips(Localization.ComposeSuccessTxt);

            StoreData.AddNewSkins(StoreData.m_SelectInfo.GetDataInfo().skinID);

            UILobby.Current.GoBack();
        }
}
