/*
 * Pools particle effect instances, one queue per FxPools entry keyed by its list index, and an FX
 * value maps to that index plus one. Awake keeps the first instance as the singleton, destroys
 * duplicates, and fills each pool with InitialPoolSize inactive copies. Every Play variant takes
 * an instance from GetFxInstance, places it and activates it. An instance that DisableFxOnEnd
 * deactivates counts as free again, and ClearPools trims the pools back toward their initial size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FxPool
{
    // === PUBLIC MEMBERS ===
    public GameObject  Prefab;
    public int         InitialPoolSize;
    public int         MaxPoolSize;
}

public class FxManager : MonoBehaviour
{
    // === PUBLIC MEMBERS ===
    public static Vector3 OFFSET_HIGHLIGHT_TILES = new Vector3(0.0f, 0.02f, 0.0f);

    // === PRIVATE MEMBERS ===
    private static FxManager                                    mInstance;

    private Dictionary<int, Queue<GameObject>>                  mPools = new Dictionary<int, Queue<GameObject>>();

    // === MEMBERS MARKED ===
    public List<FxPool> FxPools;

    public static FxManager Get
    {
        get { return mInstance; }
    }

    void Awake()
    {
        if (mInstance != null && mInstance != this ) 
        {
            Debug.Log("FxManager - we were instantiating a second copy of TextManager, so destroying this instance");

            // DestroyImmediate removes the duplicate before it can build its own pools or replace
            // the singleton.
            DestroyImmediate(gameObject, true);
		    return;
        }
        mInstance = this;

        CreatePools();
    }

    public GameObject PlayFollowing(FX fx, Transform target, Vector3 offset = default( Vector3 ) )
    {
        // Because of the minus one, FX value 1 uses FxPools[0]. A value of 0 gives index -1, which
        // is not a key, so the dictionary lookup throws.
        GameObject instance = GetFxInstance((int) fx - 1 );

        // The effect is parented to the target so it follows it, and offset is in the target's
        // local space.
        instance.transform.parent           = target;
        instance.transform.localPosition    = offset;
        instance.transform.localRotation    = Quaternion.identity;
        instance.transform.localScale       = Vector3.one;

        instance.SetActive(true);

        return instance;
    }

    /**
     *  Quaternion.Euler()
     */
    public GameObject Play(FX fx, Vector3 position, Quaternion rotation)
    {
        GameObject instance = GetFxInstance((int)fx - 1);

        // Position and rotation are local to the FxManager, so they match world values only when
        // the manager sits at the origin without rotation.
        instance.transform.parent = transform;
        instance.transform.localPosition = position;
        instance.transform.localRotation = rotation;
        instance.transform.localScale = Vector3.one;

        instance.SetActive(true);

        return instance;
    }

    public GameObject Play(FX fx, Vector3 position )
    {
        GameObject instance = GetFxInstance((int)fx - 1);

        instance.transform.parent = transform;
        instance.transform.localPosition = position;
        // This overload leaves rotation alone, so a reused instance keeps whatever rotation it
        // last had.
        instance.transform.localScale = Vector3.one;

        instance.SetActive(true);

        return instance;
    }

    public GameObject PlayUI(FX fx, Transform target )
    {
        GameObject instance = GetFxInstance((int) fx - 1 );

        // Parenting to the target and then back to the manager places the effect at the target
        // once without following it, because the parent setter keeps the world pose. The effect
        // also takes the target's layer, so it shares the target's camera culling.
        instance.transform.parent           = target;
        instance.transform.localPosition    = Vector3.zero;
        instance.transform.localRotation    = Quaternion.identity;
        instance.transform.localScale       = Vector3.one;
        instance.layer                      = target.gameObject.layer;

        instance.transform.parent           = transform;
        instance.SetActive(true);

        Renderer renderer                   = instance.GetComponent<Renderer>();
        // The root renderer and each particle renderer go to order 2 on the foreground sorting
        // layer. GetComponentsInChildren also returns the root's own system.
        renderer.sortingLayerName           = "foreground";
        renderer.sortingOrder               = 2;

        var psList                          = instance.GetComponentsInChildren<ParticleSystem>();
        foreach ( var ps in psList )
        {
            ps.gameObject.layer             = target.gameObject.layer;
            renderer                        = ps.GetComponent<Renderer>();
            renderer.sortingLayerName       = "foreground";
            renderer.sortingOrder           = 2;
        }

        return instance;
    }

    public void ClearPools()
    {
        // Trims each queue from its front down to InitialPoolSize, whether or not those instances
        // are active.
        for ( int index = 0; index < FxPools.Count; ++index )
        {
            var pool    = mPools[ index ];
            while ( pool.Count > FxPools[ index ].InitialPoolSize )
            {
                Destroy( pool.Dequeue() );
            }
        }
    }

    /// <summary>
    /// Scans the queue for the first inactive instance, setting aside active ones and dropping
    /// destroyed ones. When none is free, it makes a new copy while fewer than MaxPoolSize are
    /// active, or else it recycles the oldest active one. The set-aside instances and then the
    /// chosen one are enqueued again, so the returned instance is reached last on the next scan.
    /// </summary>
    private GameObject GetFxInstance(int index)
    {
        Queue<GameObject>   pool        = mPools[index];
        GameObject          instance    = null;

        Queue<GameObject>   active      = new Queue<GameObject>();

        while ( pool.Count > 0 )
        {
            instance = pool.Dequeue();
            // Destroyed objects compare equal to null in Unity, and they are dropped here instead
            // of being enqueued again.
            if ( instance == null )
            {
                Debug.LogWarning( "fx instance == null, index: " + index );
                continue;
            }

            if ( instance.activeSelf )
            {
                active.Enqueue( instance );
                instance    = null;
                continue;
            }

            // Children are switched back on because a child's own DisableFxOnEnd may have turned
            // it off when its particles ended.
            foreach ( Transform t in instance.transform )
            {
                t.gameObject.SetActive( true );
            }
            break;
        }

        if (instance == null)
        {
            // For example, with MaxPoolSize 3 and three effects still playing, no new copy is
            // made, and the earliest-queued active one is restarted instead.
            if ( active.Count < FxPools[ index ].MaxPoolSize )
            {
                instance = CreateFx( index );
            }
            else
            {
                instance    = active.Dequeue();
                foreach ( Transform t in instance.transform )
                {
                    t.gameObject.SetActive( true );
                }
                // Deactivating here lets the caller's SetActive(true) fire OnEnable again, which
                // restarts the effect and its end check.
                instance.SetActive(false);
            }
        }

        while ( active.Count > 0 )
        {
            pool.Enqueue( active.Dequeue() );
        }

        // The chosen instance goes to the back of the queue, behind every other entry.
        pool.Enqueue( instance );

        return instance;
    }

    private GameObject CreateFx(int index)
    {
        GameObject go   = (GameObject)Instantiate( FxPools[index].Prefab );
        go.transform.parent = transform;

        return go;
    }

    private void CreatePools()
    {
        for (int n = 0; n < FxPools.Count; ++n)
        {
            Queue<GameObject> pool = new Queue<GameObject>();
            mPools.Add(n, pool);

            for ( int i = 0; i < FxPools[n].InitialPoolSize; ++i )
            {
                var go = CreateFx(n);
                go.SetActive(false);
                pool.Enqueue(go);
            }
        }
    }
}
