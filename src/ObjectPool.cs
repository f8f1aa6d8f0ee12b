using System;
using System.Collections.Generic;

/// <summary>
/// Pool of dispatchers made by a factory. Popped objects are active, pushed ones inactive; the
/// pool grows when it runs dry and remembers everything it made so Dispose can destroy it all.
/// </summary>
public class ObjectPool
{
    private readonly int _initialCount;
    private readonly Func<CRObjectPoolDispatcher> _factory;
    private readonly Stack<CRObjectPoolDispatcher> _pooled = new Stack<CRObjectPoolDispatcher>();
    private readonly List<CRObjectPoolDispatcher> _created = new List<CRObjectPoolDispatcher>();

    public ObjectPool(int count, Func<CRObjectPoolDispatcher> factory)
    {
        _initialCount = count;
        _factory = factory;
    }

    /// <summary>
    /// Objects waiting in the pool.
    /// </summary>
    public int Count
    {
        get { return _pooled.Count; }
    }

    /// <summary>
    /// Makes the initial objects; stops early if the factory fails (asset missing).
    /// </summary>
    public void Allocate()
    {
        for (int i = 0; i < _initialCount; i++)
        {
            CRObjectPoolDispatcher obj = Create();
            if (obj == null)
            {
                return;
            }
            _pooled.Push(obj);
        }
    }

    /// <summary>
    /// Takes a pooled object, or makes a new one when none is left, and activates it. Null when the
    /// factory fails.
    /// </summary>
    public CRObjectPoolDispatcher PopObject()
    {
        CRObjectPoolDispatcher obj = null;
        // Objects destroyed with their parent while pooled are skipped.
        while (obj == null && _pooled.Count > 0)
        {
            obj = _pooled.Pop();
        }
        if (obj == null)
        {
            obj = Create();
        }
        if (obj != null)
        {
            obj.gameObject.SetActive(true);
        }
        return obj;
    }

    public void PushObject(CRObjectPoolDispatcher obj)
    {
        if (obj == null)
        {
            return;
        }
        obj.gameObject.SetActive(false);
        _pooled.Push(obj);
    }

    public void Dispose()
    {
        foreach (CRObjectPoolDispatcher obj in _created)
        {
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }
        _created.Clear();
        _pooled.Clear();
    }

    private CRObjectPoolDispatcher Create()
    {
        CRObjectPoolDispatcher obj = _factory();
        if (obj != null)
        {
            _created.Add(obj);
        }
        return obj;
    }
}
