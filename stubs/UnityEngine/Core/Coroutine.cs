// Stand-in of Unity's coroutines (part of the Unity engine stand-in): Coroutine, YieldInstruction, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>A running routine: a stack of nested IEnumerators, stepped once a frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Frame;            // the frame it last ran in
        float m_ResumeAt;
        Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        internal bool Ready => (m_WaitFor == null || m_WaitFor.m_Done) && Time.time >= m_ResumeAt;

        internal void Advance()
        {
            m_Frame = Time.frameCount;
            m_WaitFor = null;
            m_ResumeAt = 0;
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_Done = true; return; }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) m_Done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    case WaitForSeconds w: m_ResumeAt = Time.time + w.m_Seconds; return;
                    case Coroutine c: m_WaitFor = c; return;
                    default: return;   // null or anything else: the next frame
                }
            }
        }
    }
}
