/*
 * Lets a spectator in team witness mode pick which player to follow, either from a tab panel or
 * automatically after the watched player dies. Start turns the whole panel off unless both
 * WitnessMode and TeamMode are set, and otherwise wires the panel button and the player respawn
 * and death events. The latest rank sync is cached and drives the automatic choice. Every switch
 * is a CmdSwitchWitness sent to the server rather than a local change.
 */
using UnityEngine;

public class InGameTeamSwitchPanel : GameNetBehaviour
{
	public GameObject m_SwitchItemPrefab;
	public GameObject m_ClickToClosePanel;
	public GameObject m_SwitchPanelBtn;
	public UITabPage m_SwitchPanel;
	public UnityEngine.UI.Text m_WitnessNameText;
	
	public int m_SwitchCount = 3;

	GameMessages.RpcRankSync m_GameRanks;

	/// <summary>
	/// This is the currently watched player's id; InitalWitnessRoleID is the follow id the session
	/// started with, used as the fallback target.
	/// </summary>
	private uint WitnessRoleID { get { return InGameSceneMP.Inst.PlayerID; } }
	private uint InitalWitnessRoleID { get { return GameRuntimeMP.GameLogin.followID; } }  

	void Start()
	{        
        if (!GameRuntimeMP.WitnessMode || !GameRuntimeMP.TeamMode)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }
        m_SwitchItemPrefab.SetActive(false);
        m_SwitchPanel.gameObject.SetActive(false);

              EventTriggerListener.Get(m_SwitchPanelBtn).onClick = OnTriggerPanel;
        PlayerController.OnPlayerRespawn += OnWitnessPlayerRespawn;
        PlayerController.OnPlayerDead += OnWitnessPlayerDead;
    }

    void OnDestroy()
    {
        PlayerController.OnPlayerRespawn -= OnWitnessPlayerRespawn;
        PlayerController.OnPlayerDead -= OnWitnessPlayerDead;
    }

    void OnWitnessPlayerDead()
    {       
        if (GameRuntimeMP.AutoSwitchWitnessOn)
        {
            // Invoke looks the method up by its name string, so renaming OnAutoSwitchWitness would
            // silently stop this one-second delayed switch.
            Invoke("OnAutoSwitchWitness", 1);
        }
    }

    void OnWitnessPlayerRespawn()
    {
        m_WitnessNameText.text = InGameSceneMP.Inst.PlayerNameInfo.name;
        OnHideSwitchPanel();
        Debug.Log("OnWitnessPlayerRespawn");
    }

    public override void OnRankSync(GameMessages.RpcRankSync msg)
	{
		m_GameRanks = msg;
	}	

	void RefreshPanel()
	{	
        if (InGameSceneMP.Inst == null)
        {
            OnHideSwitchPanel();
            return;
        }

        m_SwitchPanel.gameObject.SetActive(true);
      
        m_SwitchPanel.SetSelectedTabIndex(InGameSceneMP.Inst.PlayerNameInfo.teamOrderID);
    }
	

	void CreateSwitchItem(int cnt,uint roleID, string name)
	{
		GameObject itemObj;
		// Existing children of the panel are reused by index, and new ones are instantiated only
		// past the current child count.
		if (cnt < m_SwitchPanel.transform.childCount)
		{
			itemObj = m_SwitchPanel.transform.GetChild(cnt).gameObject;
		}
		else
		{
			itemObj = GameObject.Instantiate(m_SwitchItemPrefab);
		}
		itemObj.SetActive(true);
		itemObj.transform.SetParent(m_SwitchPanel.transform, false);

		var item = itemObj.GetComponent<InGameSwitchItem>();
		item.SetInfo(roleID, name);
        EventTriggerListener.Get(itemObj).onClick = () => { OnChoose(item); };
    }

	public void OnChoose(InGameSwitchItem item)
	{
		// Choosing the player already being watched sends nothing, but the panel still toggles
		// closed.
		if(item.m_RoleID!= WitnessRoleID)
		{
			SwitchWitness(item.m_RoleID);
		}
		OnTriggerPanel();
	}

    void OnTriggerPanel()
    {
        m_SwitchPanel.gameObject.SetActive(!m_SwitchPanel.gameObject.activeSelf);
        // The click-to-close layer mirrors the panel, so it is visible exactly while the panel is
        // open.
        m_ClickToClosePanel.SetActive(m_SwitchPanel.gameObject.activeInHierarchy);
        if (m_SwitchPanel.gameObject.activeInHierarchy)
            RefreshPanel();
    }
    
    public void OnHideSwitchPanel()
	{		
        m_SwitchPanel.gameObject.SetActive(false);
        m_ClickToClosePanel.SetActive(false);
	}

    public void OnAutoSwitchWitness()
    {       
        if (m_GameRanks == null || InGameSceneMP.Inst == null)
        {
            return;
        }
        
        if (!GameRuntimeMP.WitnessMode)
        {
            return;
        }

        // For example, with ranks [npc, watched, 42] the first two are skipped and 42 is followed;
        // if every entry is skipped, the view returns to the initial follow id unless it is
        // already there.
        for (int index = 0; index < m_GameRanks.topRanks.Length; index++)
        {
            GameMessages.RankInfo rank = m_GameRanks.topRanks[index];
            if (InGameSceneMP.Inst.IsNpc(rank.id) || rank.id == WitnessRoleID)
            {
                continue;
            }

            SwitchWitness(rank.id);
            return;
        }

        if(InGameSceneMP.Inst.PlayerID != InitalWitnessRoleID)
        {
            SwitchWitness(InitalWitnessRoleID);
        }      
    }

    void SwitchWitness(uint roleID)
    {
        Debug.Log("SwitchWitness " + roleID);
        var switchWitness = new GameMessages.CmdSwitchWitness();
        switchWitness.followID = (int)roleID;
        GameNetManager.Inst.Send(switchWitness);
    }
}
