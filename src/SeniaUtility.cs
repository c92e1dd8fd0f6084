using UnityEngine;

/// <summary>
/// Helpers shared by the UI and loading code.
/// </summary>
public static class SeniaUtility
{
    /// <summary>
    /// True for null, and for an engine object that has been destroyed (which is not null to C#).
    /// </summary>
    public static bool IsNullOrDestroyed(this object obj)
    {
        if (obj == null)
            return true;
        Object unityObject = obj as Object;
        return !ReferenceEquals(unityObject, null) && unityObject == null;
    }

    public static void SetAllGameObjectLayer(GameObject go, int layer)
    {
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    public static void SetAllSpriteSortingOrder(SpriteRenderer sr, int order)
    {
        foreach (SpriteRenderer renderer in sr.GetComponentsInChildren<SpriteRenderer>(true))
        {
            renderer.sortingOrder = order;
        }
    }

    /// <summary>
    /// Loads a picture prefab under parent in place of the one shown there before; a holder
    /// destroyed while it loads discards it.
    /// </summary>
    public static void LoadPicture(MonoBehaviour holder, string bundlePrefabName, Transform parent)
    {
        ResourceManager.instance.LoadGameObject<Transform>(bundlePrefabName, (icon) =>
        {
            if (IsNullOrDestroyed(holder))
            {
                Object.Destroy(icon.gameObject);
                return;
            }
            foreach (Transform old in parent)
            {
                Object.Destroy(old.gameObject);
            }
            icon.SetParent(parent, false);
        });
    }
}
