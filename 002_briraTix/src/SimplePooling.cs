/*
 * Pools plain objects and component-bearing GameObjects, with one pool per type in a static map
 * plus GameObject pools keyed by an integer name hash. A pool creates an item only when its stack
 * is empty and subscribes to that item's OnRecycle and OnDestroyed events. An item returns itself
 * by calling Recycle, which clears its data and raises OnRecycle into the pool that made it. Plain
 * pools are made on first request, while GameObject pools must first be registered with a prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using briraTix.Dalnodex.Utilities;

public class SimplePooling : MonoBehaviourSingleton<SimplePooling> {


	[SerializeField]
	Transform PoolParent;
	#region getters
	/// <summary>
	/// Holds PoolItems&lt;T&gt; or PoolItemsGameObjs&lt;T&gt; keyed by typeof(T). The getters cast
	/// the value back, so a type registered in one form can't be fetched through the other.
	/// </summary>
	static Dictionary<System.Type, object> pools = new Dictionary<System.Type, object>();

	public static T GetPooledObj<T>(string data = null) where T : Poolable, new()
	{
		if (!pools.ContainsKey(typeof(T)))
		{
			pools.Add(typeof(T), new PoolItems<T>());
		}
		return ((PoolItems<T>)pools[typeof(T)]).GetPooledObj(data);
	}
	#endregion
	#region recycling
	/// <summary>
	/// The object goes back to whichever pool it subscribed to when it was created, because the
	/// pool's Recycle just calls p_pooled.Recycle(). T only picks, or creates, the pool that makes
	/// that call.
	/// </summary>
	public static void RecycleObj<T>(Poolable p_pooled) where T : Poolable, new()
	{
		if (!pools.ContainsKey(typeof(T)))
		{
			pools.Add(typeof(T), new PoolItems<T>());
		}
		((PoolItems<T>)pools[typeof(T)]).Recycle(p_pooled);
	}
	#endregion

	#region Pooling Gameobjects

	[SerializeField]
	List<GameObject> Prefabs;


	/// <summary>
	/// Logs an error and returns null when T has not been registered through AddPooledGameObjType.
	/// </summary>
	public static T GetPooledGameObj<T>(string data = null) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!pools.ContainsKey(typeof(T)))
		{
			Debug.LogError("Cannot get pooled Gameobjects of type [" + typeof(T) + "] without first providing a Prefab in ether the Prefabs list or through AddPooledGameObjType<T>");
			return default(T);
		}
		return ((PoolItemsGameObjs<T>)pools[typeof(T)]).GetPooledObj(data);
	}
	public static void RecycleGameObj<T>(Poolable p_pooled) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!pools.ContainsKey(typeof(T)))
		{
			Debug.LogError("Cannot pool Gameobjects without first providing a Prefab in ether the Prefabs list or through AddPooledGameObjType<T>");
		}
		((PoolItemsGameObjs<T>)pools[typeof(T)]).Recycle(p_pooled);
	}



	static Dictionary<int, object> poolsHashedNamed = new Dictionary<int, object>();
	/// <summary>
	/// Works like GetPooledGameObj but finds the pool by hashedName, so several prefabs that share
	/// one component type can have separate pools.
	/// </summary>
	public static T GetPooledNamedGameObj<T>(int hashedName, string data = null) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!poolsHashedNamed.ContainsKey(hashedName))
		{
			Debug.LogError("Cannot get pooled Gameobjects with hashed name [" + hashedName + "] without first providing a Prefab in ether the Prefabs list or through AddPooledNamedGameObjType<T>");
			return default(T);
		}
		return ((PoolItemsGameObjs<T>)poolsHashedNamed[hashedName]).GetPooledObj(data);
	}
	public static void RecycleNamedGameObj<T>(int hashedName, Poolable p_pooled) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!poolsHashedNamed.ContainsKey(hashedName))
		{
			Debug.LogError("Cannot pool Named Gameobjects without first providing a Prefab in ether the Prefabs list or through AddPooledNamedGameObjType<T>");
		}
		((PoolItemsGameObjs<T>)poolsHashedNamed[hashedName]).Recycle(p_pooled);
	}
	#endregion


	/// <summary>
	/// Set in OnApplicationQuit and never cleared here; once it is set, the destroy and finalizer
	/// hooks stay silent during shutdown.
	/// </summary>
	static bool applicationQuitting;

	public static bool ApplicationQuitting { get { return applicationQuitting; } }

	protected override void Awake()
	{
		base.Awake();

	}
	/// <summary>
	/// Reads PoolParent through Instance, so the singleton must exist. A second registration for
	/// the same T only logs a warning and keeps the first prefab.
	/// </summary>
	public static void AddPooledGameObjType<T>(GameObject prefab) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!pools.ContainsKey(typeof(T)))
		{
			pools.Add(typeof(T), new PoolItemsGameObjs<T>(prefab, Instance.PoolParent));
		}
		else
		{
			Debug.LogWarning("Multiple attempts to AddPooledGameObjType of [" + typeof(T) + "]");
		}
	}
	public static void AddPooledNamedGameObjType<T>(GameObject prefab, int hashedName) where T : MonoBehaviour, Poolable, PoolableRegisters
	{
		if (!poolsHashedNamed.ContainsKey(hashedName))
		{
			poolsHashedNamed.Add(hashedName, new PoolItemsGameObjs<T>(prefab, Instance.PoolParent));
		}
		else
		{
			Debug.LogWarning("Multiple attempts to AddPooledGameObjType of [" + typeof(T) + "]");
		}
	}

	void OnApplicationQuit()
	{
		applicationQuitting = true;
	}
}



public class PoolItems<T> where T : Poolable, new()
{
	Stack<T> pooledItems = new Stack<T>();

	int totalCount = 0;

	public T GetPooledObj(string data = null)
	{
		T p_new;
		if (pooledItems.Count > 0)
		{
			p_new = pooledItems.Pop();
		}
		else
		{
			p_new = new T();
			// Subscribing at creation binds the item to this pool for its whole life, so each
			// later Recycle on it pushes it here.
			p_new.OnRecycle += PushToStack;
			p_new.OnDestroyed += DestroyedPoolable;
			totalCount++;
		}
		// Runs on both paths, so a reused item receives the new data after ClearData has wiped the
		// old.
		p_new.AssignData(data);
		return p_new;
	}
	void DestroyedPoolable()
	{
		totalCount--;
	}
	void PushToStack(object reference)
	{
		pooledItems.Push((T)reference);
	}

	public void Recycle(object reference)
	{
		((Poolable)reference).Recycle();
	}

	public override string ToString()
	{
		return typeof(T).ToString() + " total [" + totalCount + "] pooled [" + pooledItems.Count + "]";
	}
}

public class PoolItemsGameObjs<T> where T : MonoBehaviour, Poolable, PoolableRegisters
{
	Stack<Transform> pooledItems = new Stack<Transform>();

	int totalCount = 0;
	int count = 0;
	GameObject Prefab;
	Transform PoolParent;

	public PoolItemsGameObjs(GameObject p_prefab, Transform p_poolParent)
	{
		Prefab = p_prefab;
		PoolParent = p_poolParent;
	}

	public T GetPooledObj(string data = null)
	{
		T p_new = default(T);
		if (pooledItems.Count > 0)
		{
			p_new = (pooledItems.Pop()).GetComponent<T>();
			p_new.gameObject.SetActive(true);
		}
		else
		{
			GameObject go = GameObject.Instantiate(Prefab) as GameObject;
			// count only grows, so names stay unique even after destroys: the third instance made
			// for a type Foo is named Foo_2, while totalCount drops whenever an instance is
			// destroyed.
			go.name = typeof(T).ToString() + "_" + count;
			count++;
			p_new = go.GetComponent<T>();
			p_new.OnRecycle += PushGameObjectToStack;
			p_new.OnDestroyed += DestroyedPoolableGameObject;
			totalCount++;

		}
		p_new.AssignData(data);
		return p_new;
	}
	void DestroyedPoolableGameObject()
	{
		totalCount--;
	}
	void PushGameObjectToStack(object reference)
	{
		MonoBehaviour p_mb = (MonoBehaviour)reference;
		pooledItems.Push(p_mb.transform);
		// worldPositionStays is false, so the object keeps its local position, rotation and scale
		// relative to PoolParent.
		p_mb.transform.SetParent(PoolParent, false);
		p_mb.gameObject.SetActive(false);
	}

	public void Recycle(object reference)
	{
		((Poolable)reference).Recycle();
	}

	public override string ToString()
	{
		return typeof(T).ToString() + " total [" + totalCount + "] pooled [" + pooledItems.Count + "]";
	}
}


public abstract class Poolablebase : Poolable
{
	protected string data;
	public void AssignData(string data = null)
	{
		this.data = data;
	}
	/// <summary>
	/// Clears data before raising OnRecycle, so the item already sits cleared on the stack. With no
	/// pool subscribed, it is only cleared.
	/// </summary>
	public void Recycle()
	{
		ClearData();
		if (OnRecycle != null)
		{
			OnRecycle(this);
		}
	}
	public abstract void ClearData();
	public event System.Action<object> OnRecycle;
	public event System.Action OnDestroyed;

	/// <summary>
	/// Runs when the garbage collector finalizes an item that was dropped rather than recycled.
	/// Items on a stack are still referenced and don't reach here.
	/// </summary>
	~Poolablebase()
	{
		if (SimplePooling.ApplicationQuitting)
		{
			return;
		}
		if (OnDestroyed != null)
		{
			OnDestroyed();
		}
		Debug.LogWarning(string.Format("Destroying PoolableGameObj [{0}] instead of putting it into Pooling\n[{1}]", GetType(), data));
	}
}
public abstract class PoolableMonobehaviour : MonoBehaviour, Poolable, PoolableRegisters
{
	protected string data;

	public void AssignData(string data = null)
	{
		this.data = data;
	}

	public void Recycle()
	{
		ClearData();
		if (OnRecycle != null)
		{
			OnRecycle(this);
		}
	}
	public abstract void ClearData();
	public event System.Action<object> OnRecycle;
	public event System.Action OnDestroyed;

	#region Pooling old gameobjects
	int HashedName;

	public abstract void RegisterForPooling();

	/// <summary>
	/// Hashes gameObject.name on the first call and caches the result, so later renames don't
	/// change it; 0 counts as not yet computed.
	/// </summary>
	public int GetHashedName()
	{
		if (HashedName == 0)
		{
			HashedName = gameObject.name.GetHashCode();
		}
		return HashedName;
	}
	/// <summary>
	/// Unity calls this when the GameObject is destroyed. Outside shutdown it lowers the owning
	/// pool's totalCount and logs a warning.
	/// </summary>
	void OnDestroy()
	{
		if (SimplePooling.ApplicationQuitting)
		{
			return;
		}

		if (OnDestroyed != null)
		{
			OnDestroyed();
		}
		Debug.LogWarning(string.Format("Destroying PoolableGameObj [{0}] instead of putting it into Pooling\n[{1}]", GetType(), data));
	}
	#endregion
}
