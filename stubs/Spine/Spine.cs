// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonGraphic records the animations set on
// its tracks; each animation plays for one simulated second while the component updates, then raises
// Complete (a looping one at every loop, a one-shot once).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class TrackEntry
    {
        internal readonly int m_trackIndex;
        internal readonly string m_animation;
        internal readonly bool m_loop;
        internal float m_time;
        internal bool m_completed;

        internal TrackEntry(int trackIndex, string animation, bool loop) { m_trackIndex = trackIndex; m_animation = animation; m_loop = loop; }

        public override string ToString() { return m_animation; }
    }

    public class AnimationState
    {
        internal const float Duration = 1f;
        readonly SortedDictionary<int, TrackEntry> m_tracks = new SortedDictionary<int, TrackEntry>();

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, animationName, loop);
            m_tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (var entry in new List<TrackEntry>(m_tracks.Values))
            {
                if (entry.m_completed) continue;
                entry.m_time += delta;
                if (entry.m_time < Duration) continue;
                if (entry.m_loop) entry.m_time -= Duration; else entry.m_completed = true;
                if (Complete != null) Complete(entry);
            }
        }

        public override string ToString() { return string.Join(", ", m_tracks.Values); }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public string initialSkinName;
        AnimationState m_state;

        public AnimationState AnimationState { get { if (m_state == null) Initialize(false); return m_state; } }

        /// <summary>Builds the animation state; with overwrite a new one replaces the old, its tracks and listeners.</summary>
        public void Initialize(bool overwrite)
        {
            if (m_state != null && !overwrite) return;
            m_state = new AnimationState();
        }

        void Update() { if (m_state != null) m_state.Update(Time.deltaTime); }
    }
}
