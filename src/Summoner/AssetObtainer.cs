/*
 * Loads game assets by registered name from one of three sources: the editor's in-memory asset
 * references, Resources, or asset bundles through LoadFunction, chosen by the AssetPath flags.
 * Outside the editor, Init asks LoadFunction for the manifest, then loads the asset-info JSON,
 * fills the name-to-AssetInfo map and only then runs the init callback, so every lookup by name
 * needs that chain to have finished. Asynchronous requests go into a FIFO queue that runs one
 * mission at a time. Each source ends in OnAssetLoaded, which counts references, optionally pools
 * GameObjects, answers the caller and starts the next mission. DeleteAsset undoes a load by
 * counting down and either returning an instance to the pool or destroying it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Summoner
{
/// <summary>
/// Used as a process-wide singleton through instance; constructing one also replaces the static
/// instance.
/// </summary>
public class AssetObtainer : IDisposable
{
    /// <summary>
    /// Pending async missions; CheckLoadList dequeues them one at a time in arrival order.
    /// </summary>
    private Queue<LoadMission> _loadqueue = new Queue<LoadMission>();
    /// <summary>
    /// The mission currently in flight; OnAssetLoaded and PrepooledObject read it, which is why
    /// only one mission may run at once.
    /// </summary>
    private LoadMission _curmission = null;
    /// <summary>
    /// Asset key to its AssetInfo; the first entry wins when the JSON lists a name twice. Indexing
    /// an unknown key throws KeyNotFoundException, so every load needs a registered name.
    /// </summary>
    private Dictionary<string, AssetInfo> _name2info = new Dictionary<string, AssetInfo>();
    /// <summary>
    /// Per-asset load counts and RAM sizes, raised in OnAssetLoaded and lowered in DeleteAsset.
    /// </summary>
    private LRUDictionary<string, LoadedAssetRef> _lruRef = new LRUDictionary<string, LoadedAssetRef>(100);
    private GameConfigInfo _gameInfo = null;
    /// <summary>
    /// True while a mission is in flight; set in CheckLoadList and cleared by OnAssetLoaded on both
    /// success and failure, so the queue advances only when the current mission's callback arrives.
    /// </summary>
    private bool _waitting = false;
    private Action _onInit = null;
    private GameObjectPoolCtr _poolCtr = null;
    private bool disposedValue = false;
    public AssetObtainer()
    {
        // Registers the newest instance as the singleton; the lazy instance getter goes through
        // this constructor too.
        AssetObtainer._instance = this;
    }
    // client initial
    public void Init(Action callback)
    {
        // The pool controller exists only after Init, so the pooled loaders and ClearObjectPool
        // must not run before it.
        _poolCtr = new GameObjectPoolCtr();
        _onInit = callback;
        // In the editor nothing is loaded here and the callback is only stored; outside it the
        // chain is manifest, then asset infos, then callback.
        if (AssetPath.IsEditor)
        {
            //do nothing
        }
        else
        {
            LoadFunction.instance.Init(OnManifestLoaded);
        }
    }
    void OnManifestLoaded()
    {
        // The config name is lowercased, so the request is for assetinfos.json, located by
        // GetConfigLoadPath.
        LoadConfig(AssetPath.AssetConfigName.ToLower(), OnAssetInfosLoaded, ".json");
    }
    void OnAssetInfosLoaded(string str)
    {
        // A null parse result leaves the map empty and the init callback is not run.
        _gameInfo = JsonSerializer.UnpackJson<GameConfigInfo>(str);
        if (_gameInfo != null)
        {
            foreach (var ast in _gameInfo.assets)
            {
                if (!_name2info.ContainsKey(ast.Name))
                    _name2info[ast.Name] = ast;
            }
            if (_onInit != null)
                _onInit();
        }
    }
    #region public data function
    /// <summary>
    /// Passes the path straight to LoadFunction with no Documents-first lookup.
    /// </summary>
    public void LoadConfigFullpath(string path, Action<string> callback)
    {
        LoadFunction.instance.LoadConfig(path, callback);
    }
    public void LoadConfig(string filename, Action<string> callback, string ext = ".json")
    {
        // In the editor the text comes from the asset object stored in the map and ext is ignored;
        // an entry whose asset is null yields an empty string.
        if (AssetPath.IsEditor)
        {
            var txt = (TextAsset)_name2info[filename].asset;
            if (txt != null)
            {
                if (callback != null)
                    callback(txt.text);
            }
            else
            {
                if (callback != null)
                    callback("");
            }
        }
        else
        {
            // On a device a copy under Documents takes precedence over the packaged one.
            var fullpath = GetConfigLoadPath(filename, ext);

            LoadFunction.instance.LoadConfig(fullpath, callback);
        }
    }
    public void LoadDBConfig(string filename, Action<byte[]> callback, string ext = ".txt")
    {
        if (AssetPath.IsEditor)
        {
            // Same as LoadConfig but hands over raw bytes, or null when the stored asset is null.
            var txt = (TextAsset)_name2info[filename].asset;
            if (txt != null)
            {
                if (callback != null)
                    callback(txt.bytes);
            }
            else
            {
                if (callback != null)
                    callback(null);
            }
        }
        else
        {
            var fullpath = GetConfigLoadPath(filename, ext);
            LoadFunction.instance.LoadDB(fullpath, callback);
        }
    }
    /// <summary>
    /// Prefers a copy in the persistent Documents folder: for "assetinfos" and ".json" it returns
    /// persistentDataPath/Documents/assetinfos.json if that file exists, otherwise LoadAsyncPath
    /// joined with assetinfos.json.
    /// </summary>
    internal string GetConfigLoadPath(string filename, string ext)
    {
        string fullpath = "";
        if (File.Exists(Path.Combine(AssetPath.DocumentsPath, filename + ext)))
        {
            fullpath = Path.Combine(AssetPath.DocumentsPath, filename + ext);
        }
        else
        {
            fullpath = Path.Combine(AssetPath.LoadAsyncPath, filename + ext);
        }
        return fullpath;
    }
    //load async asset
    public void LoadAssetAsync(string name, Action<object> callback, object parameter = null)
    {
        // Type and bundle name are copied from the map at enqueue time; the mission waits if
        // another is in flight.
        _loadqueue.Enqueue(new LoadMission() { name = name,
            assetname = _name2info[name].assetName,
            type = _name2info[name].type,
            callback = callback,
            parameter = parameter});
        CheckLoadList();
    }
    //load gameobject asyn and pooled
    public void LoadAssetPooledAsync(string name, Action<object> callback, object parameter = null)
    {
        // With pooling off the caller gets a plain null at once, not wrapped in LoadParam even
        // when a parameter was passed.
        if (!_poolCtr.poolManagerEnabled)
        {
            if (callback != null)
                callback(null);
            return;
        }
        // Only GameObjects can be pooled; the type is compared as the full type-name string from
        // the asset info.
        if (_name2info[name].type != "UnityEngine.GameObject")
        {
            ULogger.LogError("It is not an GameObject, can not load from here !");
            if (callback != null)
                callback(null);
            return;
        }
        // A pool hit answers synchronously without touching the queue or the reference counts.
        if (_poolCtr.HasPooledObject(name))
        {
            GameObject go = _poolCtr.RentPooledObject(name);
            AddDestroyTip(go, name, true);
            if (callback != null)
            {
                // As in OnAssetLoaded, a non-null parameter makes the callback receive a LoadParam
                // wrapping the object instead of the object itself.
                if (parameter == null)
                    callback(go);
                else
                    callback(new LoadParam() { obj = go, parameter = parameter});

            }
        }
        else
        {
            // A miss queues a pooled mission; OnAssetLoaded then pre-pools the loaded object and
            // rents an instance from it.
            _loadqueue.Enqueue(new LoadMission() { name = name,
                assetname = _name2info[name].assetName,
                type = _name2info[name].type,
                callback = callback,
                parameter = parameter,
                pooled = true });
            CheckLoadList();
        }
    }
    /// <summary>
    /// The callback here is always OnAssetLoaded, so all three sources converge there. The editor
    /// and Resources paths call it synchronously, so the whole queue can drain inside one
    /// CheckLoadList call.
    /// </summary>
    void DoLoadAsset(LoadMission mission, Action<object> callback)
    {
        if (AssetPath.IsEditor)
        {
            if (callback != null)
            {
                if (_name2info[mission.name].type == "UnityEngine.GameObject")
                {
                    // GameObjects are instantiated so the caller never gets the stored prefab
                    // itself; other types are returned as the shared asset.
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(_name2info[mission.name].asset);
                    callback(go);
                }
                else
                {
                    callback(_name2info[mission.name].asset);
                }
                    
            }
        }
        else if (AssetPath.UseResources)
        {
            if (callback != null)
            {
                if (_name2info[mission.name].type == "UnityEngine.GameObject")
                {
                    UnityEngine.Object go = UnityEngine.Object.Instantiate(Resources.Load(mission.assetname));
                    callback(go);
                }
                else
                {
                    callback(Resources.Load(mission.assetname));
                }
            }
        }
        else
        {
            // Only the bundle path completes later, when LoadFunction calls back.
            LoadFunction.instance.LoadBundleAsync(mission, OnAssetLoaded);
        }
    }

    /// <summary>
    /// Ends every mission: records the reference, shapes the result, answers the caller and moves
    /// the queue on. It must run exactly once per mission because it reads _curmission and then
    /// frees the slot.
    /// </summary>
    void OnAssetLoaded(object obj)
    {
        if (obj == null)
        {
            // A failed load: the caller gets null and the queue goes on.
            _curmission.callback?.Invoke(_curmission.parameter == null ? null : new LoadParam() { parameter = _curmission.parameter });
            _waitting = false;
            CheckLoadList();
            return;
        }
        // First load of a key stores count 1 and the asset's RamSize; each later load of the same
        // key adds 1, so three loads leave count 3.
        if(!_lruRef.ContainsKey(_curmission.name))
        {
            _lruRef[_curmission.name] = new LoadedAssetRef() { name = (obj as UnityEngine.Object).name, count = 1, size = _name2info[_curmission.name].RamSize};
        }
        else
        {
            _lruRef[_curmission.name].count++;
            ChangeLRUOrder(_curmission.name);
        }
        object result = null;
        if (_curmission.type == "UnityEngine.GameObject")
        {
            GameObject go = (GameObject)obj;
            // For a pooled mission the loaded object becomes the pool's template and the caller
            // gets a rented instance instead; otherwise the object itself is returned.
            if (_curmission.pooled)
            {
                PrepooledObject(go);
            }
                if (_poolCtr.poolManagerEnabled && _curmission.pooled)
                {
                    result = _poolCtr.RentPooledObject(_curmission.name);
                    AddDestroyTip((GameObject)result, _curmission.name, true);
                }
                else
                    result = obj;
        }
        else
        {
            result = obj;
        }
        if (_curmission.parameter == null)
        {
            _curmission.callback?.Invoke(result);
        }
        else
        {
            _curmission.callback?.Invoke(new LoadParam() { obj = result, parameter = _curmission.parameter});
        }
        //unload manifesttemp
        if(!AssetPath.IsEditor && !AssetPath.UseResources)
        {
            // Bundle mode only: the release request is made after the callback has run, by the
            // mission's bundle name.
            LoadFunction.instance.UnloadAsync(_curmission.assetname);
        }
        // Cleared last so that a callback which queues another load only enqueues it, and the next
        // mission starts here.
        _waitting = false;
        CheckLoadList();
    }

    /// <summary>
    /// Tags the loaded object with the mission key and hands it to the pool as the template when
    /// pooling is enabled; relies on _curmission being set.
    /// </summary>
    void PrepooledObject(GameObject go)
    {
        AddDestroyTip(go, _curmission.name, _curmission.pooled);
        if (_poolCtr.poolManagerEnabled && _curmission.pooled)
        {
            _poolCtr.PrePooled(go);
        }
    }
    /// <summary>
    /// Adds a DestroyTip if the object has none and overwrites its key and pooled flag, so calling
    /// it again on a rented instance just refreshes the tag.
    /// </summary>
    void AddDestroyTip(GameObject go, string assetName, bool isPool)
    {
        DestroyTip tip = go.GetComponent<DestroyTip>();
        if (tip == null)
        {
            go.AddComponent<DestroyTip>();
            tip = go.GetComponent<DestroyTip>();
        }
        tip.Pooled = isPool;
        tip.AssetName = assetName;
    }
    //load sync asset
    public UnityEngine.Object LoadAssetSync(string name)
    {
        UnityEngine.Object obj = null;
        if (AssetPath.IsEditor)
        {
            if (_name2info[name].type == "UnityEngine.GameObject")
            {
                obj = UnityEngine.Object.Instantiate((GameObject)_name2info[name].asset);
            }
            else
            {
                obj = _name2info[name].asset;
            }
        }
        else if (AssetPath.UseResources)
        {
            if (_name2info[name].type == "UnityEngine.GameObject")
            {
                var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(_name2info[name].assetName));
                obj = go;
            }
            else
            {
                obj = Resources.Load(_name2info[name].assetName);
            }
        }
        else
        {
            // The bundle is found by assetName, but the asset inside it by the Name field.
            AssetBundle bundle = LoadFunction.instance.LoadBundleSync(_name2info[name].assetName);
            if (bundle != null)
            {
                UnityEngine.Object tobj = null;
                if (_name2info[name].type == "UnityEngine.GameObject")
                {
                    tobj = (GameObject)UnityEngine.Object.Instantiate(bundle.LoadAsset(_name2info[name].Name));
                }
                else
                {
                    tobj = bundle.LoadAsset(_name2info[name].Name);
                }
                
                // The bundle is released right after the object is instantiated or loaded, before
                // the result is returned; a missing bundle returns null.
                LoadFunction.instance.UnloadSync(_name2info[name].assetName);
                obj = tobj;
            }
            else
            {
                obj = null;
            }

        }
        return obj;
    }
    /// <summary>
    /// Builds the pool on demand: on a miss the synchronously loaded object becomes the template,
    /// and a rented instance is returned. Returns null when pooling is off, the type is not
    /// GameObject, or loading fails.
    /// </summary>
    public UnityEngine.Object LoadAssetPooledSync(string name)
    {
        if (!_poolCtr.poolManagerEnabled)
        {
            return null;
        }
        if (_name2info[name].type != "UnityEngine.GameObject")
        {
            ULogger.LogError("It is not an GameObject, can not load from here !");
            return null;
        }
        if (!_poolCtr.HasPooledObject(name))
        {
            // Loads by the entry's Name field, which must itself be a key in the map.
            GameObject template = LoadAssetSync(_name2info[name].Name) as GameObject;
            if (template == null)
            {
                return null;
            }
            _poolCtr.PrePooled(template);
        }
        GameObject go = _poolCtr.RentPooledObject(name);
        AddDestroyTip(go, name, true);
        return go;
    }
    public void LoadImageAsync(string url, Action<Texture2D> callback)
    {
        LoadFunction.instance.LoadImageAsync(url, callback);
    }
    public void LoadSpriteFromImageAsync(string url, Action<Sprite> callback)
    {
        // The texture becomes a sprite covering the whole image with a centred pivot, e.g. a
        // 256x128 texture gives Rect(0,0,256,128) and pivot (0.5,0.5). A null texture means the
        // callback is not called at all.
        LoadFunction.instance.LoadImageAsync(url, texture =>
        {
            if (texture != null)
            {
                Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
                if (callback != null)
                    callback(sp);
            }
        });
    }
    #endregion
    #region Private Functions
    private void ChangeLRUOrder(string name)
    {
    }
    /// <summary>
    /// Reduces an instance name to its asset key: "Hero-2(Clone)" is cut at the "-" to "Hero", and
    /// "Hero(Clone)" is cut at "(Clone)" to "Hero". A match at index 0 is not cut, since only idx
    /// &gt; 0 counts.
    /// </summary>
    string FilterAssetName(string str)
    {
        int idx = str.IndexOf("-");
        string filterStr = str;
        if (idx > 0)
            filterStr = str.Substring(0, idx);
        idx = filterStr.IndexOf("(Clone)");
        if (idx > 0)
            filterStr = filterStr.Substring(0, idx);
        return filterStr;
    }
    /// <summary>
    /// Releases an object obtained from this loader. If its filtered name has a reference entry the
    /// count drops and the entry is removed at zero; either way pooled GameObjects go back to the
    /// pool and others are destroyed.
    /// </summary>
    public void DeleteAsset(UnityEngine.Object obj)
    {
        string name = FilterAssetName(obj.name);
        if (_lruRef.ContainsKey(name))
        {
            _lruRef[name].count--;
            if(_lruRef[name].count==0)
            {
                _lruRef.Remove(name);
            }
            if (obj is GameObject)
            {
                DestroyTip tip = (obj as GameObject).GetComponent<DestroyTip>();
                if (tip != null && tip.Pooled)
                {
                    _poolCtr.ReturnToPool(obj as GameObject);
                }
                else
                {
                    if (tip != null)
                    {
                        // Marking the tip first stops DestroyTip.OnDestroy from treating this as a
                        // destroy done outside the loader.
                        tip.CanDestoryed = true;
                    }
                    UnityEngine.Object.Destroy(obj);
                }
            }
            else
            {
                // Non-GameObjects are destroyed with allowDestroyingAssets only outside the
                // editor; in the editor they are the asset objects held in the map.
                if(!AssetPath.IsEditor)
                {
                    UnityEngine.Object.DestroyImmediate(obj, true);
                }
            }
        }
        else
        {
            // Without a reference entry the DestroyTip alone decides; an untagged GameObject is
            // simply destroyed.
            GameObject gobj = obj as GameObject;
            if (gobj!=null)
            {
                DestroyTip tip = gobj.GetComponent<DestroyTip>();
                if (tip != null)
                {
                    if (tip.Pooled)
                    {
                        _poolCtr.ReturnToPool(gobj);
                    }
                    else
                    {
                        tip.CanDestoryed = true;
                        UnityEngine.Object.Destroy(obj);
                    }
                }
                else
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
            else
            {
                if(!AssetPath.IsEditor)
                {
                    UnityEngine.Object.DestroyImmediate(obj, true);
                }
            }
        }
    }
    public bool HasPooledObject(string name)
    {
        // Reports false before Init, when no pool controller exists yet.
        return _poolCtr != null ? _poolCtr.HasPooledObject(name) : false;
    }
    public void ClearObjectPool(string name)
    {
        _poolCtr.DeletePooledObject(name);
    }
    #endregion
    /// <summary>
    /// Starts the next mission only when none is in flight and the queue is not empty.
    /// </summary>
    void CheckLoadList()
    {
        if (!_waitting)
        {
            if (_loadqueue.Count > 0)
            {
                _waitting = true;
                _curmission = _loadqueue.Dequeue();
                DoLoadAsset(_curmission, OnAssetLoaded);
            }
        }
    }
    public void End()
    {
    }
    #region public data
    private static AssetObtainer _instance = null;
    /// <summary>
    /// Lazily creates the singleton; any later new AssetObtainer() replaces it.
    /// </summary>
    public static AssetObtainer instance
    {
        get
        {
            if (_instance == null)
                _instance = new AssetObtainer();
            return _instance;
        }
    }
    #endregion
    #region Dispose
    protected virtual void Dispose(bool disposing)
    {
        // The flag makes End run at most once across repeated Dispose calls.
        if (!disposedValue)
        {
            if (disposing)
            {
                End();
            }
            
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

/// <summary>
/// One queued async request; name is the map key, assetname the bundle or Resources path, and type
/// the full type-name string.
/// </summary>
public class LoadMission
{
    public string name;
    public string assetname;
    public string type;
    public Action<object> callback;
    public object parameter;
    public bool pooled;
}
/// <summary>
/// Wrapper handed to callbacks that passed a parameter: obj is the result, null on a failed load.
/// </summary>
public class LoadParam
{
    public object obj;
    public object parameter;
}
/// <summary>
/// Reference record kept per asset key: count of live loads and the RAM size from the asset info.
/// </summary>
public class LoadedAssetRef
{
    public string name;
    public int count;
    public int size;
}
}
