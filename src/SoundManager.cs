using UnityEngine;

/// <summary>
/// Persistent singleton that plays the sound effects, jingles and background music, each an audio
/// clip "Sound/" + name loaded through ResourceManager.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string PATH_SOUND = "Sound/";

    private static SoundManager m_instance;

    public static SoundManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
            return m_instance;
        }
    }

    private AudioSource audioSourceBgm;
    private AudioSource audioSourceSound;

    /// <summary>
    /// The name of the music playing now, or null when none plays.
    /// </summary>
    public string CurrentPlayingBGM
    {
        get;
        private set;
    }

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("SoundManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "SoundManager";
        audioSourceBgm = gameObject.AddComponent<AudioSource>();
        audioSourceSound = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySound(string name)
    {
        ResourceManager.instance.Load(PATH_SOUND + name, obj =>
        {
            AudioClip clip = obj as AudioClip;
            if (clip != null)
                audioSourceSound.PlayOneShot(clip);
        });
    }

    /// <summary>
    /// A jingle plays over the music, which goes on.
    /// </summary>
    public void PlayJungle(string name)
    {
        Debug.Log("PlayJungle: name=" + name);
        PlaySound(name);
    }

    public void PlayBgm(string name, float fadeTime, bool loop)
    {
        if (string.IsNullOrEmpty(name) || name == CurrentPlayingBGM)
            return;

        Debug.Log("PlayBgm: name=" + name);
        CurrentPlayingBGM = name;
        ResourceManager.instance.Load(PATH_SOUND + name, obj =>
        {
            // A later PlayBgm or StopBgm wins over a clip that arrives late.
            if (CurrentPlayingBGM != name)
                return;
            audioSourceBgm.clip = obj as AudioClip;
            audioSourceBgm.loop = loop;
            audioSourceBgm.Play();
        });
    }

    public void StopBgm(float fadeTime = 0)
    {
        Debug.Log("StopBgm: name=" + CurrentPlayingBGM);
        CurrentPlayingBGM = null;
        audioSourceBgm.Stop();
    }
}
