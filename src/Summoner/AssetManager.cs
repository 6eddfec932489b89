using System;
using System.IO;
using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// Static front of AssetObtainer.instance. Init runs the hot update before the asset system
    /// loads its manifest and catalogue; with AssetPath.UseResources, configs come from Resources.
    /// </summary>
    public static class AssetManager
    {
        static bool _started = false;
        static bool _ready = false;
        static Action _onReady = null;

        /// <summary>
        /// The first call starts the update and the asset system; every call, also one made while
        /// or after that runs, gets its callback once the assets are ready.
        /// </summary>
        public static void Init(Action callback)
        {
            if (_ready)
            {
                if (callback != null)
                    callback();
                return;
            }
            _onReady += callback;
            if (_started)
            {
                return;
            }
            _started = true;
            UpdateFeature.TryCheckUpdate(() => AssetObtainer.instance.Init(() =>
            {
                _ready = true;
                Action onReady = _onReady;
                _onReady = null;
                if (onReady != null)
                    onReady();
            }));
        }

        /// <summary>
        /// The text LoadConfig would read, or null when it is missing.
        /// </summary>
        public static string LoadConfigSync(string name)
        {
            byte[] bytes = ReadConfig(name, ".json");
            return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// The bytes LoadDBConfig would read, or null when they are missing.
        /// </summary>
        public static byte[] LoadBytesSync(string name)
        {
            return ReadConfig(name, ".txt");
        }

        public static void LoadDB(string name, Action<byte[]> callback)
        {
            if (AssetPath.UseResources)
            {
                callback(LoadBytesSync(name));
            }
            else
            {
                AssetObtainer.instance.LoadDBConfig(name, callback);
            }
        }

        static byte[] ReadConfig(string name, string ext)
        {
            if (AssetPath.UseResources)
            {
                TextAsset text = Resources.Load(name) as TextAsset;
                return text == null ? null : text.bytes;
            }
            string path = AssetObtainer.instance.GetConfigLoadPath(name, ext);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static GameObject LoadGameObjectSync(string name)
        {
            return AssetObtainer.instance.LoadAssetSync(name) as GameObject;
        }

        public static GameObject LoadGameObjectPooledSync(string name)
        {
            return AssetObtainer.instance.LoadAssetPooledSync(name) as GameObject;
        }

        public static void LoadGameObjectPooledAsync(string name, Action<GameObject> callback)
        {
            AssetObtainer.instance.LoadAssetPooledAsync(name, obj =>
            {
                if (callback != null)
                    callback(obj as GameObject);
            });
        }

        public static void DeleteAsset(GameObject go)
        {
            AssetObtainer.instance.DeleteAsset(go);
        }

        public static void ClearObjectPool(string name)
        {
            AssetObtainer.instance.ClearObjectPool(name);
        }

        public static bool HasPooledObject(string name)
        {
            return AssetObtainer.instance.HasPooledObject(name);
        }

        /// <summary>
        /// The sprite of that name in the AtlasObject asset, or null.
        /// </summary>
        public static Sprite FetchSpriteSync(string atlas, string sprite)
        {
            AtlasObject atlasObject = AssetObtainer.instance.LoadAssetSync(atlas) as AtlasObject;
            return atlasObject == null ? null : atlasObject.GetSprite(sprite);
        }
    }
}
