/*
 * Spawns sliding objects from a prefab at Transform's pose, either once or every Frequency
 * seconds, optionally after a Delay. Spawned objects come from the static sPools list, which holds
 * one queue per prefab name shared by every generator. Start finds or creates the pool.
 * ExecuteAction arms the generator and runs the next action at once. GenerateSlidingObject reuses
 * an inactive pooled object or instantiates a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GeneratorSlidingObject : TriggerAction
{
    public bool Loop;
    public bool DefaultValue = true;
    public float Frequency;
    public Transform Transform;
    public GameObject Prefab;
    public float Speed;
    public int Damage;
    public bool DoNotDestroy;
    public float Delay;

    private float mTimer = 0.0f;
    private int mPoolIndex;
    private bool mStarted;

    void Start()
    {
        // Update stays off until a looping ExecuteAction enables it.
        enabled = false;

        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }

        mPoolIndex = -1;
        for (int i = 0; i < sPools.Count; ++i)
        {
            // Pools are matched by the name of their head object, and every pooled object is named
            // after its prefab. A pool never empties because each spawn enqueues its object again,
            // so Peek always has an element.
            if (sPools[i].Peek().name == Prefab.name)
            {
                mPoolIndex = i;
                break;
            }
        }
        if (mPoolIndex < 0)
        {
            // A new pool is seeded with one inactive copy, which the first spawn then reuses.
            GameObject go = GameObject.Instantiate(Prefab) as GameObject;
            go.name = Prefab.name;
            go.SetActive(false);

            var pool = new Queue<GameObject>();
            pool.Enqueue(go);

            mPoolIndex = sPools.Count;
            sPools.Add(pool);
        }
    }

    void Update()
    {
        if (Game.Get.InputDisabled || !mStarted)
            return;

        mTimer += Time.deltaTime;
        // Spawns once per Frequency seconds of accumulated time, and the timer does not advance
        // while input is disabled. With Frequency 2, a spawn happens on the first frame mTimer
        // reaches 2, and the reset in GenerateSlidingObject starts the next count.
        if (mTimer < Frequency)
            return;

        GenerateSlidingObject();
    }

    void OnDestroy()
    {
        // sPools is static, so destroying any generator empties the pools for all of them.
        sPools.Clear();
    }

    public override void ExecuteAction()
    {
        if (Triggered)
            return;

        // Only looping generators mark themselves Triggered, so a non-looping one spawns again on
        // each call.
        if (Loop)
        {
            if (Frequency <= 0.0f)
            {
                Debug.LogWarning("No frequency setting on the gameobject " + Prefab.name, this);
            }
            else
            {
                enabled = true;
            }
            Triggered = true;
        }
        else
        {
            enabled = false;
        }

        if (Delay > 0)
        {
            StartCoroutine(DelayedStart());
        }
        else
        {
            mStarted = true;
            GenerateSlidingObject();
        }

        // The next action runs right away, without waiting for the delay.
        ExecuteNextAction();
    }

    private IEnumerator DelayedStart()
    {
        yield return new WaitForSeconds(Delay);

        mStarted = true;
        GenerateSlidingObject();
        yield return null;
    }

    private void GenerateSlidingObject()
    {
        var go = (GameObject)null;
        var skipped = new List<GameObject>();
        // Active objects are still in use, so they are set aside and requeued, and the first
        // inactive one is taken.
        while (sPools[mPoolIndex].Count > 0)
        {
            go = sPools[mPoolIndex].Dequeue();
            if (go.activeSelf)
            {
                skipped.Add(go);
                go = null;
            }
            else
            {
                go.SetActive(true);
                break;
            }
        }
        for (int i = 0; i < skipped.Count; ++i)
        {
            sPools[mPoolIndex].Enqueue(skipped[i]);
        }
        if (go == null)
        {
            go = GameObject.Instantiate(Prefab) as GameObject;
            go.name = Prefab.name;
        }

        sPools[mPoolIndex].Enqueue(go);

        var newSlidingObj = go.GetComponent<SlidingObject>();
        if (!newSlidingObj)
        {
            Debug.LogError("No component SlidingObject on gameobject " + go.name, transform);
            return;
        }

        go.transform.position = Transform.position;
        go.transform.rotation = Transform.rotation;

        if (!DefaultValue)
        {
            newSlidingObj.Speed = Speed;
            newSlidingObj.Damage = Damage;
            newSlidingObj.DoNotDestroy = DoNotDestroy;
        }

        newSlidingObj.LaunchSlidingObject();

        mTimer = 0.0f;
    }

    private static List<Queue<GameObject>> sPools = new List<Queue<GameObject>>();
}
