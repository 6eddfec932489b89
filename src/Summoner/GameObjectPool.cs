/*
 * Keeps a queue of inactive copies of one prefab and hands them out active. Init must run first:
 * it creates the queue, stores the prefab both here and in the base Prefab, and deactivates the
 * prefab, so copies made from it start inactive. The queue operations inherited from PoolBase
 * reach this queue because Pool is overridden to return it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
  public class GameObjectPool : PoolBase<GameObject>
  {
    Queue<GameObject> _pool;
    GameObject _prefab;

    public override void Init(GameObject prefab)
    {
      _pool = new Queue<GameObject>();
      _prefab = prefab;
      Prefab = prefab;
      _prefab.SetActive(false);
    }
    public override GameObject Instantiate(bool poolOnly)
    {

      GameObject obj;

      // With poolOnly true, a new inactive copy is queued even when copies are waiting. With false
      // and an empty queue, the new copy is returned unqueued and still inactive, and
      // CreatePooledObject activates it.
      if (_pool.Count == 0 || poolOnly == true)
      {
        obj = GameObject.Instantiate(_prefab);
        if (obj != null && poolOnly == true)
        {
          obj.SetActive(false);
          _pool.Enqueue(obj);
        }
        return obj;
      }
      else
      {
        obj = _pool.Dequeue();
        // A queued entry that Unity reports as null, such as a destroyed copy, empties the whole
        // queue and a fresh copy is made instead.
        if (obj == null)
        {
          RemoveAllPooled();
          obj = GameObject.Instantiate(_prefab);
        }
        // Detaches the copy from the root that the controller parented it to while it sat in the
        // queue.
        obj.transform.SetParent(null);
        obj.SetActive(true);
        return obj;
      }
    }
    public override void Recycle(GameObject obj)
    {
      base.Recycle(obj);
      obj.SetActive(false);
    }
    public override void RemoveOne()
    {
      // Dequeue throws on an empty queue; the only caller shown runs this right after a Recycle.
      GameObject obj = Pool.Dequeue();
      obj.transform.SetParent(null);
      GameObject.Destroy(obj);
    }
    public override void RemoveAllPooled()
    {
      while (Pool.Count > 0)
      {
        GameObject obj = Pool.Dequeue();
        if (obj != null)
        {
          obj.transform.SetParent(null);
          GameObject.Destroy(obj);
        }
      }
    }
    public override void End()
    {
      RemoveAllPooled();

      // The prefab is destroyed only when AssetPath.IsEditor is false; Prefab is cleared either
      // way.
      if (AssetPath.IsEditor == false)
      {
        GameObject.Destroy(Prefab);
      }
      Prefab = null;
    }
    protected override void Dispose(bool disposing)
    {
      End();
      base.Dispose(disposing);
    }
    public override Queue<GameObject> Pool
    {
      get
      {
        return _pool;
      }
    }
    public override int Count
    {
      get
      {
        return base.Count;
      }
    }
    public override GameObject Prefab
    {
      get
      {
        return base.Prefab;
      }

      set
      {
        base.Prefab = value;
      }
    }
  }
}
