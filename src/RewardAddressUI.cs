/*
 * Form for the reward shipping address, with five input fields and one button whose label marks
 * the state. The label reads submit when no address is saved, confirm when a saved address is
 * shown unchanged, and modify after an edit. Enabling the form fills the fields from
 * LocalPlayerDatabase.RewardAddress, and Tab cycles focus through them. Submitting checks the
 * required fields and sends HttpRequestChangeRewardAddress. Its callback shows a tip, goes back
 * and rebuilds the cached address from the sent values.
 */
using UnityEngine;
using UnityEngine.UI;
using GameMessages;

public class RewardAddressUI : MonoBehaviour
{
    public InputField m_SenderField;
    public InputField m_PhoneField;
    public InputField m_AddressField;
    public InputField m_PostcodeField;
    public InputField m_QQField;
    public Text m_SubmitText;
    public Text m_ModifyText;
    public Text m_ConfirmText;

    /// <summary>
    /// Gates Tab handling and drops to false for 0.3 s after each press. GetKey stays true on every
    /// frame the key is held, so without this gate focus would jump each frame.
    /// </summary>
    bool m_Listening = false;

    void OnEnable()
    {
        Init();
        EnableListening();
    }

    void Update()
    {
        if (gameObject.activeInHierarchy && m_Listening && Input.GetKey(KeyCode.Tab))
        {
            m_Listening = false;
            Invoke("EnableListening", 0.3f);
            AutoFocusToNextField();
        }
    }

    void EnableListening()
    {
        m_Listening = true;
    }

    void AutoFocusToNextField()
    {
        // Array order is the Tab order. The last field wraps to the first, and when none is
        // focused the first field gets focus.
        InputField[] fields = new InputField[] { m_SenderField, m_PhoneField, m_AddressField, m_PostcodeField, m_QQField };
        for (var i = 0; i < fields.Length; i++)
        {
            if (fields[i].isFocused)
            {
                if (i < fields.Length - 1)
                {
                    fields[i + 1].ActivateInputField();
                }
                else
                {
                    fields[0].ActivateInputField();
                }
                return;
            }
        }

        fields[0].ActivateInputField();
    }

    void Init()
    {
        if (LocalPlayerDatabase.IsRewardAddressEmpty)
        {
            SetButtonState(0);
        }
        else
        {
            HttpResponseRewardAddress address = LocalPlayerDatabase.RewardAddress;
            m_SenderField.text = address.name;
            m_PhoneField.text = address.phone;
            m_AddressField.text = address.address;
            m_PostcodeField.text = address.postcode;
            m_QQField.text = address.qq;
            SetButtonState(2);
        }
    }

    //0 提交按钮 1 修改按钮 2 确认缘由按钮
    void SetButtonState(int state)
    {
        m_SubmitText.gameObject.SetActive(state == 0);
        m_ModifyText.gameObject.SetActive(state == 1);
        m_ConfirmText.gameObject.SetActive(state == 2);
    }

    /// <summary>
    /// Switches to the modify label only when an address is already saved; a first-time form keeps
    /// the submit label.
    /// </summary>
    public void OnValueChanged()
    {
        if (!LocalPlayerDatabase.IsRewardAddressEmpty)
        {
            SetButtonState(1);
        }
    }

    public void OnButtonClick()
    {
        // The confirm label's visibility is the state: while it shows, the button just closes the
        // form.
        if(m_ConfirmText.gameObject.activeSelf)
        {
            UILobby.Current.GoBack();
        }else
        {
            OnSubmit();
        }
    }

    void OnSubmit()
    {
        if (EmptyCheck())
        {
            return;
        }

        HttpRequestChangeRewardAddress msg = new HttpRequestChangeRewardAddress();
        msg.name = m_SenderField.text;
        msg.phone = m_PhoneField.text;
        msg.address = m_AddressField.text;
        msg.postcode = m_PostcodeField.text;
        msg.qq = m_QQField.text;
        // The cached RewardAddress is rebuilt from msg only inside this callback, not when the
        // request is sent.
        GameHttpManager.Inst.Send<HttpResponseBase>(msg, null,
            () =>
            {
                UILobby.Current.ShowTips(Localization.SubmitSuccessTips);
                UILobby.Current.GoBack();

                LocalPlayerDatabase.RewardAddress = new HttpResponseRewardAddress();
                LocalPlayerDatabase.RewardAddress.name = msg.name;
                LocalPlayerDatabase.RewardAddress.phone = msg.phone;
                LocalPlayerDatabase.RewardAddress.address = msg.address;
                LocalPlayerDatabase.RewardAddress.postcode = msg.postcode;
                LocalPlayerDatabase.RewardAddress.qq = msg.qq;
            });
    }

    bool EmptyCheck()
    {
        // Sender, phone, address and QQ are required, but postcode may be empty. Returns true,
        // after showing a tip, when any required field is empty.
        bool empty = string.IsNullOrEmpty(m_SenderField.text) || string.IsNullOrEmpty(m_PhoneField.text) ||
            string.IsNullOrEmpty(m_AddressField.text) || string.IsNullOrEmpty(m_QQField.text);

        if (empty)
        {
            UILobby.Current.ShowTips(Localization.InvalidInputTips);
        }
        return empty;
    }
}
