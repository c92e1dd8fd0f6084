// Stand-in for Unity's coroutines and yield instructions: null (next frame), WaitForSeconds on
// the simulated clock, WaitForEndOfFrame, nested IEnumerator/Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_end;
        public WaitForSecondsRealtime(float time) { m_end = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_end; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Ready has no case for this and resumes it on the next frame as it would a null yield, unlike
    /// Unity, which resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_stopped;
        bool m_finished;
        object m_wait;
        int m_waitFrame;
        float m_waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal bool IsDone { get { return m_finished || m_stopped; } }

        internal bool Ready(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (m_wait == null) return Host.s_frame > m_waitFrame;
            if (m_wait is WaitForSeconds) return Time.time >= m_waitUntil - 1e-5f;
            var co = m_wait as Coroutine;
            if (co != null) return co.IsDone;
            var op = m_wait as AsyncOperation;
            if (op != null) return op.isDone;
            var custom = m_wait as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            return Host.s_frame > m_waitFrame;
        }

        internal void Step()
        {
            while (!IsDone)
            {
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Host.LogException(e, m_owner);
                    m_finished = true;
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { m_finished = true; return; }
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = y;
                m_waitFrame = Host.s_frame;
                var wfs = y as WaitForSeconds;
                if (wfs != null) m_waitUntil = Time.time + wfs.m_Seconds;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        internal int m_framesLeft;
        internal Action m_onFinish;
        public event Action<AsyncOperation> completed;

        public bool isDone { get { return m_done; } }
        public float progress { get { return m_progress; } }
        /// <summary>
        /// Ignored: an operation finishes when its frames run out even when this is false, unlike
        /// Unity, where a scene load with allowSceneActivation false stops at progress 0.9 with
        /// isDone false until it is set true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        internal AsyncOperation(int frames, Action onFinish)
        {
            m_framesLeft = frames;
            m_onFinish = onFinish;
            if (frames <= 0) Finish();
            else Host.s_operations.Add(this);
        }

        internal void Tick()
        {
            if (m_done) return;
            m_framesLeft--;
            m_progress = Mathf.Min(0.9f, m_progress + 0.3f);
            if (m_framesLeft <= 0) Finish();
        }

        void Finish()
        {
            Host.s_operations.Remove(this);
            if (m_onFinish != null) m_onFinish();
            m_progress = 1f;
            m_done = true;
            if (completed != null) completed(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        internal ResourceRequest(Object asset) : base(1, null) { m_asset = asset; }
        public Object asset { get { return m_asset; } }
    }
}
