/*
 * Keeps one pool per asset path in a lazily created static instance. CreateObjectPool builds a
 * pool whose factory instantiates the loaded asset and attaches a CRObjectPoolDispatcher bound to
 * that pool. PopObject creates a pool on first use, and PushObject returns objects through the
 * dispatcher. Any scene unload disposes every pool and drops the instance, so the next call starts
 * with an empty container.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CRObjectPoolManager
{
	public enum LogType
	{
		None,
		Verbose,
		ErrorOnly,
	}

	public const int DefaultObjectCount = 2;

	static CRObjectPoolManager _instance = null;

	public Dictionary<string, ObjectPool> objPoolContainer;	

	static CRObjectPoolManager Instance
	{
		get
		{
			if(_instance == null)
			{				
				_instance = new CRObjectPoolManager();				
				_instance.objPoolContainer = new Dictionary<string, ObjectPool>();
				
				// Subscribed once per instance; OnDestroy removes it before clearing _instance.
				SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
			}

			return _instance;
		}
	}

    /// <summary>
    /// Runs on every scene unload, whichever scene the pools were made in, so all pools are
    /// disposed each time.
    /// </summary>
    private static void SceneManager_sceneUnloaded(Scene arg0)
    {
        if (_instance == null)
            return;

        _instance.OnDestroy();
    }

    public static ObjectPool CreateObjectPool(int objectCount, string path, Transform parent = null)
	{
		if(Instance.objPoolContainer.ContainsKey(path))
		{
			Log("pool " + path + " is aleady exist.");

			return Instance.objPoolContainer[path];
		}

		// The factory reads the pool back from the dictionary by path, so Allocate runs only after
		// Add has stored it; before that the lookup would throw.
		Instance.objPoolContainer.Add(path, new ObjectPool(objectCount, () =>
		{
			GameObject poolObject = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<GameObject>(path);

            // A null result from the loader makes the factory return null instead of a dispatcher.
            if (poolObject == null)
            {
                LogError(path + " is null.");
                return null;
            }

			poolObject = GameObject.Instantiate(poolObject);
			poolObject.transform.SetParent(parent);

			CRObjectPoolDispatcher comp = poolObject.AddComponent<CRObjectPoolDispatcher>();

			comp.Create(Instance.objPoolContainer[path]);

			return comp;
		}));

		Instance.objPoolContainer[path].Allocate();
		
		Log(string.Format("Pool {0} creation complete.", path));

		return Instance.objPoolContainer[path];
	}

	public static CRObjectPoolDispatcher PopObject(string path)
	{
		ObjectPool pool = null;
		Instance.objPoolContainer.TryGetValue(path, out pool);

		if (pool == null)
		{
			// 없으면 생성
            pool = CreateObjectPool(DefaultObjectCount, path);
        }

        // 생성했는데 안된 경우도 null이 리턴됨.

		return pool.PopObject();
	}

	public static void PushObject(CRObjectPoolDispatcher obj, float delay = 0)
	{
        obj.Dispose(delay);        
    }

	//풀 생성했는지 남은 개체수 체크용
	public static int GetPooledObjectCount(string path)
	{
		ObjectPool pool = null;
		Instance.objPoolContainer.TryGetValue(path, out pool);

		if(pool != null)
		{
			return pool.Count;
		}

		return 0;
	}

	//오브젝트 풀 제거
	public static void DisposePool(string path)
	{
		ObjectPool pool = null;
		Instance.objPoolContainer.TryGetValue(path, out pool);

		if (pool == null)
			return;
				
		pool.Dispose();

		Instance.objPoolContainer.Remove(path);
	}

	public static void Log(object message)
	{
		// Log prints only in Verbose mode, while LogError prints in both Verbose and ErrorOnly.
		if (LogMode != LogType.Verbose)
			return;

		OMTUtility.Log("[ CRObjectPoolManager : " + Time.time + " ] " + message);
	}

	public static void LogError(object message)
	{
		if (LogMode == LogType.None)
			return;

		OMTUtility.Log("[ CRObjectPoolManager : " + Time.time + " ] " + message);
	}

	private static LogType LogMode = LogType.ErrorOnly;
	
	/// <summary>
	/// Not a Unity message: the class is not a MonoBehaviour, so this runs only from the
	/// sceneUnloaded handler.
	/// </summary>
	void OnDestroy()
	{
		foreach(ObjectPool pool in objPoolContainer.Values)
		{
			pool.Dispose();
		}

		SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;

		_instance = null;
	}
}
