using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

/// <summary>
/// Persistent singleton that reuses instances of a prefab by key: EnableGameObject hands out a
/// free instance (made from the prefab when none is free), Disable/HideGameObject give it back.
/// </summary>
public class GameObjectPoolManager : MonoBehaviour
{
    private static GameObjectPoolManager m_instance;

    public static GameObjectPoolManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("GameObjectPoolManager").AddComponent<GameObjectPoolManager>();
            }
            return m_instance;
        }
    }

    private Dictionary<string, List<GameObjectPoolData>> dicPool = new Dictionary<string, List<GameObjectPoolData>>();

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("GameObjectPoolManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "GameObjectPoolManager";
    }

    private List<GameObjectPoolData> GetPool(string key)
    {
        List<GameObjectPoolData> list;
        if (!dicPool.TryGetValue(key, out list))
        {
            list = new List<GameObjectPoolData>();
            dicPool.Add(key, list);
        }
        // Instances destroyed with their scene are dropped.
        list.RemoveAll(x => x == null);
        return list;
    }

    /// <summary>
    /// The instance is made under the prefab's parent, where the prefab itself would be shown.
    /// </summary>
    private GameObjectPoolData CreateGameObject(string key, GameObject prefab)
    {
        GameObject go = Instantiate(prefab, prefab.transform.parent);
        GameObjectPoolData data = go.AddComponent<GameObjectPoolData>();
        data.go = go;
        data.prefabName = key;
        GetPool(key).Add(data);
        return data;
    }

    public GameObjectPoolData EnableGameObject(string key, GameObject prefab)
    {
        GameObjectPoolData data = GetPool(key).Find(x => !x.isUsed);
        if (data == null)
            data = CreateGameObject(key, prefab);
        data.isUsed = true;
        data.go.SetActive(true);
        return data;
    }

    public void DisableGameObject(GameObjectPoolData data)
    {
        if (data == null)
            return;
        data.isUsed = false;
        data.go.SetActive(false);
    }

    public void HideGameObject(GameObjectPoolData data)
    {
        DisableGameObject(data);
    }

    /// <summary>
    /// Makes count free instances ahead of use, ten a frame.
    /// </summary>
    public IEnumerator<float> PreloadGameObject(string key, GameObject prefab, int count)
    {
        for (int i = GetPool(key).Count; i < count; i++)
        {
            CreateGameObject(key, prefab).go.SetActive(false);
            if (i % 10 == 9)
                yield return Timing.WaitForOneFrame;
        }
    }

    public void DestroyCachedGameObject()
    {
        foreach (List<GameObjectPoolData> list in dicPool.Values)
        {
            foreach (GameObjectPoolData data in list)
            {
                if (data != null)
                    Destroy(data.go);
            }
        }
        dicPool.Clear();
    }
}
