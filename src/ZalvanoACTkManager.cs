/*
 * Keeps one manager alive across scene loads. On startup it gives the obscured int, float and
 * string types new random keys and starts obscured-type cheat detection. When detection fires, the
 * player is flagged as a cheater, the flag is saved and the application quits. The instance getter
 * creates the object on first access.
 */
using UnityEngine;
using System;

using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class ZalvanoACTkManager : MonoBehaviour
{
    private static ZalvanoACTkManager m_instance;

    public static ZalvanoACTkManager instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject instance = new GameObject("ZalvanoACTkManager");
                m_instance = instance.AddComponent<ZalvanoACTkManager>();
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        // A second copy destroys itself, so only the first one sets keys and starts the detector.
        if ((m_instance != null) && (m_instance != this))
        {
            Debug.LogError("ZalvanoACTkManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "ZalvanoACTkManager";

        // The keys are drawn again on every launch, before detection starts.
        ObscuredInt.SetNewCryptoKey(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        ObscuredFloat.SetNewCryptoKey(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        ObscuredString.SetNewCryptoKey(UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString());

        ObscuredCheatingDetector.StartDetection(OnObscuredTypeCheatingDetected);

        ObscuredCheatingDetector.Instance.autoDispose = true;
        ObscuredCheatingDetector.Instance.keepAlive = true;
    }

    private void OnObscuredTypeCheatingDetected()
    {
        SeniaPlayerData.instance.IsCheater = true;
        // The flag is saved before Quit so it is still set on the next run.
        SeniaPlayerData.SaveToPlayerPrefs(true);
        Application.Quit();
    }
}
