/*
 * Runs registered request steps one after another. Each SequenceCallback starts a step and returns
 * the HttpAsyncCallback it will fire. Run resets the position and starts step 0, and each step's
 * success starts the next one. The last step's success calls the caller's onSuccess. A failure in
 * any step calls onFailure and ends the chain, because nothing further is started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameMessages
{
    public class HttpAsyncCallback
    {
        public Delegates.VoidCallback onSuccess;
        public Delegates.VoidCallback onFailure;
    }

    /// <summary>
    /// 游戏里面http请求的时候序列执行
    /// </summary>
    public class GameHttpSequence
    {
        public delegate HttpAsyncCallback SequenceCallback();
        private HttpAsyncCallback m_HttpAsyncCallback;
        private int m_CurrentIdx;
        private List<SequenceCallback> m_SequcenList = new List<SequenceCallback>();

        public void Add(SequenceCallback v)
        {
            m_SequcenList.Add(v);
        }

        public HttpAsyncCallback Run(Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
        {
            m_HttpAsyncCallback = new HttpAsyncCallback();
            m_HttpAsyncCallback.onSuccess = onSuccess;
            m_HttpAsyncCallback.onFailure = onFailure;

            m_CurrentIdx = 0;
            InvokeNext();

            return m_HttpAsyncCallback;
        }

        void InvokeNext()
        {
            // With an empty list, Run returns at once and neither callback is ever called.
            if (m_CurrentIdx >= m_SequcenList.Count)
            {
                return;
            }

            int thisIdx = m_CurrentIdx;

            HttpAsyncCallback httpAsyncCallback = m_SequcenList[thisIdx]();
            // Worked example with three steps: steps 0 and 1 get InvokeNext appended, and step 2
            // gets the caller's onSuccess. Using += keeps any handlers the step already set.
            httpAsyncCallback.onSuccess += thisIdx == m_SequcenList.Count - 1 ? m_HttpAsyncCallback.onSuccess : new Delegates.VoidCallback(InvokeNext);
            httpAsyncCallback.onFailure += m_HttpAsyncCallback.onFailure;

            // The index is shared state, so calling Run again while steps are pending restarts the
            // count for every chain.
            m_CurrentIdx++;
        }
    }
}
