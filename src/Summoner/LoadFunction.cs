/*
 * Provides one MonoBehaviour that runs loading coroutines: text and byte downloads through WWW,
 * textures from URLs, and assets taken from asset bundles through AssetBundleManager. Each public
 * Load, Unload or Init call hands its work to the coroutine or manager and returns at once.
 * Results arrive later through the callback, and a WWW error gives the callback null. Bundle names
 * are built by lowercasing the name and adding ".unity3d", and unloading uses the same rule so the
 * names match. Init reads the manifest from "StreamingAssets" and reports completion through its
 * callback.
 */
namespace Summoner
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class LoadFunction : MonoBehaviour
    {
        ///单一化控件
        private static LoadFunction _instance = null;
        /// <summary>
        /// Lazy singleton: it first searches the scene for an existing component, and only if none
        /// is found does it create a GameObject named "LoadFunction" and add one. The check runs on
        /// every access, so a destroyed instance, which Unity compares equal to null, is replaced.
        /// </summary>
        public static LoadFunction instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (LoadFunction)FindObjectOfType(typeof(LoadFunction));
                }

                if (_instance == null)
                {
                    GameObject go = new GameObject("LoadFunction");
                    _instance = go.AddComponent<LoadFunction>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// If Initialize returns null, the coroutine ends without invoking OnManifestLoaded, so the
        /// caller gets no signal at all.
        /// </summary>
        IEnumerator InitIEnum(System.Action OnManifestLoaded)
        {
            AssetBundleLoadManifestOperation request = AssetBundleManager.instance.Initialize("StreamingAssets");
            if (request != null)
            {
                yield return StartCoroutine(request);
                if (OnManifestLoaded != null)
                    OnManifestLoaded();
            }
        }


        public void Init(System.Action OnManifestLoaded)
        {
          
           StartCoroutine(InitIEnum(OnManifestLoaded));
        }

        /// <summary>
        /// 加载config 默认JSON
        /// </summary>
        /// <param name="url"></param>
        IEnumerator ConfigIEnum(string url, System.Action<string> callback = null)
        {
            // This loop checks isDone once per frame until the download ends.
            WWW www = new WWW(url);
            while (!www.isDone)
                yield return null;
            // On failure the error is logged and the callback gets null.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                if (callback != null)
                    callback(null);
            }
            else if (callback != null)
                callback(www.text);

            // Dispose runs only after the callback has returned.
            www.Dispose();
        }

        public void LoadConfig(string url, System.Action<string> callback = null)
        {
            StartCoroutine(ConfigIEnum(url, callback));
        }

        /// <summary>
        /// 加载数据库文件
        /// </summary>
        /// <returns></returns>
        IEnumerator DBIEnum(string url, System.Action<byte[]> callback = null)
        {
            WWW www = new WWW(url);
            while (!www.isDone)
                yield return null;
            // A failure logs the error and passes null, so a callback has to handle a null array.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                if (callback != null)
                    callback(null);
            }
            else if (callback != null)
                callback(www.bytes);

            www.Dispose();
        }

        public void LoadDB(string url, System.Action<byte[]> callback = null)
        {
            StartCoroutine(DBIEnum(url, callback));
        }

        ///////////////AssetBundle工作流
        /// <summary>
        /// abundle info
        /// </summary>
        public void LoadBundleAsync(LoadMission info, System.Action<object> callback = null,object parameter=null)
        {
            StartCoroutine(AssetBundleIEnum(info, callback, parameter));
        }
        /// <summary>
        /// For example, an assetname of "Hero" loads the asset "Hero" from the bundle
        /// "hero.unity3d".
        /// </summary>
        IEnumerator AssetBundleIEnum(LoadMission info, System.Action<object> callback = null, object parameter = null)
        {
            AssetBundleLoadAssetOperation request = AssetBundleManager.instance.LoadAssetAsync(info.assetname.ToLower () + ".unity3d", info.assetname, typeof(UnityEngine.Object));
            if (request != null)
            {
                // Waits on the operation as a nested coroutine, so the asset is read only after
                // the load finishes.
                yield return StartCoroutine(request);
                if (callback != null)
                {
                    UnityEngine.Object o = request.GetAsset<UnityEngine.Object>();
                    // Without a parameter the callback receives the object itself. With one it
                    // receives a LoadParam that pairs the object with the parameter, so the
                    // callback must expect that shape. Type "UnityEngine.GameObject" yields a new
                    // clone from Instantiate instead of the bundle's asset.
                    if (parameter == null)
                    {
                        if (info.type == "UnityEngine.GameObject")
                            callback(Instantiate(o));
                        else
                        callback(o);
                    }
                    else
                    {
                        if (info.type == "UnityEngine.GameObject")
                            callback( new LoadParam() { obj = Instantiate(o),parameter= parameter });
                        else
                            callback(new LoadParam() { obj = o, parameter = parameter });
                    }
                }
            }
            else if (callback != null)
            {
                // The bundle can't be read: the caller gets null.
                callback(null);
            }
        }
        /// <summary>
        /// 传统的的类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="callback"></param>
        /// <param name="info"></param>
        public void LoadBundleAsyncWithType<T>(System.Action<T> callback = null, AssetInfo info = null) where T : UnityEngine.Object
        {
            StartCoroutine(BundleWithTypeIEnum<T>(info, callback));
        }
        /// <summary>
        /// Unlike AssetBundleIEnum, a null request invokes no callback at all. The result is cast
        /// with as, so a T that doesn't match the asset yields null.
        /// </summary>
        IEnumerator BundleWithTypeIEnum<T>(AssetInfo info = null, System.Action<T> callback = null) where T : UnityEngine.Object
        {
            AssetBundleLoadAssetOperation request = AssetBundleManager.instance.LoadAssetAsync(info.assetName.ToLower () + ".unity3d", info.assetName, typeof(UnityEngine.Object));
            if (request != null)
            {
                yield return StartCoroutine(request);
                if (callback != null)
                {
                    UnityEngine.Object o = request.GetAsset<UnityEngine.Object>();
                    if (info.type == "UnityEngine.GameObject")
                        callback(Instantiate(o) as T);
                    else
                        callback(o as T);

                }
            }
        }

        //不考虑实例化模式
        public AssetBundle LoadBundleSync(string assetName)
        {
            // The bundle itself is returned at once, with no asset taken from it and nothing
            // instantiated.
            return AssetBundleManager.instance.LoadAssetBundleSync(assetName.ToLower () + ".unity3d");
        }

        ///////////////AssetBundle工作流

        IEnumerator ImageEnum(string url, System.Action<Texture2D> callback)
        {
            WWW www = new WWW(url);
            while (!www.isDone)
                yield return null;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                if (callback != null)
                    callback(null);
            }
            else
            {
                // LoadImageIntoTexture replaces the 4x4 size with that of the downloaded image,
                // and the false argument means the texture has no mipmaps.
                Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                www.LoadImageIntoTexture(t);
                if (callback != null)
                    callback(t);
            }

            // As in the other WWW loaders, Dispose runs only after the callback has returned.
            www.Dispose();
        }

        public void LoadImageAsync(string url, System.Action<Texture2D> callback)
        {
            StartCoroutine(ImageEnum(url, callback));
        }

        public void UnloadAsync(string uniqueName)
        {
            // The same lowercase and ".unity3d" rule as loading is applied here, so "Hero" unloads
            // "hero.unity3d".
            AssetBundleManager.instance.UnloadAssetBundleAsync(uniqueName.ToLower () + ".unity3d");
        }

        public void UnloadSync(string uniqueName)
        {
            // This is the synchronous counterpart of UnloadAsync, and it builds the bundle name
            // the same way.
            AssetBundleManager.instance.UnloadAssetBundleSync(uniqueName.ToLower () + ".unity3d");
        }
    }
}
