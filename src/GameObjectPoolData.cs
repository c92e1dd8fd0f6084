using UnityEngine;

/// <summary>
/// Marks an object handed out by GameObjectPoolManager: the pooled object, the key it is pooled
/// under, and whether it is in use.
/// </summary>
public class GameObjectPoolData : MonoBehaviour
{
    public GameObject go;
    public string prefabName;
    public bool isUsed;

    public bool IsDestroyed
    {
        get;
        private set;
    }

    protected virtual void OnDestroy()
    {
        IsDestroyed = true;
    }
}
