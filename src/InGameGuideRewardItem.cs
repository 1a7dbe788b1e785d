/*
 * Shows one guide reward row with its name and formatted count from the drop-item table and an
 * icon chosen by item type. Gold and diamond use fixed sprite names at 65×65, while any other type
 * uses the item's own icon at 67.3×57.7. Initialize stores the reward and fills the row, and
 * SetInfo can be called again to refresh it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGuideRewardItem : MonoBehaviour
{
    public Image m_Icon;
    public Text m_ItemName;
    public Text m_ItemCount;

    GameMessages.ExchangeRewardInfo m_Reward;

    public void Initialize(GameMessages.ExchangeRewardInfo reward)
    {
        m_Reward = reward;
        SetInfo();
    }

    public void SetInfo()
    {
        DropItem dropItem = LocalResources.DropItemTable.Get(m_Reward.itemID);

        m_ItemName.text = dropItem.Name;
        m_ItemCount.text = string.Format(Localization.CountFormat, m_Reward.itemCount);

        // The icon size is set in every branch, so a reused row never keeps a size from its
        // previous item type.
        if (dropItem.Type == DropItemType.Gold)
        {
            m_Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(65f, 65f);
            m_Icon.sprite = SpriteSource.Inst.FindSprite("coin");
        }
        else if (dropItem.Type == DropItemType.Diamond)
        {
            m_Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(65f, 65f);
            m_Icon.sprite = SpriteSource.Inst.FindSprite("diamond");
        }
        else
        {
            m_Icon.GetComponent<RectTransform>().sizeDelta = new Vector2(67.3f, 57.7f);
            m_Icon.sprite = SpriteSource.Inst.FindSprite(dropItem.Icon);
        }
    }
}
