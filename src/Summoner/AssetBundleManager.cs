/*
 * Keeps one shared AssetBundleManager that loads bundles from disk synchronously, tracks each by
 * name with a reference count, and hands results back in operation objects a coroutine can yield
 * on. Initialize must run first: until _manifest is set, Dependencies returns an empty array, so
 * bundles load without their dependencies. LoadOne and UnloadOne are the only places that change
 * _bundles and _refs, so the two dictionaries always hold the same keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// Loads bundles by file name: from AssetPath.DocumentsPath, where the update puts them, else
    /// from the packaged StreamingAssets. A bundle's dependencies, named by the manifest, are loaded
    /// before it and unloaded with it; each bundle is counted, so a shared one stays loaded while
    /// anything uses it.
    /// </summary>
    public class AssetBundleManager
    {
        static AssetBundleManager _instance = null;
        /// <summary>
        /// Created on first access and reused after.
        /// </summary>
        public static AssetBundleManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AssetBundleManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set by Initialize; null means no dependency information.
        /// </summary>
        AssetBundleManifest _manifest = null;
        Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Counts how many loads hold each bundle; a bundle is unloaded when its count reaches
        /// zero.
        /// </summary>
        Dictionary<string, int> _refs = new Dictionary<string, int>();

        /// <summary>
        /// Null when the manifest bundle can't be read.
        /// </summary>
        public AssetBundleLoadManifestOperation Initialize(string manifestName)
        {
            // The manifest bundle is loaded and counted like any other.
            AssetBundle bundle = LoadOne(manifestName);
            if (bundle == null)
            {
                return null;
            }
            _manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            return new AssetBundleLoadManifestOperation();
        }

        /// <summary>
        /// Null when the bundle can't be loaded.
        /// </summary>
        public AssetBundleLoadAssetOperation LoadAssetAsync(string bundleName, string assetName, Type type)
        {
            // Loads the bundle and its dependencies now, so the returned operation already holds
            // the asset.
            AssetBundle bundle = LoadAssetBundleSync(bundleName);
            if (bundle == null)
            {
                return null;
            }
            return new AssetBundleLoadAssetOperation(bundle.LoadAsset(assetName));
        }

        public AssetBundle LoadAssetBundleSync(string bundleName)
        {
            // Dependencies load first, each adding one reference.
            string[] dependencies = Dependencies(bundleName);
            foreach (string dependency in dependencies)
            {
                LoadOne(dependency);
            }
            AssetBundle bundle = LoadOne(bundleName);
            // On failure the references just taken on dependencies are given back. For example, a
            // dependency already at 1 went to 2 and returns to 1.
            if (bundle == null)
            {
                foreach (string dependency in dependencies)
                {
                    UnloadOne(dependency);
                }
            }
            return bundle;
        }

        public void UnloadAssetBundleAsync(string bundleName)
        {
            // Unloads at once; nothing is deferred.
            UnloadAssetBundleSync(bundleName);
        }

        public void UnloadAssetBundleSync(string bundleName)
        {
            // A name that is not loaded is ignored, so its dependencies' counts are not lowered
            // for a load that never happened.
            if (!_bundles.ContainsKey(bundleName))
            {
                return;
            }
            // Releases the bundle, then its dependencies, matching the references LoadBundleSync
            // took.
            UnloadOne(bundleName);
            foreach (string dependency in Dependencies(bundleName))
            {
                UnloadOne(dependency);
            }
        }

        string[] Dependencies(string bundleName)
        {
            // GetAllDependencies lists indirect dependencies too, so the whole chain is loaded and
            // released.
            return _manifest != null ? _manifest.GetAllDependencies(bundleName) : new string[0];
        }

        AssetBundle LoadOne(string bundleName)
        {
            // Already loaded: the same bundle is returned and its count grows.
            if (_bundles.ContainsKey(bundleName))
            {
                _refs[bundleName]++;
                return _bundles[bundleName];
            }
            // An updated copy in the documents folder wins; otherwise the packaged copy is used.
            string path = Path.Combine(AssetPath.DocumentsPath, bundleName);
            if (!File.Exists(path))
            {
                path = Path.Combine(Application.streamingAssetsPath, bundleName);
            }
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                ULogger.LogError("Can not load asset bundle " + bundleName);
                return null;
            }
            _bundles[bundleName] = bundle;
            // A new bundle starts with one reference.
            _refs[bundleName] = 1;
            return bundle;
        }

        void UnloadOne(string bundleName)
        {
            // Loaded twice gives 2; the first unload leaves 1 and keeps the bundle, the second
            // reaches 0 and frees it. Unload(false) leaves objects already taken from the bundle
            // in memory.
            if (_bundles.ContainsKey(bundleName) && --_refs[bundleName] == 0)
            {
                _bundles[bundleName].Unload(false);
                _bundles.Remove(bundleName);
                _refs.Remove(bundleName);
            }
        }
    }

    /// <summary>
    /// A load that a coroutine can wait on; it is done once its bundle is read.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        /// <summary>
        /// Returning false means a coroutine yielding this continues without further waiting steps.
        /// </summary>
        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        UnityEngine.Object _asset;

        public AssetBundleLoadAssetOperation(UnityEngine.Object asset)
        {
            _asset = asset;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            // Null when the asset is missing or not of type T.
            return _asset as T;
        }
    }
}
