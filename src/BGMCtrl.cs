/*
 * Plays a background track from DynamicResources on a separate AudioSource object that survives
 * scene loads, using DOTween to fade in on Play and fade out on Stop or when this component is
 * destroyed. Each Play destroys the previous source object and builds a new one. IsPlaying follows
 * the last Play or Stop call, not the fade state.
 */
using UnityEngine;
using DG.Tweening;

public class BGMCtrl : MonoBehaviour
{
    public string m_Path;
    public float m_Volume = 1;
    public float m_FadeIn = 0.2f;
    public float m_FadeOut = 1;
    public bool m_Loop = true;
    public bool m_PlayOnStart = true;
    private AudioSource m_BGM;
    private bool m_IsPlaying;
    public bool IsPlaying { get { return m_IsPlaying; } }
    public AudioSource AudioSource { get { return m_BGM; } }

    /// <summary>
    /// Because of DontDestroyOnLoad the source outlives this component, so the fade-out can finish
    /// after a scene change before its object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(m_BGM!=null)
        {
            m_BGM.DOKill();
            m_BGM.DOFade(0, m_FadeOut).OnComplete(()=> 
            {
                Destroy(m_BGM.gameObject);
            });
        }
    }

    void Start()
    {
        if(m_PlayOnStart)
        {
            Play();
        }
    }

    public void Play()
    {
        if (m_BGM != null)
        {
            Destroy(m_BGM.gameObject);
        }
        GameObject bgm = new GameObject("BGM");
        // Keeps the music playing across scene loads; the object is removed only by the Destroy
        // calls in this class.
        DontDestroyOnLoad(bgm);
        m_BGM = bgm.AddComponent<AudioSource>();
        m_BGM.loop = m_Loop;
        m_BGM.playOnAwake = false;
        m_BGM.volume = 0;
        m_BGM.clip = DynamicResources.Load<AudioClip>(m_Path);
        m_BGM.Play();
        // Kills any running tween on the new source before the fade-in starts.
        m_BGM.DOKill();
        m_BGM.DOFade(m_Volume, m_FadeIn);
        m_IsPlaying = true;
        Debug.Log("BGM Play");
    }

    public void Stop()
    {
        if (m_BGM != null)
        {
            m_BGM.DOKill();
            // m_BGM is cleared only when the fade ends, while IsPlaying turns false at once.
            m_BGM.DOFade(0, m_FadeOut).OnComplete(() => 
            {
                Destroy(m_BGM.gameObject);
                m_BGM = null;
            });
        }
        m_IsPlaying = false;
        Debug.Log("BGM Stop");
    }

    public void SetPlay(bool play)
    {
        if(play)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }

    /// <summary>
    /// Pausing leaves the object and its volume in place, and does nothing when no source exists.
    /// </summary>
    public void Pause(bool pause)
    {
        if (m_BGM != null)
        {
            if (pause)
            {
                m_BGM.Pause();
            }
            else
            {
                m_BGM.UnPause();
            }
        }
    }
}
