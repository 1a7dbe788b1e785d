/*
 * Wraps a WWW request, which starts in the constructor, with a coroutine that stops waiting after
 * a time limit and a matching error message.
 */
using System.Collections;
using UnityEngine;

public class WWWTimeOut
{
    private WWW www;
    private bool m_Timeout;

    public WWWTimeOut(string url)
    {
        www = new WWW(url);
    }

    public WWWTimeOut(string url, WWWForm form)
    {
        www = new WWW(url, form);
    }

    public IEnumerator Wait(float timeout)
    {
        // Reset on each call, so a later Wait after a timeout clears the timeout error.
        m_Timeout = false;

        // Real time ignores time scale, so pausing the game does not delay the timeout.
        float time = Time.realtimeSinceStartup;
        while (www.isDone == false)
        {
            if (Time.realtimeSinceStartup - time > timeout)
            {
                m_Timeout = true;
                yield break;
            }
            yield return null;
        }
    }

    public string text
    {
        get
        {
            return www.text;
        }
    }

    public string error
    {
        get
        {
            // After a timeout the localized network error is returned instead of the request's own
            // error.
            return m_Timeout ? Localization.ErrorNetwork : www.error;
        }
    }
}
