/*
 * Shows a store entry's price in the child Text and selects coin or diamond art through the state
 * of the child UIStateImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItemCost : MonoBehaviour
{
    public void SetCost(GameMessages.SkinStoreItemInfo info)
    {
        Text text = GetComponentInChildren<Text>();
        UIStateImage gold = GetComponentInChildren<UIStateImage>();
        // Coin wins when both prices are set; state 0 means coin and state 1 means diamond. If
        // both prices are 0 or less, the text and icon keep what they showed before.
        if (info.costCoin > 0)
        {
            text.text = info.costCoin.ToString();
            gold.State = 0;
        }
        else if (info.costDiamond > 0)
        {
            text.text = info.costDiamond.ToString();
            gold.State = 1;
        }
    }
}
