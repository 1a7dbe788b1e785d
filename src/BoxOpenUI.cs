/*
 * A page that reveals the items from an opened box one card at a time. SetInfo turns on the effect
 * object chosen by the box's EffectId, queues the items and schedules the first ShowItem after
 * m_FirstOpenDelay seconds. Each ShowItem destroys the previous card, builds a card for the front
 * of the queue, tweens it and triggers the box animation. ShowResult fills in the card's name and
 * count when the tween ends. Once the queue is empty, ShowItem leaves the page, runs the
 * completion callback and refreshes assets. OpenBoxByTypeID is a static entry point that requests
 * an open by box ID and type, then drives the same page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class BoxOpenUI : MonoBehaviour
{
    public float m_FirstOpenDelay = 2;
    public GameObject m_Item;
    public GameObject m_Icon;
    public GameObject m_Frame;
    public GameObject m_ClickBoxFx;
    public GameObject[] m_BoxEffect;

    private Animator m_BoxAnimator;
    private GameMessages.ItemInfo m_ItemInfo;
    /// <summary>
    /// Items still to reveal. SetInfo appends to this list without clearing it, and ShowItem takes
    /// items from the front.
    /// </summary>
    private List<GameMessages.ItemInfo> m_Golist = new List<GameMessages.ItemInfo>();
    private GameObject m_LastCard;
    private Delegates.VoidCallback m_OnComplete;
    /// <summary>
    /// True while a card tween is running, so calls to ShowItem in that time are ignored.
    /// </summary>
    private bool m_ItemMoving;

    void Start()
    {
        m_Item.SetActive(false);
    }

    public void SetInfo(int boxID, GameMessages.ItemInfo[] itemInfo, Delegates.VoidCallback onComplete = null)
    {

        for (int i = 0; i< m_BoxEffect.Length; ++i)
        {
            m_BoxEffect[i].SetActive(false);
        }

        // EffectId indexes m_BoxEffect directly, so it must be within the array. Every other
        // effect was hidden just before, so only this one shows.
        GameObject go = m_BoxEffect[LocalResources.BoxTable.Get(boxID).EffectId];
        go.SetActive(true);
        m_BoxAnimator = go.GetComponentInChildren<Animator>();

        m_ItemMoving = false;
        m_OnComplete = onComplete;

        ChangeBoxSprite boxSprite = go.GetComponentInChildren<ChangeBoxSprite>();
        if (boxSprite != null)
        {
            boxSprite.SetBoxId(boxID);
        }
      
        for (int i = 0; i < itemInfo.Length; ++i)
        {
            m_Golist.Add(itemInfo[i]);
        }

        // Invoke is called by method name, so renaming ShowItem breaks this silently.
        Invoke("ShowItem", m_FirstOpenDelay);
    }

    public void ShowItem()
    {
        if (m_ItemMoving)
        {
            return;
        }
        m_ItemMoving = true;
        // An earlier call cancels the pending delayed one, so the first card is not shown twice.
        CancelInvoke("ShowItem");

        if (m_LastCard != null)
        {
            GameObject.Destroy(m_LastCard.gameObject);
        }

        if (m_Golist.Count > 0)
        {
            m_ItemInfo = m_Golist[0];

            DropItem item = LocalResources.DropItemTable.Get(m_ItemInfo.itemID);
            // A skin is recorded as new when its card is revealed, before the tween ends.
            if (item.Type == DropItemType.Skin)
            {
                StoreData.AddNewSkins(item.TypeId);
            }

            // With a frame, the icon is drawn inside it. Without one, the icon sprite goes into
            // the frame image and the separate icon is hidden.
            if (!string.IsNullOrEmpty(item.Frame))
            {
                m_Frame.SetActive(true);
                m_Icon.SetActive(true);
                m_Icon.GetComponent<Image>().sprite = SpriteSource.Inst.FindSprite(item.Icon);
                m_Frame.GetComponent<Image>().sprite = SpriteSource.Inst.FindSprite(item.Frame);
            }
            else
            {
                m_Frame.SetActive(true);
                m_Icon.SetActive(false);
                m_Frame.GetComponent<Image>().sprite = SpriteSource.Inst.FindSprite(item.Icon);
            }

            // The item is removed only after it has been copied to m_ItemInfo, which ShowResult
            // reads once the tween completes.
            m_Golist.RemoveAt(0);
            GameObject go = Instantiate(m_Item);
            go.SetActive(true);
            go.transform.SetParent(gameObject.transform, false);
            go.GetComponent<OpenBoxCardItem>().SetNameVisible(false);

            // The card moves to a fixed local position over 0.6 s. ShowResult clears m_ItemMoving,
            // which allows the next card.
            go.transform.DOLocalMove(new Vector3(-69, 290, 0), 0.6f).OnComplete(ShowResult);

            m_BoxAnimator.SetTrigger("ClickBox");

            Instantiate(m_ClickBoxFx, m_ClickBoxFx.transform.position, Quaternion.identity);

            m_LastCard = go;
        }
        else
        {
            // The queue is empty, so this call closes the page instead of showing a card.
            GetComponent<UIPage>().GoBack();
            if (m_OnComplete != null)
            {
                m_OnComplete();               
            }
            LocalPlayerDatabase.RefreshAssetsInfo();
        }
    }

    private void ShowResult()
    {
        m_ItemMoving = false;
        string name = LocalResources.DropItemTable.Get(m_ItemInfo.itemID).Name;

        DropItem item = LocalResources.DropItemTable.Get(m_ItemInfo.itemID);
        // A skin card always shows a count of 1. If the player already has that skin permanently,
        // a tip built from Localization.BoxAutoExchange and itemCount is added.
        if (item.Type == DropItemType.Skin)
        {
            string tips = null;
            if (StoreData.HasForeverOfSkin(item.TypeId))
            {
                tips = string.Format(Localization.BoxAutoExchange, m_ItemInfo.itemCount);
            }

            m_LastCard.GetComponent<OpenBoxCardItem>().SetInfo(name, 1, tips);
        }
        else
        {
            m_LastCard.GetComponent<OpenBoxCardItem>().SetInfo(name, m_ItemInfo.itemCount);
        }
        m_LastCard.GetComponent<OpenBoxCardItem>().SetNameVisible(true);
    }

    public static void OpenBoxByTypeID(BoxOpenUI boxOpenUI, int boxID, GameMessages.BoxType boxType, Delegates.VoidCallback onComplete = null)
    {
        var request = new GameMessages.HttpRequestBoxOpenByTypeID();
        request.boxID = boxID;
        request.boxType = (int)boxType;
        // The page and queue are set up only after the server responds, using the response's item
        // list. onComplete is also given to Send as its last argument.
        GameHttpManager.Inst.Send<GameMessages.HttpResponseBoxOpenByTypeID>(request, (GameMessages.HttpResponseBoxOpenByTypeID response) =>
        {
            UILobby.Current.GoToPage(boxOpenUI.GetComponent<UIPage>());
            UILobby.Current.CurrentPage().GetComponent<BoxOpenUI>().SetInfo(boxID, response.itemList, onComplete);
        }, null, onComplete);
    }
}
