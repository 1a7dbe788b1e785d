/*
 * Handles push-to-talk voice messages during a match. The record button or Right Ctrl runs local
 * checks and asks the server with CmdWantVoiceChat; the server's reply shows the coin cost and
 * starts SoundRecoder 0.3 s later. On stop, the clip is QuickLZ-compressed, sent in numbered
 * fragments of at most 40960 bytes, and followed by CmdEndVoiceChat after the recording length.
 * Incoming fragments count only from the speaker set by RpcVoiceChatStatus; they are joined in
 * order, decompressed and played unless that speaker is banned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameVoiceChatUI : GameNetBehaviour
{
    public enum UIState
    {
        ACTIVE,
        IN_ACTIVE
    }
    public enum UIStateBan
    {
        BAN,
        UN_BAN
    }

    /// <summary>
    /// Fragment size 1024 * 40 = 40960 bytes: a 100000-byte compressed clip goes out as 40960,
    /// 40960 and 18080 bytes.
    /// </summary>
    const int MAX_VOICE_FRAG_LEN = 1024 * 40;

    public UIStateItem m_RecordStateItem;
    public Text m_CountDown;
    public GameObject m_CountDownGO;
    public GameObject m_PlayGO;
    public Text m_SpokesManName;
    public UIStateItem m_BanStateitem;
    public FollowStateItem m_FollowStatus;
    public InGameVolume m_Volume;
    public GameObject m_StartRecordGO;
    public GameObject m_CoinCost;
    public Transform m_CoinAnchor;
    public GameObject m_Trumpet_1;
    public GameObject m_Trumpet_2;
    public string m_NeedPermissionTip;

    /// <summary>
    /// m_RecvDatas keeps the last joined compressed clip; m_RecvSeqNext is the fragment seq
    /// expected next.
    /// </summary>
    byte[] m_RecvDatas;
    int m_RecvSeqNext = 0;

    List<byte> m_RecvBuff = new List<byte>();

    /// <summary>
    /// Zero means nobody holds the voice channel; only RpcVoiceChatStatus changes it.
    /// </summary>
    uint m_SpokesManID; // 正在播放的是谁的语音
    bool m_RecordIng;
    bool m_PlayIng;
    private List<uint> m_BanIDList = new List<uint>(); // 屏蔽的用户ID列表
    uint m_PlayerID; // 自己的ID
    /// <summary>
    /// m_Count drives the three-step speaker icon cycle.
    /// </summary>
    int m_Count = 0;

    void Start()
    {
        m_PlayerID = InGameSceneMP.Inst.PlayerID;
        // In witness mode the value 1 replaces the local ID in every comparison with the speaker
        // ID.
        if (GameRuntimeMP.WitnessMode) m_PlayerID = 1;
        UpdateRecordStateItem();
        // TrumpetTimer runs every 0.5 s, starting after 1 s.
        InvokeRepeating("TrumpetTimer", 1, 0.5f);
    }
    void TrumpetTimer()
    {
        if (!m_PlayIng) return;
        ++m_Count;
        // Count modulo 3 cycles 0 (both off), 1 (first on), 2 (both on), each lasting 0.5 s. When
        // playing stops, the icons keep their last state.
        if (m_Count % 3 == 0)
        {
            m_Trumpet_1.SetActive(false);
            m_Trumpet_2.SetActive(false);
        }
        if (m_Count % 3 == 1)
        {
            m_Trumpet_1.SetActive(true);
            m_Trumpet_2.SetActive(false);
        }
        if (m_Count % 3 == 2)
        {
            m_Trumpet_1.SetActive(true);
            m_Trumpet_2.SetActive(true);
        }
    }

    void Update()
    {
        // The record button shows only while voice chat is enabled and not recording, and it is
        // always hidden for witnesses.
        m_StartRecordGO.SetActive(GameSettings.Inst.VoiceChatStatus&&!m_RecordIng);
        if (GameRuntimeMP.WitnessMode)
        {
            m_StartRecordGO.SetActive(false);
        }
        else if (Input.GetKeyDown(KeyCode.RightControl))
            OnClickStartRecord();
    }
    void StartRecord()
    {
        m_RecordIng = true;
        UpdateRecordStateItem();
        GetComponent<SoundRecoder>().StartRecord();
        // Volume bars refresh every 0.2 s after a 0.3 s start until OnRecordStop cancels them.
        InvokeRepeating("UpdateVolume", 0.3f, 0.2f);
    }
    void UpdateVolume()
    {
        m_Volume.SetVolume(GetComponent<SoundRecoder>().Volume);
    }

    public void OnClickBan()
    {
        // The current speaker is added once, and playback is muted at once.
        if (!m_BanIDList.Contains(m_SpokesManID))
            m_BanIDList.Add(m_SpokesManID);
        Debug.Log("OnClickBan " + m_SpokesManID);
        UpdateRecordStateItem();
        GetComponent<SoundRecoder>().SetMute(true);
    }

    bool IsBan(uint roleID)
    {
        return m_BanIDList.Contains(roleID);
    }

    public void OnClickUnBan()
    {
        // Remove does nothing for an ID that was not banned.
        m_BanIDList.Remove(m_SpokesManID);
        Debug.Log("OnClickUnBan " + m_SpokesManID);
        GetComponent<SoundRecoder>().SetMute(false);
        UpdateRecordStateItem();
    }

    public void OnClickStartRecord()
    {
        // The checks run in order: game over, no microphone, another player speaking, voice
        // disabled, too little gold, no audio permission. Passing them all only sends the request;
        // recording starts on the server's reply.
        if (InGameSceneMP.Inst != null && InGameSceneMP.Inst.IsGameOver) return;
        if (Microphone.devices.Length == 0)
        {
            Debug.Log("what the fuck...");
            UILobby.Current.ShowTips(Localization.MicrophoneNotAvailble);
            return;
        }
        // A speaker ID of 0 or one's own ID passes; any other speaker blocks recording.
        if (m_SpokesManID != 0 && m_SpokesManID != m_PlayerID)
        {
            Debug.Log("not allow  m_SpokesManID" + m_SpokesManID + ", my:" + m_PlayerID);
            return;
        }
        if(!GameSettings.Inst.VoiceChatStatus)
        {
            Debug.LogError("语音已关闭，怎么还能点？");
            return;
        }
        if (LocalPlayerDatabase.PlayerInfo.gold < LocalPlayerDatabase.Settings.voiceChatCostCoin)
        {
            UILobby.Current.ShowTips(string.Format(Localization.TipsNoEnoughMoney, Localization.Coin));
            return;
        }
        if(PermissionListener.Instance.AudioPermissionGranted)
            RequestRecord();
        else
        {
            UILobby.Current.ShowTips(Localization.TipsAudioPermissionNeed);
        }
    }
    void RequestRecord()
    {
        GameMessages.CmdWantVoiceChat cmd = new GameMessages.CmdWantVoiceChat();
        // The request carries the recorder's recording duration in seconds.
        cmd.durationSec = GetComponent<SoundRecoder>().GetRecordTimeSec();
        GameNetManager.Inst.Send(cmd);
    }
    void OnPlayStop()
    {
        m_PlayIng = false;
        UpdateRecordStateItem();
        SendEndVoiceChat();
    }

    void SendEndVoiceChat()
    {
        // Only the speaker ends the session on the server, while every client restores the
        // background music.
        if (m_SpokesManID == m_PlayerID)
        {
            GameMessages.CmdEndVoiceChat cmd = new GameMessages.CmdEndVoiceChat();
            GameNetManager.Inst.Send(cmd);
        }

        InGameUI.Inst.FadeBGM(false);
    }

    private void UpdateRecordStateItem()
    {
        m_RecordStateItem.State = (int)UIState.ACTIVE;
        // The button is inactive while recording, playing or while anyone holds the channel.
        if (m_RecordIng || m_PlayIng || m_SpokesManID != 0)
            m_RecordStateItem.State = (int)UIState.IN_ACTIVE;
        m_CountDownGO.gameObject.SetActive(m_RecordIng);
        m_PlayGO.gameObject.SetActive(false);
        // The speaker panel, with its ban toggle, name and follow button, appears only for other
        // players' voices.
        if (m_PlayIng && m_SpokesManID != m_PlayerID)
        {
            m_PlayGO.gameObject.SetActive(true);

            // 是否屏蔽了
            var isBan = m_BanIDList.Contains(m_SpokesManID);
            // The toggle offers UN_BAN for a banned speaker and BAN otherwise.
            if (isBan)
                m_BanStateitem.State = (int)UIStateBan.UN_BAN;
            else
                m_BanStateitem.State = (int)UIStateBan.BAN;

            // 当前在播放的用户信息
            GameMessages.NameInfo info = InGameSceneMP.Inst.GetNameInfo(m_SpokesManID);
            m_SpokesManName.text = (info != null) ? info.name : "";
            m_FollowStatus.SetFollowInfo (m_SpokesManID, (info != null) ? info.name : "", false);
        }
    }

    public void OnRecordCancel()
    {
        m_RecordIng = false;
        UpdateRecordStateItem();
        UILobby.Current.ShowTips(m_NeedPermissionTip);
    }

    public void OnRecordStop()
    {
        m_RecordIng = false;
        UpdateRecordStateItem();
        CancelInvoke("UpdateVolume");

        // An empty clip returns before anything is sent, and SendEndVoiceChat is not scheduled.
        byte[] bs = GetComponent<SoundRecoder>().GetClipData();
        Debug.Log("bs len:" + bs.Length);
        if(bs.Length == 0)
        {
            Debug.Log("voice record is empty!");
            return;
        }
        // Clips are compressed at QuickLZ level 3; receivers decompress with QuickLZ.decompress.
        byte[] bs_compressed = QuickLZ.compress(bs, 3);
        Debug.Log("bs len:" + bs.Length + ",bs_compressed len:"+ bs_compressed.Length);

        int SendCount = 0;

        int size = 0;
        // seq counts up from 0, and end is set on the fragment that holds the last byte. A clip of
        // exactly 40960 bytes is a single fragment with seq 0 and end true.
        for (int i = 0; i < bs_compressed.Length; i += MAX_VOICE_FRAG_LEN)
        {
            int istart = i;
            int iend = i + MAX_VOICE_FRAG_LEN -1;
            if (iend >= bs_compressed.Length) iend = bs_compressed.Length - 1;

            GameMessages.CmdVoiceChat cmd = new GameMessages.CmdVoiceChat();
            cmd.id = InGameSceneMP.Inst.PlayerID;
            cmd.data = new byte[iend - istart + 1];
            cmd.seq = size;
            cmd.end = false;
            size++;
            if (iend == bs_compressed.Length - 1)
                cmd.end = true;
            for (int j = istart; j <= iend; j++)
                cmd.data[j - istart] = bs_compressed[j];
            if(cmd.data.Length == 0)
            {
                Debug.LogError("SendRecord zeor lengh");
            }

            Debug.Log("SendRecord " + cmd.data.Length);
            SendCount += cmd.data.Length;
            GameNetManager.Inst.Send(cmd);
        }
        // The sum of fragment lengths must equal the compressed length.
        if (SendCount != bs_compressed.Length)
            Debug.LogError("SendCount != bs_compressed.Length");

        Debug.Log("send totol len:" + bs_compressed.Length + ", duration:" + GetComponent<SoundRecoder>().GetRecordTimeSec() + ", sample rate:" + GetComponent<SoundRecoder>().SampleRate);
        UILobby.Current.ShowTips(Localization.VoiceSend);
        // After a delay equal to the recording duration in seconds, the session is ended.
        Invoke("SendEndVoiceChat", GetComponent<SoundRecoder>().GetRecordTimeSec());
    }

    public override void OnRpcVoiceChatStatus(GameMessages.RpcVoiceChatStatus msg)
    {
        Debug.Log("OnRpcVoiceChatStatus role:" + msg.roldID);
        m_SpokesManID = msg.roldID;
        // A status of 0 frees the channel and clears both flags, so the button becomes active
        // again.
        if (m_SpokesManID == 0)
        {
            m_PlayIng = false;
            m_RecordIng = false;
        }
        UpdateRecordStateItem();
    }

    public override void OnRpcVoiceData(GameMessages.RpcVoiceData msg)
    {
        Debug.Log("OnRpcVoiceChat " + msg.data.Length);
        Debug.Log("id:" + msg.id + " seq:" + msg.seq + " end:" + msg.end + ", byte_len:" + msg.data.Length);
        // Data from anyone but the current speaker is dropped, and so is one's own voice.
        if (msg.id != m_SpokesManID)
        {
            Debug.Log("msg.id " + msg.id + " != m_SpokesManID " + m_SpokesManID + ", ignore");
            return;
        }

        if(m_SpokesManID == m_PlayerID)
        {
            Debug.Log("m_SpokesManID is self, ignore Voice Data");
            return;
        }

        // voice chat disable
        if (!GameSettings.Inst.VoiceChatStatus)
        {
            // With voice disabled, data fragments are dropped. An empty end message instead starts
            // a simulated playback that calls OnPlayStop after the local recorder's duration, so
            // the indicators and session end still happen.
            if(msg.data.Length != 0)
            {
                Debug.LogError("although have disable voice chat, but still reiv voice data. data len:" + msg.data.Length + ", seq:" + msg.seq);
                return;
            }
            else if (msg.data.Length == 0 && msg.end)
            {
                Debug.Log("although have disable voice chat, simulate play record");
                m_PlayIng = true;
                UpdateRecordStateItem();
                Invoke("OnPlayStop", GetComponent<SoundRecoder>().GetRecordTimeSec());
            }
            return;
        }
        else if(GameSettings.Inst.VoiceChatStatus && msg.data.Length == 0)
        {
            // 但发送语音开关打开时
            // 收到：有语音，没数据
            Debug.Log("use voice chat, bug receive zero msg data. end:" + msg.end);
            // With voice enabled, an empty message carries nothing to play and is ignored.
            return;
        }

        // seq 0 starts a new clip and discards any partial one. A gap, such as expecting 2 and
        // getting 3, clears the buffer and drops the clip until the next seq 0.
        if (msg.seq == 0)
        {
            m_RecvSeqNext = 0;
            m_RecvBuff.Clear();
        }
        if (m_RecvSeqNext != msg.seq)
        {
            Debug.LogError("m_RecvSeqNext " + m_RecvSeqNext + " != msg.seq " + msg.seq);
            m_RecvSeqNext = 0;
            m_RecvBuff.Clear();
            return;
        }

        // 缓存数据
        for (int i = 0; i < msg.data.Length; i++)
            m_RecvBuff.Add(msg.data[i]);
        // Nothing is joined until the fragment marked end arrives, then the buffer is turned into
        // one array and emptied.
        m_RecvSeqNext = msg.seq + 1;

        // 数据接收ing
        if (msg.end == false)
            return;

        // 最后一步收数据完毕
        m_RecvDatas = m_RecvBuff.ToArray();
        m_RecvBuff.Clear();

        byte[] bs_decompress = QuickLZ.decompress(m_RecvDatas);
        Debug.Log(" OnRpcVoiceChat recv total len" + m_RecvDatas.Length);
        Debug.Log(" OnRpcVoiceChat total len(decompressed)" + bs_decompress.Length);
        m_PlayIng = true;
        UpdateRecordStateItem();

        // A banned speaker still sets m_PlayIng and shows the panel, but no sound plays and the
        // music is not faded.
        if (!IsBan(m_SpokesManID))
        {
            InGameUI.Inst.FadeBGM(true);
            GetComponent<SoundRecoder>().PlayRecord(bs_decompress);
        }
    }

    public override void OnRpcWantVoiceChat(GameMessages.RpcWantVoiceChat msg)
    {
        Debug.Log("OnRpcWantVoiceChat");
        if (!msg.isAllow)
        {
            UILobby.Current.ShowTips("not allow");
            return;
        }

        // A reply that arrives while recording or playing is refused with a tip.
        if (m_PlayIng || m_RecordIng)
        {
            UILobby.Current.ShowTips("duplicated click record button");
            return;
        }

        // The cost popup is spawned under m_CoinAnchor with the configured coin cost.
        var go = GameObject.Instantiate(m_CoinCost);
        go.transform.SetParent(m_CoinAnchor, false);
        go.GetComponentInChildren<Text>().text = "-" + LocalPlayerDatabase.Settings.voiceChatCostCoin.ToString();
        LocalPlayerDatabase.SendVoiceChat(null);

        InGameUI.Inst.FadeBGM(true,0);

        // m_RecordIng is set at once, so a second reply during the 0.3 s wait is refused. The
        // recorder itself starts in StartRecord.
        Invoke("StartRecord", 0.3f);
        m_RecordIng = true;
    }

    public void OnCountDown()
    {
        // The recorder's remaining time is formatted into the speaking label.
        int num = GetComponent<SoundRecoder>().GetRemainTime();
        m_CountDown.text = string.Format(Localization.YouAreSpeaking, num);
    }
}
