/*
 * A single persistent component loads Unity assets by name, from Resources or through
 * AssetBundleManager from a local or remote bundle folder, depending on the serialized load type.
 * Load first checks a dictionary cache whose keys depend on the mode, and on a miss starts a
 * Timing coroutine that fetches the asset, caches it and invokes the callback while the callback's
 * target still exists. LoadGameObject and StartLoad wrap Load to instantiate a prefab or to let a
 * caller yield until loading ends. UnloadCache and ClearDicLoadedResourceCache remove entries and
 * release bundles. Start prepares AssetBundleManager and then sets
 * IsAssetBundleManagerInitialized, but Load never reads that flag, so callers must check it
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MovementEffects;

public class ResourceManager : MonoBehaviour
{
    public enum ResourceLoadType
    {
        LocalResources, LocalAssetbundle, RemoteAssetbundle
    }

    [SerializeField]
    ResourceLoadType m_resourceLoadType;

    private static ResourceManager m_instance;
    /// <summary>
    /// Creates a GameObject with this component on first access when none exists. A component added
    /// this way keeps the enum default, LocalResources, because nothing sets the serialized field.
    /// </summary>
    public static ResourceManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("ResourceManager").AddComponent<ResourceManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// True once Start has finished its setup. In RemoteAssetbundle mode it stays false if the
    /// manifest download reported an error.
    /// </summary>
    public bool IsAssetBundleManagerInitialized;

    /// <summary>
    /// Keys depend on the mode: "UI/Panel" is stored as "AssetBundles/UI/Panel" under
    /// LocalResources and as "ui/panel" under either bundle mode. UnloadCache must build the same
    /// key to find an entry.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> dicLoadedResourceCache = new Dictionary<string, UnityEngine.Object>();

    [SerializeField]
    private string m_assetbundleURL = "http://localhost/AssetBundles/";

    /// <summary>
    /// Any later copy destroys its own GameObject, so only the first instance survives scene loads
    /// and owns the cache.
    /// </summary>
    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("ResourceManager has been instantiated.");
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        m_instance = this;
        this.gameObject.name = "ResourceManager";
    }

    /// <summary>
    /// Unity runs Start as a coroutine here, so bundle initialization can take several frames
    /// before the flag turns true.
    /// </summary>
    IEnumerator Start()
    {
        if (m_resourceLoadType == ResourceLoadType.LocalAssetbundle)
        {
            // Set the relative path.
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(Application.streamingAssetsPath + "/AssetBundles/");
            Debug.Log("AssetBundleManager.BaseDownloadingURL=" + AssetBundles.AssetBundleManager.BaseDownloadingURL);
            var request = AssetBundles.AssetBundleManager.Initialize();
            if (request != null)
            {
                yield return StartCoroutine(request);
            }
            IsAssetBundleManagerInitialized = true;
        }
        else if (m_resourceLoadType == ResourceLoadType.RemoteAssetbundle)
        {
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(m_assetbundleURL);
            Debug.Log("AssetBundleManager.BaseDownloadingURL=" + AssetBundles.AssetBundleManager.BaseDownloadingURL);
            var request = AssetBundles.AssetBundleManager.Initialize();
            if (request != null)
            {
                yield return StartCoroutine(request);
            }
            // The flag is set only when the initialize operation has no downloading error.
            if (request.m_DownloadingError == null)
            {
                IsAssetBundleManagerInitialized = true;
            }
        }
        else
        {
            // LocalResources reads through Resources and needs no bundle setup.
            IsAssetBundleManagerInitialized = true;
        }
    }

    public delegate void LoadCallback(string bundleName, float progress, bool isDone);
    public delegate void LoadComplete<T>(T obj) where T : UnityEngine.Object;

    /// <summary>
    /// Loads a prefab, instantiates it and returns its T component. If checkGameObject is inactive
    /// or the callback's target is gone when the asset arrives, the cache entry is dropped and
    /// onComplete is not called. The other failures call onComplete with null.
    /// </summary>
    public void LoadGameObject<T>(string bundlePrefabName, LoadComplete<T> onComplete, GameObject checkGameObject = null) where T : Component
    {
        if (string.IsNullOrEmpty(bundlePrefabName))
        {
            Debug.LogError("LoadGameObject<T>: bundlePrefabName is null or empty");
            return;
        }

        Load(bundlePrefabName, obj =>
        {
            if (checkGameObject != null && !checkGameObject.activeInHierarchy)
            {
                Debug.LogError("LoadGameObject: checkGameObject is disabled: bundlePrefabName=" + bundlePrefabName);
                UnloadCache(bundlePrefabName);
                return;
            }
            // A destroyed owner must not receive the object, so the asset is released instead.
            if (SeniaUtility.IsNullOrDestroyed(onComplete.Target))
            {
                Debug.LogError("Target delegate object has been destroyed; bundlePrefabName=" + bundlePrefabName);
                UnloadCache(bundlePrefabName);
                return;
            }

            if (obj == null)
            {
                Debug.LogError("Can't load asset from assetbundle, bundlePrefabName=" + bundlePrefabName);
                onComplete(null);
            }
            else
            {
                GameObject go = Instantiate(obj) as GameObject;
                if (go == null)
                {
                    Debug.LogError("Can't instantiate object, bundlePrefabName=" + bundlePrefabName);
                    onComplete(null);
                }
                else
                {
                    T component = go.GetComponent<T>();
                    if (component == null)
                    {
                        Debug.LogError("Unable to get component on gameobject, bundlePrefabName=" + bundlePrefabName);
                        // The instance is destroyed so that a prefab lacking T leaves no stray
                        // object in the scene.
                        Destroy(go);
                        onComplete(null);
                    }
                    else
                        onComplete(component);
                }
            }
        });
    }

    /// <summary>
    /// A cache hit calls back at once in the same frame, while a miss calls back on a later frame.
    /// Two overlapping misses for one name both start loads, and the cache keeps the first result.
    /// </summary>
    public void Load(string bundlePrefabName, LoadComplete<UnityEngine.Object> onComplete)
    {
        if (string.IsNullOrEmpty(bundlePrefabName))
        {
            Debug.LogError("Load: bundlePrefabName is null or empty");
            return;
        }

        if (m_resourceLoadType == ResourceLoadType.LocalResources)
        {
            string prefabName = "AssetBundles/" + bundlePrefabName;

            UnityEngine.Object obj = null;
            bool isContainsKey = dicLoadedResourceCache.TryGetValue(prefabName, out obj);
            if (isContainsKey)
            {
                if (onComplete != null && !SeniaUtility.IsNullOrDestroyed(onComplete.Target))
                    onComplete(obj);
            }
            else
            {
                Timing.RunCoroutine(StartLoadFromLocalResources(prefabName, onComplete));
            }
        }
        else if (m_resourceLoadType == ResourceLoadType.LocalAssetbundle ||
                 m_resourceLoadType == ResourceLoadType.RemoteAssetbundle)
        {
            // Lowercasing makes "UI/Panel" and "ui/panel" share one cache entry and one bundle
            // lookup.
            bundlePrefabName = bundlePrefabName.ToLower();
            UnityEngine.Object obj = null;
            bool isContainsKey = dicLoadedResourceCache.TryGetValue(bundlePrefabName, out obj);
            if (isContainsKey)
            {
                if (onComplete != null && !SeniaUtility.IsNullOrDestroyed(onComplete.Target))
                    onComplete(obj);
            }
            else
            {
                Timing.RunCoroutine(StartLoadAssetBundleObject(bundlePrefabName, onComplete));
            }
        }
    }

    /// <summary>
    /// Lets a Timing coroutine yield on a load. It waits one frame at a time until the wrapped
    /// callback sets isLoadEnd, and it forwards the object to onComplete when one is given.
    /// </summary>
    public IEnumerator<float> StartLoad(string bundlePrefabName, LoadComplete<UnityEngine.Object> onComplete = null)
    {
        bool isLoadEnd = false;
        Load(bundlePrefabName, obj =>
        {
            if (onComplete != null)
                onComplete(obj);
            isLoadEnd = true;
        });
        while (!isLoadEnd)
        {
            yield return Timing.WaitForOneFrame;
        }
        yield break;
    }

    /// <summary>
    /// With unloadAssetbundle false, the cached object is forgotten but its bundle stays loaded. In
    /// either case, Resources.UnloadUnusedAssets then frees assets that are no longer referenced.
    /// </summary>
    public void UnloadCache(string bundlePrefabName, bool unloadAssetbundle = true)
    {
        if (string.IsNullOrEmpty(bundlePrefabName))
        {
            Debug.LogWarning("UnloadCache: bundlePrefabName is null or empty");
            return;
        }

        if (m_resourceLoadType == ResourceLoadType.LocalResources)
        {
            string prefabName = "AssetBundles/" + bundlePrefabName;

            bool removed = dicLoadedResourceCache.Remove(prefabName);
            if (removed)
            {
                Debug.Log("UnloadCache: bundlePrefabName=" + bundlePrefabName);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                Debug.LogWarning("UnloadCache: can't find key=" + bundlePrefabName);
            }
        }
        else if (m_resourceLoadType == ResourceLoadType.LocalAssetbundle ||
                 m_resourceLoadType == ResourceLoadType.RemoteAssetbundle)
        {
            bundlePrefabName = bundlePrefabName.ToLower();
            bool removed = dicLoadedResourceCache.Remove(bundlePrefabName);
            if (removed)
            {
                if (unloadAssetbundle)
                {
                    // The bundle name is the text before the first '/', so "ui/panel" unloads
                    // bundle "ui".
                    string[] nameArray = bundlePrefabName.Split('/');
                    string bundleName = nameArray[0];
                    AssetBundles.AssetBundleManager.UnloadAssetBundle(bundleName);
                }
                Resources.UnloadUnusedAssets();
            }
            else
            {
                Debug.LogWarning("UnloadCache: can't find key=" + bundlePrefabName);
            }
        }
    }

    /// <summary>
    /// In the bundle modes UnloadAssetBundle is called once per cached entry, so a bundle behind
    /// three cached assets is passed three times.
    /// </summary>
    public void ClearDicLoadedResourceCache()
    {
        if (m_resourceLoadType == ResourceLoadType.LocalResources)
        {
            dicLoadedResourceCache.Clear();
            Resources.UnloadUnusedAssets();
        }
        else if (m_resourceLoadType == ResourceLoadType.LocalAssetbundle ||
                 m_resourceLoadType == ResourceLoadType.RemoteAssetbundle)
        {
            foreach (KeyValuePair<string, UnityEngine.Object> item in dicLoadedResourceCache)
            {
                string[] nameArray = item.Key.Split('/');
                string bundleName = nameArray[0];
                AssetBundles.AssetBundleManager.UnloadAssetBundle(bundleName);
            }
            dicLoadedResourceCache.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Polls the async request each frame. The result is cached only when the callback target is
    /// still alive. A path that Resources cannot find yields a null asset, which is cached and
    /// returned on later hits.
    /// </summary>
    IEnumerator<float> StartLoadFromLocalResources(string prefabName, LoadComplete<UnityEngine.Object> onComplete)
    {
        var request = Resources.LoadAsync(prefabName);
        while (!request.isDone)
        {
            yield return Timing.WaitForOneFrame;
        }

        if (onComplete != null && !SeniaUtility.IsNullOrDestroyed(onComplete.Target))
        {
            var obj = request.asset;

            AddLoadedResourceCache(prefabName, obj);

            onComplete(obj);
        }
        else
        {
            Debug.LogError("StartLoadFromLocalResources: onComplete.Target is null");
        }
    }

    /// <summary>
    /// The name must have the form "bundle/asset". For "ui/panel/extra", bundle "ui" and asset
    /// "panel" are used, and the rest is ignored.
    /// </summary>
    IEnumerator<float> StartLoadAssetBundleObject(string bundlePrefabName, LoadComplete<UnityEngine.Object> onComplete)
    {
        string[] nameArray = bundlePrefabName.Split('/');
        string bundleName = nameArray[0];
        string prefabName = nameArray[1];

        AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, prefabName, typeof(UnityEngine.Object));
        // A null operation means nothing was started, so the callback receives null at once and
        // nothing is cached.
        if (request == null)
        {
            if (onComplete != null && !SeniaUtility.IsNullOrDestroyed(onComplete.Target))
                onComplete(null);
            yield break;
        }

        // The operation is run as a Timing coroutine, and this method resumes when it finishes.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine((IEnumerator<float>)request));

        if (onComplete != null && !SeniaUtility.IsNullOrDestroyed(onComplete.Target))
        {
            var asset = request.GetAsset<UnityEngine.Object>();
            AddLoadedResourceCache(bundlePrefabName, asset);
            onComplete(asset);
        }
        else
        {
            Debug.LogError("StartLoadAssetBundleObject: onComplete.Target is null");
        }
    }

    /// <summary>
    /// Keeps the first object stored for a key. When two overlapping loads finish, Dictionary.Add
    /// would otherwise throw on the second.
    /// </summary>
    private void AddLoadedResourceCache(string bundlePrefabName, UnityEngine.Object obj)
    {
        if (!dicLoadedResourceCache.ContainsKey(bundlePrefabName))
        {
            dicLoadedResourceCache.Add(bundlePrefabName, obj);
        }
    }
}
