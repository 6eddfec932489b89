/*
 * A generic pool base that holds a queue and a prefab behind virtual members. Init must run before
 * Pool is touched, because it creates the queue. Recycle, RemoveOne and RemoveAllPooled go through
 * the virtual Pool property, so they act on whatever queue a subclass returns from it. Dispose
 * with disposing true runs End once, and later calls return at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
  public class PoolBase<T> : System.IDisposable
  {
    Queue<T> _pool;
    T _prefab;

    public virtual void Init(T prefab)
    {
      _pool = new Queue<T>();
      _prefab = prefab;
    }
    public virtual T Instantiate(bool poolOnly)
    {
      return default(T);
    }
    public virtual void Recycle(T obj)
    {
      Pool.Enqueue(obj);
    }
    public virtual void RemoveOne()
    {
      // Dequeue throws on an empty queue.
      Pool.Dequeue();
    }
    public virtual void RemoveAllPooled()
    {
      while (Pool.Count > 0)
      {
        Pool.Dequeue();
      }
      // Forces a garbage collection every time, even when the queue was already empty.
      GC.Collect();
    }
    public virtual void End()
    {
      RemoveAllPooled();
    }

    public virtual Queue<T> Pool
    {
      get
      {
        return _pool;
      }
    }
    public virtual int Count
    {
      get
      {
        return Pool.Count;
      }
    }
    public virtual T Prefab
    {
      get
      {
        return _prefab;
      }

      set
      {
        _prefab = value;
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
      if (disposed)
      {
        return;
      }

      if (disposing)
      {
        End();
      }

      disposed = true;
    }
  }
}
