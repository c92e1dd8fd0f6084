// Stand-in for Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors): the obscured-types
// cheating detector, which reports an obscured value whose decoy copy no longer matches its value.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public abstract class ActDetectorBase : MonoBehaviour
    {
        public bool autoDispose = true;
        public bool keepAlive = true;

        protected virtual void Start() { if (keepAlive) DontDestroyOnLoad(gameObject); }
    }

    public class ObscuredCheatingDetector : ActDetectorBase
    {
        Action m_callback;

        public static ObscuredCheatingDetector Instance { get; private set; }

        public static void StartDetection(Action callback)
        {
            if (Instance == null) Instance = new GameObject("Anti-Cheat Toolkit Detectors").AddComponent<ObscuredCheatingDetector>();
            Instance.m_callback = callback;
        }

        /// <summary>Called on every obscured read; reports once while detection runs.</summary>
        internal static void Check(bool tampered)
        {
            if (!tampered || Instance == null || Instance.m_callback == null) return;
            Debug.LogWarning("ObscuredCheatingDetector: an obscured value was changed in memory");
            var callback = Instance.m_callback;
            Instance.m_callback = null;
            if (Instance.autoDispose) Destroy(Instance.gameObject);
            callback();
        }
    }
}

// Namespaces the game imports without using any of their types.
namespace CodeStage.AntiCheat.Storage { internal class NamespacePlaceholder { } }
namespace CodeStage.AntiCheat.Examples { internal class NamespacePlaceholder { } }
namespace CodeStage.AntiCheat.Genuine.Encryption { internal class NamespacePlaceholder { } }
