/*
 * Keeps one Pool of inactive objects for each prefab name. Request creates the shared holder
 * object on demand, makes a pool the first time a name is seen, and takes an object from it.
 * Return derives the pool key from the object's name by removing "(Clone)", which Unity adds on
 * Instantiate. "Spark(Clone)" goes back to the "Spark" pool, and names with no matching pool are
 * destroyed. Reused objects keep their clone name, so they can be returned again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Strafe_Pooling 
{
    static Dictionary<string, Pool> Pools = new Dictionary<string, Pool>();
    public static GameObject PoolHoldingGameObject = null;

    public static GameObject Request(GameObject go)
    {
        if (PoolHoldingGameObject == null)
        {
            PoolHoldingGameObject = new GameObject();
            PoolHoldingGameObject.transform.position = Vector3.zero;
            PoolHoldingGameObject.transform.rotation = Quaternion.identity;
            PoolHoldingGameObject.name = "PooledGameObjects";
        }
        
        string InstantiatedGOname = go.name;
        if (Pools.ContainsKey(go.name) == false)
        {
            Pool _NewPool = new Pool(go);
            Pools.Add(go.name, _NewPool);
        }
        
        return Pools[go.name].GetGO();
    }
    public static void Return(GameObject go)
    {
        string instantiatedGOname = go.name;
        
        string cloned = "(Clone)";
        // A name without "(Clone)" gives -1 here, and Substring then throws.
        int Index = instantiatedGOname.IndexOf(cloned);
        int length = cloned.Length;
        
        string DetectedGOName = instantiatedGOname.Substring(0, Index);
        string SaverKeyname = instantiatedGOname.Substring(Index + length);

        string SafestKeyname = DetectedGOName + SaverKeyname;
        
        if (Pools.ContainsKey(SafestKeyname))
        {
            Pool _PoolToReturnTo = Pools[SafestKeyname];
            _PoolToReturnTo.returnGO(go);
        } else
        {
            UnityEngine.Object.Destroy(go);
        }
    }

    public static void DescribePools()
    {
        foreach (KeyValuePair<string, Pool> KVP in Pools)
        {
            Debug.Log(KVP.Value.HowBig() + "  " + KVP.Key);
        }
    }

    public static void resetPools()
    {
        // Forgets all pools and the holder; the next Request creates a fresh holder object.
        Pools = new Dictionary<string, Pool>();
        PoolHoldingGameObject = null;
    }
}
public class Pool
{
    /// <summary>
    /// Used last-in first-out: GetGO takes the most recently returned object.
    /// </summary>
    List<GameObject> ReadyPool = new List<GameObject>();    //the queue of recycled objects
    public string TypeID;                                                    //The object type ID for this pool instance.
    GameObject Type;

    public Pool()
    {
        Debug.LogError("Don't Build a pool without a type gameobject to copy from");
    }
    public Pool(GameObject type)
    {
        Type = type;
        TypeID = Type.name;
    }

    /// <summary>
    /// The object needs a component implementing IPoolable_STRAFE, and a holder object must exist
    /// from an earlier Request. Returning the same object twice stores it twice.
    /// </summary>
    public void returnGO(GameObject go)
    {
        if (go != null)
        {
            ReadyPool.Add(go);
            go.SetActive(false);
            IPoolable_STRAFE p = go.GetComponent(typeof(IPoolable_STRAFE)) as IPoolable_STRAFE;
            p.releaseToPool();
            go.transform.parent = Strafe_Pooling.PoolHoldingGameObject.transform;

        }
        else
        {
            Debug.Log("Returning null?");
        }
    }
	
    public GameObject GetGO()
    {
        if (ReadyPool.Count > 0)
        {
            GameObject ReturnMe = ReadyPool[ReadyPool.Count - 1];
            ReadyPool.RemoveAt(ReadyPool.Count - 1);

            ReturnMe.transform.parent = null;

            IPoolable_STRAFE p = ReturnMe.GetComponent(typeof(IPoolable_STRAFE)) as IPoolable_STRAFE;
            // Activated before ReBirth runs, so the restored object is already active when it
            // resets itself. Freshly instantiated objects get no ReBirth call.
            ReturnMe.SetActive(true);
            p.ReBirth();
            return ReturnMe;
        }
        return UnityEngine.Object.Instantiate(Type) as GameObject;  // Otherwise create a new one
    }
    public int HowBig()
    {
        return (ReadyPool.Count);
    }
}
