// Stand-in for the area server's in-game extras in a room: the voice channel (one speaker at a time, relayed to the others), custom words, and a new target for witnesses whose target died.
using System.Collections.Generic;
using System.Linq;
using GameMessages;

namespace GameServer
{
    public partial class Room
    {
        uint m_Speaker;         // who holds the voice channel, 0 for nobody
        float m_SpeakerUntil;   // when the channel is freed if the speaker never ends
        readonly HashSet<uint> m_VoiceOff = new HashSet<uint>();

        void HandleExtras(Member m, object msg)
        {
            if (msg is CmdWantVoiceChat)
            {
                // The speaker records for durationSec, then holds the channel while the others play it.
                RpcWantVoiceChat answer = new RpcWantVoiceChat();
                answer.isAllow = !m.Witness && (m_Speaker == 0 || m_Speaker == m.RoleID);
                Send(m, answer);
                if (!answer.isAllow)
                    return;
                m_SpeakerUntil = m_Time + 2 * UnityEngine.Mathf.Clamp(((CmdWantVoiceChat)msg).durationSec, 1, 60) + 5;
                SetSpeaker(m.RoleID);
            }
            else if (msg is CmdVoiceChat)
            {
                CmdVoiceChat cmd = (CmdVoiceChat)msg;
                if (m.RoleID != m_Speaker)
                    return;
                // Who turned voice off gets only an empty end marker, to time the channel by.
                foreach (Member o in Members.Values)
                {
                    if (o == m || !o.Loaded || (m_VoiceOff.Contains(o.RoleID) && !cmd.end))
                        continue;
                    RpcVoiceData data = new RpcVoiceData();
                    data.id = m.RoleID;
                    data.seq = cmd.seq;
                    data.end = cmd.end;
                    data.data = m_VoiceOff.Contains(o.RoleID) ? new byte[0] : cmd.data;
                    Send(o, data);
                }
            }
            else if (msg is CmdEndVoiceChat)
            {
                if (m.RoleID == m_Speaker)
                    SetSpeaker(0);
            }
            else if (msg is CmdUseVoiceChat)
            {
                UseVoice(m, ((CmdUseVoiceChat)msg).use);
            }
            else if (msg is CmdSendCustomWords)
            {
                RpcCustomWitnessWords words = new RpcCustomWitnessWords();
                words.id = m.RoleID;
                words.name = m.Name.name;
                words.words = ((CmdSendCustomWords)msg).words;
                SendToAudience(m, words);
            }
        }

        // From the login and the in-game setting.
        void UseVoice(Member m, bool use)
        {
            if (use)
                m_VoiceOff.Remove(m.RoleID);
            else
                m_VoiceOff.Add(m.RoleID);
        }

        void SetSpeaker(uint id)
        {
            m_Speaker = id;
            RpcVoiceChatStatus status = new RpcVoiceChatStatus();
            status.roldID = id;
            Broadcast(status);
        }

        void ExtrasEverySecond()
        {
            Member speaker;
            if (m_Speaker != 0 && (m_Time > m_SpeakerUntil || !Members.TryGetValue(m_Speaker, out speaker) || speaker.Conn == null))
                SetSpeaker(0);
            // A witness whose target died watches the best live player, or else the best AI.
            foreach (Member w in Members.Values.Where(o => o.Witness && o.Loaded && !m_LastScore.ContainsKey(o.Follow)).ToList())
            {
                uint id = m_LastScore.Keys.OrderByDescending(k => Plays(k)).ThenByDescending(k => m_LastScore[k]).FirstOrDefault();
                if (id == 0)
                    continue;
                Watch(w, id);
                NameInfo ai;
                if (!m_AI.TryGetValue(id, out ai))
                    continue;
                RpcReSpawn rpc = new RpcReSpawn();
                rpc.playerID = id;
                rpc.playerNameInfo = ai;
                SnakeCore.SlitherInfo info;
                if (SnakeCore.GetSlitherInfo(m_Scene, id, out info))
                    rpc.initialPos = info.head;
                Send(w, rpc);
            }
        }
    }
}
