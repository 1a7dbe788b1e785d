/*
 * Shows one contact string from the notice data on a UI text and copies it to the system clipboard
 * when its button is clicked. The field m_ContactType picks which of the two notice contacts this
 * instance uses. The content refreshes on enable and whenever LocalPlayerDatabase raises
 * OnNoticeChanged. The object hides itself when there is no notice or the chosen contact is empty.
 */
using UnityEngine;

public class ContactText : MonoBehaviour
{
    public ContactType m_ContactType;
    /// <summary>
    /// When set, a click copies only what MathUtility.ExtractNumbers returns for the contact
    /// instead of the whole string; the displayed text is not affected.
    /// </summary>
    public bool m_ExtractOnlyNumberWhenCopy;

    void Awake()
	{
		GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(OnClicked);
        // The subscription is made here rather than in OnEnable so the handler keeps running while
        // the object is inactive, which lets a later notice change reactivate an object that
        // UpdateContent hid.
        LocalPlayerDatabase.OnNoticeChanged += UpdateContent;
    }
    
    void OnDestroy()
    {
        LocalPlayerDatabase.OnNoticeChanged -= UpdateContent;
    }   

    void UpdateContent()
    {
        var txt = GetComponentInChildren<UnityEngine.UI.Text>();
        if (LocalPlayerDatabase.NoticeInfo != null)
        {
            switch (m_ContactType)
            {
                case ContactType.Contact1:
                    if (string.IsNullOrEmpty(LocalPlayerDatabase.NoticeInfo.contact1))
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    else
                        gameObject.SetActive(true);
                    // The contact is trimmed for display only; the click handler copies the stored
                    // value as it is.
                    txt.text = string.Format(Localization.Contact1Format, LocalPlayerDatabase.NoticeInfo.contact1.Trim());
                    break;
                case ContactType.Contact2:
                    if (string.IsNullOrEmpty(LocalPlayerDatabase.NoticeInfo.contact2))
                    {
                        gameObject.SetActive(false);
                        return;
                    }
                    else
                        gameObject.SetActive(true);
                    txt.text = string.Format(Localization.Contact2Format, LocalPlayerDatabase.NoticeInfo.contact2.Trim());
                    break;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        UpdateContent();       
    }

	void OnClicked()
	{
        // With no notice info a click does nothing, not even show a tip.
        if (LocalPlayerDatabase.NoticeInfo != null)
        {
            switch (m_ContactType)
            {
                case ContactType.Contact1:
                    if(m_ExtractOnlyNumberWhenCopy)
                    {
                        ClipboardTool.CopyToSystemClipboard(MathUtility.ExtractNumbers(LocalPlayerDatabase.NoticeInfo.contact1));
                    }
                    else
                    {
                        ClipboardTool.CopyToSystemClipboard(LocalPlayerDatabase.NoticeInfo.contact1);
                    }                    
                    UILobby.Current.ShowTips(Localization.TipsContact1CopySuccess);
                    break;
                case ContactType.Contact2:
                    if (m_ExtractOnlyNumberWhenCopy)
                    {
                        ClipboardTool.CopyToSystemClipboard(MathUtility.ExtractNumbers(LocalPlayerDatabase.NoticeInfo.contact2));
                    }
                    else
                    {
                        ClipboardTool.CopyToSystemClipboard(LocalPlayerDatabase.NoticeInfo.contact2);
                    }                    
                    UILobby.Current.ShowTips(Localization.TipsContact2CopySuccess);
                    break;
            }
        }
    }

	public enum ContactType
	{
        Contact1,
        Contact2,
	}
}
