/*
 * Fills a popup dialog from a MessageBoxInfo and runs its callbacks. Show opens the popup through
 * the lobby and then writes the info into the lobby's current popup, which is the instantiated
 * copy when this component sits on a prefab. OnConfirm and OnCancel call the popup's GoBack first
 * and only then invoke the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBox : MonoBehaviour
{
    public Text m_Title;
    public Text m_Message;
    public Text m_OK;
    public Text m_Yes;
    public Text m_No;

    public class MessageBoxInfo
    {
        public Mode ShowMode = Mode.ShowOK;
        public string Title;
        public string Message;
        public string OK;
        public string Yes;
        public string No;
        public Delegates.VoidCallback OnConfirm;
        public Delegates.VoidCallback OnCancel;
    }

    public enum Mode
    {
        ShowOK,
        ShowYesNo
    }

    /// <summary>
    /// The last info shown; its callbacks are read when a button is pressed.
    /// </summary>
    private MessageBoxInfo m_Info;        
    void SetInfo(MessageBoxInfo info)
    {
        m_Info = info;
        m_Title.text = info.Title;
        m_Message.text = info.Message;
        m_OK.text = info.OK;
        m_No.text = info.No;
        m_Yes.text = info.Yes;
        // Each Text sits on a button object, so toggling the parent shows either Yes and No
        // together or OK alone.
        if (info.ShowMode == Mode.ShowYesNo)
        {
            m_Yes.transform.parent.gameObject.SetActive(true);
            m_No.transform.parent.gameObject.SetActive(true);
            m_OK.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            m_Yes.transform.parent.gameObject.SetActive(false);
            m_No.transform.parent.gameObject.SetActive(false);
            m_OK.transform.parent.gameObject.SetActive(true);   
        }
    }
    public void Show(MessageBoxInfo info) 
    {
        UILobby.Current.Popup(GetComponent<UIPopup>());
        // Read back through CurrentPopup so the info lands on the instance when this component
        // belongs to a prefab.
        UILobby.Current.CurrentPopup().GetComponent<UIMessageBox>().SetInfo(info);
    }
    
    public void OnConfirm()
    {
        // GoBack runs before the callback, so the callback runs after this popup's back step.
        GetComponent<UIPopup>().GoBack();
        if (m_Info != null && m_Info.OnConfirm != null)
            m_Info.OnConfirm();
    }
    public void OnCancel()
    {
        GetComponent<UIPopup>().GoBack();
        if (m_Info != null && m_Info.OnCancel != null)
            m_Info.OnCancel();
    }
}
