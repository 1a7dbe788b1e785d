/*
 * Settings panel that mirrors GameSettings in a set of toggle buttons. OnEnable copies the stored
 * values into the toggles each time the panel opens; each change handler then writes one toggle
 * back into GameSettings, saves, and shows a tip naming the new state. The voice chat handler also
 * sends a network message when an in-game scene instance exists.
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingUI : MonoBehaviour
{
    public UIToggleButton m_MusicToggle;
    public UIToggleButton m_SoundToggle;
    public UIToggleButton m_HandleSwitch;
    public UIToggleButton m_BulletScreenToggleButton;
    public UIToggleButton m_VoiceChatToggleButton;
    public UIToggleButton m_SwiperToggleButton;
    public Text m_Version;

    void OnEnable()
    {
        m_MusicToggle.m_IsOn = GameSettings.Inst.MusicEnable;
        m_SoundToggle.m_IsOn = GameSettings.Inst.SoundEnable;
        m_HandleSwitch.m_IsOn = GameSettings.Inst.HandStatus;
        m_BulletScreenToggleButton.m_IsOn = GameSettings.Inst.BulletScreenStatus;
        m_VoiceChatToggleButton.m_IsOn = GameSettings.Inst.VoiceChatStatus;
        // Only the Swiper input type turns the toggle on; any other SwiperInputType shows as off.
        m_SwiperToggleButton.m_IsOn = GameSettings.Inst.SwiperType == SwiperInputType.Swiper ? true : false;

        // The version shown comes from Application.version, not from the stored settings.
        m_Version.text = Application.version;
    }

    public void OnMusicToggleChange()
    {
        string s = m_MusicToggle.m_IsOn ? Localization.TipsMusicOn : Localization.TipsMusicOff;
        GameSettings.Inst.MusicEnable = m_MusicToggle.m_IsOn;
        // Each handler saves straight away, so a change is persisted without any separate save
        // action.
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);
    }

    public void OnSoundToggleChange()
    {
        string s = m_SoundToggle.m_IsOn ? Localization.TipsSoundOn : Localization.TipsSoundOff;
        GameSettings.Inst.SoundEnable = m_SoundToggle.m_IsOn;
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);
    }

    public void OnHandSwitchChange()
    {
        // Toggle on means left hand and off means right hand, matching the tip picked here.
        string s = m_HandleSwitch.m_IsOn ? Localization.HandSwitchLeft : Localization.HandSwitchRight;
        GameSettings.Inst.HandStatus = m_HandleSwitch.m_IsOn;
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);
    }

    public void OnBulletScreenSwitchChange()
    {
        string s = m_BulletScreenToggleButton.m_IsOn ? Localization.BulletScreenOn : Localization.BulletScreenOff;
        GameSettings.Inst.BulletScreenStatus = m_BulletScreenToggleButton.m_IsOn;
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);
    }

    public void OnVoiceChatSwitchChange()
    {
        string s = m_VoiceChatToggleButton.m_IsOn ? Localization.VoiceChatOn : Localization.VoiceChatOff;
        GameSettings.Inst.VoiceChatStatus = m_VoiceChatToggleButton.m_IsOn;
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);

        // 修改语音聊后，如果在游戏中发消息通知
        if (InGameSceneMP.Inst != null)
        {
            GameMessages.CmdUseVoiceChat message = new GameMessages.CmdUseVoiceChat();
            message.use = m_VoiceChatToggleButton.m_IsOn;
            GameNetManager.Inst.Send<GameMessages.CmdUseVoiceChat>(message);
        }
    }

    public void OnSwiperChange()
    {
        string s = m_SwiperToggleButton.m_IsOn ? Localization.TipsSwiperOn : Localization.TipsSwiperOff;
        // Mirrors the mapping in OnEnable: on stores Swiper and off stores Arrow, so after a
        // change any value other than Swiper becomes Arrow.
        GameSettings.Inst.SwiperType = m_SwiperToggleButton.m_IsOn ? SwiperInputType.Swiper : SwiperInputType.Arrow;
        GameSettings.Inst.SavePlayerSettings();
        UILobby.Current.ShowTips(s);
    }
}
