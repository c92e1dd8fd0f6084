// Stand-in for the project's copy of Unity's AssetBundleManager sample (namespace AssetBundles): a
// bundle's assets are read from Resources ("ui" + "x" -> AssetBundles/ui/x); nothing is downloaded.
// Operations finish on the next frame and can be run by StartCoroutine or MEC's RunCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator<float>
    {
        readonly int m_frame = Time.frameCount;

        public float Current { get { return 0f; } }
        object IEnumerator.Current { get { return null; } }
        public bool MoveNext() { return Time.frameCount <= m_frame; }
        public void Reset() { }
        public void Dispose() { }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        internal UnityEngine.Object m_Asset;
        public string m_DownloadingError;

        public override T GetAsset<T>() { return m_Asset as T; }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull { }

    public static class AssetBundleManager
    {
        public static string BaseDownloadingURL { get; private set; }

        public static void SetSourceAssetBundleURL(string absolutePath) { BaseDownloadingURL = absolutePath; }

        /// <summary>The bundles are the Resources folder's AssetBundles/ tree, so there is no manifest to fetch.</summary>
        public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            var op = new AssetBundleLoadAssetOperationFull();
            op.m_Asset = Resources.Load("AssetBundles/" + assetBundleName + "/" + assetName, type);
            if (op.m_Asset == null) op.m_DownloadingError = "There is no asset with name \"" + assetName + "\" in " + assetBundleName;
            return op;
        }

        /// <summary>Resources keeps the assets; there is no bundle file to release.</summary>
        public static void UnloadAssetBundle(string assetBundleName) { }
    }
}
