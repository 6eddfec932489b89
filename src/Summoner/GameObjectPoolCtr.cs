/*
 * Maps a base name (the object name cut before "(Clone)") to a GameObjectPool, its prefab and a
 * size limit. PrePooled registers a prefab and fills its pool, RentPooledObject takes a copy by
 * name, and ReturnToPool parks a copy under a shared root object and trims the pool to its limit.
 * DeletePooledObject and DeleteAllPooledObjects dispose pools and forget their names. While the
 * enabled flag is off, renting and prefilling do nothing and returned objects are destroyed. End
 * turns the flag off, disposes every pool and destroys the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
  /// <summary>物件池管理
  /// 
  /// </summary>
  public class GameObjectPoolCtr : System.IDisposable
  {
    bool _poolManagerEnabled;
    Dictionary<string, GameObjectPool> _name2pool;
    Dictionary<string, GameObject> _name2prefab;
    /// <summary>
    /// A limit of 0 means the pool size is never trimmed; any other value caps the queue in
    /// ReturnToPool.
    /// </summary>
    Dictionary<string, int> _name2limit;
    /// <summary>
    /// Parent for registered prefabs and idle copies; destroying it in End also destroys whatever
    /// is still under it.
    /// </summary>
    GameObject _poolroot = null;

    public GameObjectPoolCtr() : base()
    {
      _poolManagerEnabled = true;
      _name2pool = new Dictionary<string, GameObjectPool>();
      _name2prefab = new Dictionary<string, GameObject>();
      _name2limit = new Dictionary<string, int>();
      // The random hex suffix tells the roots of several controllers apart.
      _poolroot = new GameObject("Pool-" + GetFormNumber());
    }
    public string GetFormNumber()
    {
      byte[] guidArray = System.Guid.NewGuid().ToByteArray();
      // XORs the four 32-bit words of a new GUID, then formats the result as uppercase hex with no
      // leading zeros; for example 0x1A2B gives "1A2B".
      UInt32 formNumber = BitConverter.ToUInt32(guidArray, 0) ^
                   BitConverter.ToUInt32(guidArray, 4) ^
                   BitConverter.ToUInt32(guidArray, 8) ^
                   BitConverter.ToUInt32(guidArray, 12);
      return formNumber.ToString("X");
    }
    string GetObjectName(string name)
    {
      int count = name.IndexOf("(Clone)");
      // "Orc(Clone)" and "Orc(Clone)(Clone)" both give "Orc", because the cut is at the first
      // match. A name with no "(Clone)", or one that starts with it, is returned whole.
      return count > 0 ? name.Substring(0, count) : name;
    }
    /// <summary>預先放入一定數量的GameObject於目標池內。
    /// </summary>
    /// <param name="prefab">預製物</param>
    /// <param name="count">池內數量</param>
    public void PrePooled(GameObject prefab, int count = 1, int limit = 0)
    {
      if (prefab != null && _poolManagerEnabled == true)
      {
        if (_poolroot != null)
        {
          // The prefab itself is also kept under the root.
          prefab.transform.SetParent(_poolroot.transform);
        }

        GameObjectPool pool;
        string name = GetObjectName(prefab.name);
        // The first prefab under a name is kept along with its limit. A later, other prefab with
        // the same name is destroyed, after its DestroyTip is removed, and that later limit is
        // ignored; the kept prefab itself only adds copies.
        if (!_name2prefab.ContainsKey(name))
        {
          _name2prefab[name] = prefab;
          _name2limit[name] = limit;
        }
        else if (_name2prefab[name] != prefab)
        {
          if (prefab.GetComponent<DestroyTip>() != null)
          {
            UnityEngine.Object.Destroy(prefab.GetComponent<DestroyTip>());
          }
          UnityEngine.Object.Destroy(prefab);
        }

        // A pool is built from a prefab only when its name is new, so an existing pool keeps
        // making copies of its first prefab.
        if (!_name2pool.ContainsKey(name))
        {
          pool = CreateObjectPool(prefab);
          _name2pool[name] = pool;
        }
        else
        {
          pool = _name2pool[name];
        }

        // Each pass queues one new inactive copy, so every call adds count copies, also to an
        // existing pool; the limit is not applied here, only in ReturnToPool.
        for (int i = 0; i < count; i++)
        {
          var obj = pool.Instantiate(true);
          if (obj != null)
          {
            if (_poolroot != null)
            {
              obj.transform.SetParent(_poolroot.transform);
            }
          }

        }
      }
    }

    GameObjectPool CreateObjectPool(GameObject prefab)
    {
      GameObjectPool pool = new GameObjectPool();
      pool.Init(prefab);
      return pool;
    }

    GameObject CreatePooledObject(GameObject prefab)
    {
      if (prefab == null)
      {
        Debug.LogError("prefab is null");
        return null;
      }
      GameObjectPool pool;

      string name = GetObjectName(prefab.name);
      if (!_name2pool.ContainsKey(name))
      {
        pool = CreateObjectPool(prefab);
        _name2pool[name] = pool;
      }
      else
      {
        pool = _name2pool[name];
      }

      // Takes a waiting copy, or makes a new one that is not queued when none is waiting.
      var obj = pool.Instantiate(false);
      if (obj != null)
      {
        obj.SetActive(true);
      }
      // Cuts the name at "(Clone)" so it matches the pool key, e.g. "Orc(Clone)" gives "Orc".
      var cloneIndex = obj == null ? -1 : obj.name.IndexOf("(Clone)");
      if (cloneIndex > 0)
      {
        obj.name = obj.name.Substring(0, cloneIndex);
      }
      return obj;
    }
    /// <summary>從物件池撈出一個預製物,池內沒有或物件池管理停用時回傳 null
    /// </summary>
    public GameObject RentPooledObject(string name)
    {
      // The name is used as given, without cutting "(Clone)", unlike HasPooledObject.
      if (_poolManagerEnabled == true && _name2prefab.ContainsKey(name))
      {
        return CreatePooledObject(_name2prefab[name]);
      }
      else
      {
        Debug.LogError("there is no " + name + " object in the pool");
        return null;
      }
    }
    /// <summary>將物件池內全部的物件清空。
    /// </summary>
    public void DeleteAllPooledObjects()
    {
      var iter = _name2pool.GetEnumerator();
      while (iter.MoveNext())
      {
        var v = iter.Current;
        // End destroys each pool's idle copies; Dispose then runs End once more. The root object
        // is kept, so later prefills can still use it.
        v.Value.End();
        v.Value.Dispose();
      }
      _name2pool.Clear();
      _name2prefab.Clear();
      _name2limit.Clear();
    }
    /// <summary>回收一個目標生成器的物件到物件池
    /// </summary>
    public void ReturnToPool(GameObject obj)
    {
      if (obj != null)
      {
        string name = GetObjectName(obj.name);
        if (_poolManagerEnabled == false)
        {
          // While pooling is off, returned objects are destroyed, as are objects whose name has no
          // pool.
          UnityEngine.Object.Destroy(obj);
        }
        else if (_name2pool.ContainsKey(name) == true)
        {
          ULogger.LogWarning(string.Format("{0} return to pool", name));
          // Detaching first and then parenting to the root leaves the object under the root, or
          // with no parent if the root is missing.
          obj.transform.SetParent(null);
          if (_poolroot != null)
          {
            obj.transform.SetParent(_poolroot.transform);
          }
          _name2pool[name].Recycle(obj);
          // Example: with a limit of 3 and 3 copies waiting, the returned copy makes 4, so the
          // copy at the front of the queue (the oldest) is destroyed and 3 remain.
          if (_name2limit[name] != 0 && _name2limit[name] < GetPoolCount(obj))
          {
            _name2pool[name].RemoveOne();
          }
        }
        else
        {
          UnityEngine.Object.Destroy(obj);
        }
      }
    }
    void RemoveFromPool(string name)
    {
      if (_name2pool.ContainsKey(name))
      {
        GameObjectPool pool = _name2pool[name];
        // Dispose runs the pool's End, which destroys its idle copies and, outside the editor, its
        // prefab; the name is then dropped from all three maps.
        pool.Dispose();
        _name2pool.Remove(name);
        _name2prefab.Remove(name);
        _name2limit.Remove(name);
      }
    }
    /// <summary>銷燬池內的非所在於單例模式場景的目標預置物。
    /// </summary>
    /// <param name="prefab">預製物</param>
    public void DeletePooledObject(GameObject prefab)
    {
      if (prefab != null)
      {
        if (_poolManagerEnabled == false)
        {
          UnityEngine.Object.Destroy(prefab);
        }
        else
        {
          string name = GetObjectName(prefab.name);
          if (_name2pool.ContainsKey(name) == true)
          {
            GameObjectPool pool = _name2pool[name];
            prefab.transform.SetParent(null);
            // The object is queued into its pool first, so the disposal that follows destroys it
            // along with the other idle copies. An unknown name does nothing while pooling is on.
            pool.Recycle(prefab);
            RemoveFromPool(name);
          }
        }
      }
    }
    /// <summary>根據名稱銷燬池內的非所在於單例模式場景的目標預製物。
    /// </summary>
    /// <param name="name">名稱</param>
    public void DeletePooledObject(string name)
    {
      // Works whether pooling is on or off; the name is matched as given.
      if (_name2pool.ContainsKey(name))
      {
        RemoveFromPool(name);
      }
    }
    /// <summary>停止物件池管理。
    /// </summary>
    public void DisablePoolManager()
    {
      _poolManagerEnabled = false;
    }
    /// <summary>啟用物件池管理。
    /// </summary>
    public void EnablePoolManager()
    {
      _poolManagerEnabled = true;
    }
    /// <summary>根據名稱拿到池內數量。
    /// </summary>
    /// <param name="name">池內名稱</param>
    public int GetPoolCount(string name)
    {
      if (_name2pool.ContainsKey(name) == true)
      {
        // Counts only idle queued copies, not rented ones.
        return _name2pool[name].Count;
      }
      else
      {
        return 0;
      }
    }
    public int GetPoolCount(GameObject prefab)
    {
      return GetPoolCount(GetObjectName(prefab.name));
    }
    /// <summary>根據名稱確認是否有目標物件在池內。
    /// </summary>
    /// <param name="name">池內名稱</param>
    public bool HasPooledObject(string name)
    {
      // True once a prefab is registered under the name, even if no idle copy is waiting.
      return _name2prefab.ContainsKey(GetObjectName(name));
    }
    /// <summary>池結束。
    /// </summary>
    public void End()
    {
      // The flag is turned off first, so objects returned afterwards are destroyed instead of
      // pooled.
      _poolManagerEnabled = false;
      DeleteAllPooledObjects();
      if (_poolroot != null)
      {
        UnityEngine.Object.Destroy(_poolroot);
      }
    }

    public bool poolManagerEnabled
    {
      get
      {
        return _poolManagerEnabled;
      }
    }

    private bool disposed = false;

    public void Dispose()
    {
      Dispose(true);

      GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
      // The disposed flag makes End run at most once through Dispose.
      if (disposed) return;

      if (disposing)
      {
        End();
      }

      disposed = true;
    }
  }
}
