/*
 * Builds a pop-up list of preset bullet-screen phrases from LocalResources.BulletScreenTable and
 * sends the chosen phrase's id to the server with CmdSendWords, rate-limited by m_TimeInterval.
 * The panel toggles between shown and hidden through m_IsPanelShow, with m_ClickPanel active only
 * while it is shown. On each player respawn it also points the flower and player-space buttons at
 * the currently watched player. A successful flower send posts word id 0.
 */
using UnityEngine;

public class InGameWordsPanel : MonoBehaviour
{
	public GameObject m_InGameWordItem;
	public GameObject m_BulletScreen;
    public GameObject m_SendFlowers;
    public GameObject m_ClickPanel;
    public PlayerSpaceButton m_PlayerSpaceBtn;
    public float m_TimeInterval = 5.0f;

	bool m_IsPanelShow;
	float m_lastTime;

    FlowerButton m_FlowerButton;

	void Start()
	{
        PlayerController.OnPlayerRespawn += InitialPlayerContent;
		m_InGameWordItem.SetActive(false);

		if (m_BulletScreen != null) {
			EventTriggerListener.Get(m_BulletScreen).onClick = OnSendBulletScreen;
		}

		// InitWorsPanel ends by hiding this object, so the panel starts closed once its items are
		// built.
		InitWorsPanel();
	}

    void OnDestroy()
    {    
        PlayerController.OnPlayerRespawn -= InitialPlayerContent;
    }

    void InitialPlayerContent()
    {
        if (m_SendFlowers != null)
        {
            m_FlowerButton = m_SendFlowers.GetComponent<FlowerButton>();
            uint playerId = InGameSceneMP.Inst.PlayerID;
            // The flower target's name is shown as the account name followed by the player name in
            // parentheses.
            string otherName = string.Format("{0}({1})",
                InGameSceneMP.Inst.PlayerNameInfo.publicInfo.accountName,
                InGameSceneMP.Inst.PlayerNameInfo.name);
            m_FlowerButton.SetFlowerInfo(playerId, otherName, false);
            m_FlowerButton.OnFlowerSent = OnSendFlowerSuccess;
            InGameFlowerContinueButton continueBtn = m_SendFlowers.GetComponent<InGameFlowerContinueButton>();
            if (continueBtn != null)
                continueBtn.OnUp();
        }

        if (m_PlayerSpaceBtn != null)
        {
            m_PlayerSpaceBtn.SetPlayerID(InGameSceneMP.Inst.PlayerID, -1);
        }
    }

    void InitWorsPanel()
    {	
	    // Creates one item for each table id from 1 to 6; only ids found in the table get text,
	    // their id and a click handler.
	    for (int index = 1; index < 7; index++) 
        {
            GameObject itemObj = GameObject.Instantiate(m_InGameWordItem);
            itemObj.SetActive(true);

            itemObj.transform.SetParent(transform, false);

			BulletScreenInfo info = LocalResources.BulletScreenTable.Get (index);
            if (info != null)
            {
                itemObj.transform.GetComponentInChildren<UnityEngine.UI.Text>().text = info.Content;
                itemObj.GetComponent<InGameWordsItem>().id = index;
                EventTriggerListener.Get(itemObj).onClick = () => { OnChoose(itemObj); };
            }
        }
		HideSelf ();
    }

    void OnChoose(GameObject go)
    {
        if (go != null)
        {
            if (GameSettings.Inst.BulletScreenStatus)
            {
                // m_lastTime starts at 0, so besides spacing out sends this also rejects any
                // choice in the first m_TimeInterval seconds of game time. For example, with an
                // interval of 5, a send at 10 s blocks further choices until after 15 s.
                if (Time.time - m_lastTime <= m_TimeInterval)
                {                   
                    UILobby.Current.ShowTips(Localization.BulletScreenTooFast);
                }
                else
                {
                    m_lastTime = Time.time;
                    int id = go.GetComponent<InGameWordsItem>().id;
                    SendBulletScreenToServer(id);
                    string content = LocalResources.BulletScreenTable.Get(id).Content;
                    UILobby.Current.ShowTips(content);
                }
            }
            else
            {
                UILobby.Current.ShowTips(Localization.BulletScreenOffTip);                
            }
            // Every choice toggles the panel, which closes it because it had to be open to be
            // clicked.
            OnSendBulletScreen();
        }
    }

    void OnSendFlowerSuccess()
    {
        SendBulletScreenToServer(0);
    }

    void SendBulletScreenToServer(int id)
    {
        var cmdSendWord = new GameMessages.CmdSendWords();
        cmdSendWord.wordID = id;
        GameNetManager.Inst.Send(cmdSendWord);
    }	

    public void OnSendBulletScreen()
    {
        TrriglePanel();
    }

    void TrriglePanel()
    {
        // Toggles on the flag rather than on the object's active state.
        if (!m_IsPanelShow)
        {
            ShowSelf();
        }
        else
        {
            HideSelf();
        }
    }

    void ShowSelf()
    {
        m_ClickPanel.SetActive(true);
        m_IsPanelShow = true;
        gameObject.SetActive(true);
    }

    public void HideSelf()
    {
        m_ClickPanel.SetActive(false);
        gameObject.SetActive(false);
        m_IsPanelShow = false;
    }
}
