// Stand-in for MEC (More Effective Coroutines, old MovementEffects namespace): coroutines of
// IEnumerator<float> run on the host's simulated clock. A yielded time resumes the coroutine once
// Time.time reaches it; WaitUntilDone makes the running coroutine wait for another or for an
// AsyncOperation; a new coroutine runs its first step at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public enum Segment { Update, FixedUpdate, LateUpdate, SlowUpdate, RealtimeUpdate, EndOfFrame }

    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        internal readonly int m_key;
        internal CoroutineHandle(int key) { m_key = key; }
        public bool IsValid { get { return m_key != 0; } }
        public bool Equals(CoroutineHandle other) { return m_key == other.m_key; }
        public override bool Equals(object other) { return other is CoroutineHandle && Equals((CoroutineHandle)other); }
        public override int GetHashCode() { return m_key; }
        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) { return a.m_key == b.m_key; }
        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) { return a.m_key != b.m_key; }
    }

    public class Timing
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        class Routine
        {
            public IEnumerator<float> body;
            public int key;
            public float resumeAt;
            public int stepFrame;
            public int waitKey;
            public AsyncOperation waitOp;
            public bool done;
        }

        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly Dictionary<int, Routine> s_byKey = new Dictionary<int, Routine>();
        static int s_nextKey;
        static Routine s_current;
        static object s_pendingWait;

        static Timing()
        {
            Host.FrameUpdate += Update;
            Host.Resetting += () => { s_routines.Clear(); s_byKey.Clear(); s_current = null; s_pendingWait = null; };
        }

        public static float LocalTime { get { return Time.time; } }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) { return RunCoroutine(coroutine, Segment.Update); }

        /// <summary>
        /// The segment is ignored and every routine is stepped from the one Host.FrameUpdate,
        /// unlike MEC, which runs FixedUpdate, LateUpdate, SlowUpdate, RealtimeUpdate and
        /// EndOfFrame routines in their own loops.
        /// </summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment timing)
        {
            if (coroutine == null) return new CoroutineHandle();
            var r = new Routine { body = coroutine, key = ++s_nextKey };
            s_routines.Add(r);
            s_byKey[r.key] = r;
            Step(r);
            return new CoroutineHandle(r.key);
        }

        public static float WaitForSeconds(float waitTime) { return Time.time + waitTime; }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (!IsRunning(otherCoroutine) || s_current == null) return 0f;
            s_pendingWait = otherCoroutine;
            return float.NaN;
        }

        public static float WaitUntilDone(AsyncOperation operation)
        {
            if (operation == null || operation.isDone || s_current == null) return 0f;
            s_pendingWait = operation;
            return float.NaN;
        }

        public static bool IsRunning(CoroutineHandle handle)
        {
            Routine r;
            return s_byKey.TryGetValue(handle.m_key, out r) && !r.done;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            Routine r;
            if (!s_byKey.TryGetValue(handle.m_key, out r) || r.done) return 0;
            Finish(r);
            return 1;
        }

        public static int KillCoroutines()
        {
            int n = 0;
            foreach (var r in s_routines.ToArray()) if (!r.done) { Finish(r); n++; }
            return n;
        }

        static void Finish(Routine r)
        {
            r.done = true;
            s_byKey.Remove(r.key);
            s_routines.Remove(r);
        }

        static void Step(Routine r)
        {
            var previous = s_current;
            s_current = r;
            s_pendingWait = null;
            r.stepFrame = Time.frameCount;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError("MEC coroutine threw " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                more = false;
            }
            s_current = previous;
            if (r.done) return;
            if (!more) { Finish(r); return; }
            float v = r.body.Current;
            if (float.IsNaN(v) && s_pendingWait != null)
            {
                if (s_pendingWait is CoroutineHandle) r.waitKey = ((CoroutineHandle)s_pendingWait).m_key;
                else r.waitOp = (AsyncOperation)s_pendingWait;
                r.resumeAt = 0f;
            }
            else r.resumeAt = float.IsNaN(v) ? 0f : v;
            s_pendingWait = null;
        }

        static void Update()
        {
            foreach (var r in s_routines.ToArray())
            {
                if (r.done || r.stepFrame == Time.frameCount) continue;
                if (r.waitKey != 0)
                {
                    if (s_byKey.ContainsKey(r.waitKey)) continue;
                    r.waitKey = 0;
                }
                if (r.waitOp != null)
                {
                    if (!r.waitOp.isDone) continue;
                    r.waitOp = null;
                }
                if (r.resumeAt > Time.time + 1e-5f) continue;
                Step(r);
            }
        }
    }

    public static class MECExtensionMethods
    {
        /// <summary>Ends the coroutine once the object is destroyed or inactive.</summary>
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext())
                yield return coroutine.Current;
        }
    }
}
