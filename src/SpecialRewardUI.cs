/*
 * Popup that shows a special reward box, with a title taken from the box description, and opens it
 * on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialRewardUI : MonoBehaviour
{
    public Text m_Title;
    public BoxSprite m_Box;
    public BoxOpenUI m_BoxOpenUI;

    int m_BoxID;
    public void SetReward(int boxID)
    {
        m_BoxID = boxID;
        m_Box.SetBoxId(boxID);

        string title = LocalResources.BoxTable.Get(boxID).Desc;
        // An empty description leaves the title text already set on the component unchanged.
        if (!string.IsNullOrEmpty(title))
        {
            m_Title.text = title;
        }
    }

    public void OnOpenClicked()
    {
        // Opens the box as a Special box type and closes this popup once the open callback runs.
        BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, m_BoxID, GameMessages.BoxType.Special, () =>
        {
            GetComponent<UIPopup>().GoBack();
        });
    }
}
