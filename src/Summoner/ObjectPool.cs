/*
 * Reuses IDisposable objects through a first-in, first-out queue. Get dequeues one, or builds a
 * new one with Activator when the queue is empty; the arguments are only used for new objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Summoner
{
  public class ObjectPool<T> where T : System.IDisposable
  {
    private const int _maxObjects = 100;
    private Queue<T> _pool = new Queue<T>();

    public T Get(params object[] parameters)
    {
      T obj;

      if (_pool.Count < 1)
      {
        obj = (T)Activator.CreateInstance(typeof(T), parameters);
        return obj;
      }
      else
      {
        obj = _pool.Dequeue();
        return obj;
      }
    }

    public void Put(T obj)
    {
      // Once 100 objects are queued, Put drops further objects without disposing them.
      if (_pool.Count < _maxObjects)
      {
        _pool.Enqueue(obj);
      }
    }

    public void Clear()
    {
      if (_pool.Count > 0)
      {
        // Works on a copy of the queue, then empties it.
        T[] arr = _pool.ToArray();
        for (int i = 0; i < arr.Length; ++i)
        {
          arr[i].Dispose();
        }
        _pool.Clear();
      }
    }
  }
}
