/*
 * Popup that shows a level reward box, with a level number taken from the box description, and
 * opens it on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRewardUI : MonoBehaviour
{
    public BoxSprite m_Box;
    public Text m_Level;
    public BoxOpenUI m_BoxOpenUI;

    int m_BoxID;
    public void SetReward(int boxID)
    {
        m_BoxID = boxID;
        m_Box.SetBoxId(boxID);
        // The level text is built from the digits that ExtractNumbers finds in the box table's
        // Desc for this box.
        m_Level.text = string.Format(Localization.LevelFormat2, MathUtility.ExtractNumbers(LocalResources.BoxTable.Get(boxID).Desc));
    }

    public void OnOpenClicked()
    {
        // Opens the box as a Level box type. The callback closes this popup once opening finishes.
        BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, m_BoxID, GameMessages.BoxType.Level, () =>
        {
            GetComponent<UIPopup>().GoBack();
        });
    }
}
