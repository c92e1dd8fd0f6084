// Stand-in for UnityEngine.Video: a VideoPlayer records the url it is told to play; a playing
// video ends after Length simulated seconds (while its object is active) and raises loopPointReached.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public const float Length = 3f;
        float m_time;

        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public string url { get; set; }
        public bool isPlaying { get; private set; }
        public double time { get { return m_time; } }

        public void Play()
        {
            Debug.Log("VideoPlayer.Play: " + url);
            if (!isPlaying) Host.FrameUpdate += Tick;
            isPlaying = true;
            m_time = 0f;
        }

        public void Stop()
        {
            if (isPlaying) Host.FrameUpdate -= Tick;
            isPlaying = false;
        }

        void Tick()
        {
            if (this == null) { Host.FrameUpdate -= Tick; return; }
            if (!gameObject.activeInHierarchy) return;
            m_time += Time.deltaTime;
            if (m_time < Length) return;
            Stop();
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
