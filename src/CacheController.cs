/*
 * Pools spawned GameObjects for each source prefab so they can be reused instead of created again.
 * InstantiatePrefab either takes a pooled copy or makes a new one, and records it as active.
 * ReclaimInstance deactivates a recorded object and queues it. A coroutine then runs every 0.1
 * seconds and moves queued objects into their prefab's pool, or destroys them when that pool is
 * full. A looping one-second tween ages pooled objects and destroys any left unused for 20 ticks.
 * NoOrderArray is the unordered container behind every list here.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using CyleVia.Extensions;
using Logger = Opencoding.Console.Logger;

/// <summary>
/// Unordered list of references with a live count. Removal swaps the last item into the gap, so the
/// indices of other items can change. Slots past the count stay in the backing List and are reused
/// by later adds.
/// </summary>
public class NoOrderArray<T> where T : class
{
    protected List<T> arr_;
    protected int num_;

    public NoOrderArray()
        : this(4)
    { }
    public NoOrderArray(int capacity)
    {
        arr_ = new List<T>(capacity);
        num_ = 0;
    }
        
    public int Count
    {
        get { return num_; }
    }
        
    public T this[int index]
    {
        // Reads outside the range give null instead of throwing, and writes outside the range are
        // ignored.
        get { return (index >= 0 && index < num_) ? arr_[index] : default(T); }
        set { if (index >= 0 && index < num_) arr_[index] = value; }
    }
        
    public bool Contains(T item)
    {
        return IndexOf(item) >= 0;
    }
        
    public int IndexOf(T item)
    {
        for (int i = 0; i < num_; ++i) {
            // Because of the class constraint, == compares references, so lookup is by identity
            // and scans linearly up to the count.
            if (arr_[i] == item) {
                return i;
            }
        }

        return -1;
    }
        
    public void Clear(bool trim)
    {
        // Used slots are nulled so released objects are not kept reachable; the backing list keeps
        // its length for reuse.
        for (int i = 0; i < num_; ++i)
            arr_[i] = default(T);

        num_ = 0;
    }
        
    public void Add(T item)
    {
        // A duplicate reference is silently ignored; AddForce skips this scan.
        if (IndexOf(item) >= 0) return;

        num_++;
            
        // After the increment, num_ - 1 is the next free slot. If the backing list already has
        // that slot from earlier removals it is overwritten, otherwise the list grows.
        if (arr_.Count >= num_)
            arr_[num_ - 1] = item;
        else
            arr_.Add(item);
    }
        
    public void AddForce(T item)
    {
        num_++;
            
        if (arr_.Count >= num_) {
            arr_[num_ - 1] = item;
        } else {
            arr_.Add(item);
        }
    }
        
    public void Remove(T item)
    {
        int index = IndexOf(item);

        if (index >= 0) RemoveAtIndex(index);
    }
        
    public T RemoveAtIndex(int index)
    {
        if (index >= 0 && index < num_) {
            num_--;

            T retVal = arr_[index];
                
            // Swap-remove: with [A,B,C,D] and index 1, num_ becomes 3, D moves into slot 1 giving
            // [A,D,C], the old last slot is nulled and B is returned. When index is the last item,
            // it is copied onto itself and then cleared.
            arr_[index] = arr_[num_];
            arr_[num_] = default(T);

            return retVal;
        }

        return default(T);
    }
}
    
public class CacheController : DLSingleton<CacheController>
{
    /// <summary>
    /// Tags 1 and 3 get a pool limit of 32 for each prefab; any other tag gets 8 (see
    /// GetCacheLimit).
    /// </summary>
    public const int CACHE_TAG_TEXT = 1;
    public const int CACHE_TAG_BULLET = 2;
    public const int CACHE_TAG_GOLD_ANIM = 3;
    
    const string TAG = "CacheController";
    
    /// <summary>
    /// When false, instantiating and reclaiming fall back to plain Instantiate and Destroy with no
    /// bookkeeping.
    /// </summary>
    bool enableCache_ = true;
    /// <summary>
    /// Objects already handed back and deactivated, waiting for ReclaimLoop to move them into a
    /// pool.
    /// </summary>
    NoOrderArray<PrefabCache> reclaimPending_ = new NoOrderArray<PrefabCache>();
    bool reclaimStarted_ = false;
    /// <summary>
    /// Every object handed out by InstantiatePrefab while caching is on; ReclaimInstance only
    /// accepts objects found here.
    /// </summary>
    NoOrderArray<ActiveInstance> instances_ = new NoOrderArray<ActiveInstance>();
    /// <summary>
    /// Pools of inactive objects, keyed by the source prefab's instance ID.
    /// </summary>
    Dictionary<int, NoOrderArray<CacheEntry>> prefabCaches_ = 
        new Dictionary<int, NoOrderArray<CacheEntry>>();
    
    Tween invalidator_;

    void Start()
    {
        // The delayed call repeats forever because of SetLoops(-1). Each second, every pooled
        // entry gains one idle tick; at 20 ticks, about 20 seconds unused, it is destroyed.
        invalidator_ = DOVirtual.DelayedCall(1f, () => {
            foreach (var pair in prefabCaches_) {
                var arr = pair.Value;
                int count = arr.Count;

                for (int i = 0; i < count; ) {
                    var entry = arr[i];
                    entry.idleTimer += 1;

                    if (entry.idleTimer >= 20) {
                        Destroy(entry.gameObject);
                        // Swap-remove moves the last entry into slot i, so i is not advanced and
                        // the moved entry is checked next; count shrinks to match.
                        arr.RemoveAtIndex(i);
                        --count;
                    } else {
                        ++i;
                    }
                }
            }
        });
        
        invalidator_.SetLoops(-1);
        
    }
        
    public GameObject GetPrefab(string path)
    {
        // Resources.Load looks the path up under a Resources folder and returns null when nothing
        // matches; the prefab is not pooled here.
        return Resources.Load<GameObject>(path);
    }
        
    public void DestroyAll()
    {
        // Pending, active and pooled objects are all destroyed, then each container is replaced
        // with an empty one.
        int count = reclaimPending_.Count;

        for (int i = 0; i < count; ++i) {
            Destroy(reclaimPending_[i].instance);
        }

        if (count > 0)
            reclaimPending_ = new NoOrderArray<PrefabCache>();

        count = instances_.Count;

        for (int i = 0; i < count; ++i) {
            Destroy(instances_[i].gameObject);
        }

        if (count > 0)
            instances_ = new NoOrderArray<ActiveInstance>();

        foreach (var list in prefabCaches_.Values) {
            for (int i = 0, cnt = list.Count; i < cnt; ++i) {
                Destroy(list[i].gameObject);
            }
        }
            
        prefabCaches_ = new Dictionary<int, NoOrderArray<CacheEntry>>();
    }
        
    public GameObject InstantiatePrefab(GameObject origin, 
        Vector3 position, Quaternion rotation, 
        Transform parent, int cacheTag)
    {
        if (!enableCache_)
            return Instantiate(origin, position, rotation, parent);

        GameObject go = null;
        NoOrderArray<CacheEntry> cachedList;

        // Pools are keyed by prefab, not by tag, so copies of different prefabs never mix. Taking
        // index 0 swaps the pool's last entry into the front.
        if (prefabCaches_.TryGetValue(origin.GetInstanceID(), out cachedList)
            && cachedList.Count > 0) {
            go = cachedList[0].gameObject;
            cachedList.RemoveAtIndex(0);
            go.SetActive(true);
        }

        if (null == go) {
            // Only fresh instances get position and rotation at creation. Reused ones are
            // reparented with worldPositionStays false and then given their world position and
            // rotation explicitly.
            go = Instantiate(origin, position, rotation, parent);
        } else {
            go.transform.SetParent(parent, false);
                
            go.transform.position = position;
            go.transform.rotation = rotation;
        }

        ActiveInstance ai = new ActiveInstance();
        ai.gameObject = go;
        // The prefab's ID is recorded so a later reclaim knows which pool the object belongs to.
        ai.instanceId = origin.GetInstanceID();
        ai.cacheTag = cacheTag;
            
        instances_.Add(ai);
            
        return go;
    }
        
    public void ReclaimInstance(GameObject gameObject)
    {
        if (!enableCache_) {
            Destroy(gameObject);
            return;
        }

        // Objects not created through InstantiatePrefab are ignored: they are neither pooled nor
        // destroyed.
        var ai = GetActiveInstance(gameObject);

        if (null == ai) return;

        // An object already waiting in the queue is not queued a second time.
        for (int i = 0; i < reclaimPending_.Count; ++i) {
            if (reclaimPending_[i].instance == gameObject) return;
        }

        NoOrderArray<CacheEntry> cachedList;
        
        // A full pool is checked up front so the object is destroyed at once. ReclaimLoop checks
        // again because the pool may fill while the object waits.
        if (prefabCaches_.TryGetValue(ai.instanceId, out cachedList) 
            && cachedList.Count >= GetCacheLimit(ai.cacheTag)) {
            RemoveInstance(gameObject);
            Destroy(gameObject);
            return;
        }

        // Deactivated at once so it leaves play while it waits in the queue.
        gameObject.SetActive(false);

        PrefabCache pc = new PrefabCache();
        pc.instance = gameObject;
        reclaimPending_.Add(pc);
            
        // Only one ReclaimLoop runs at a time; it clears this flag when the queue empties.
        if (!reclaimStarted_) {
            reclaimStarted_ = true;
            StartCoroutine(ReclaimLoop());
        }
    }
    
    int GetCacheLimit(int cacheTag)
    {
        return (CACHE_TAG_TEXT == cacheTag || CACHE_TAG_GOLD_ANIM == cacheTag) ? 32 : 8;
    }
        
    void RemoveInstance(GameObject go)
    {
        int count = instances_.Count;

        for (int i = 0; i < count; ++i) {
            if (instances_[i].gameObject == go) {
                instances_.RemoveAtIndex(i);
                return;
            }
        }
    }
        
    void RemoveInstance(ActiveInstance ai)
    {
        int count = instances_.Count;

        for (int i = 0; i < count; ++i) {
            if (instances_[i] == ai) {
                instances_.RemoveAtIndex(i);
                return;
            }
        }
    }
        
    ActiveInstance GetActiveInstance(GameObject go)
    {
        int count = instances_.Count;

        for (int i = 0; i < count; ++i) {
            if (instances_[i].gameObject == go) {
                return instances_[i];
            }
        }

        return null;
    }
        
    /// <summary>
    /// Waits 0.1 seconds, then drains the whole queue in one pass. Each object is pooled under its
    /// prefab ID, creating the pool on first use, or destroyed if its pool is full or its active
    /// record is gone. Either way its active record is dropped. After each pass it waits another
    /// 0.1 seconds and repeats if new objects arrived in the meantime.
    /// </summary>
    IEnumerator ReclaimLoop()
    {
        yield return new WaitForSeconds(0.1f);

        WaitForSeconds delay = new WaitForSeconds(0.1f);

        while (reclaimPending_.Count > 0) {
            // i stays at 0 because RemoveAtIndex(i) swaps the last pending item into that slot;
            // the loop ends when the queue is empty.
            for (int i = 0; i < reclaimPending_.Count; ) {
                var cache = reclaimPending_[i];
                bool destroy = false;
                var ai = GetActiveInstance(cache.instance);
                NoOrderArray<CacheEntry> cachedList = null;

                if (null != ai) {
                    NoOrderArray<CacheEntry> arr;

                    if (prefabCaches_.TryGetValue(ai.instanceId, out arr)) {
                        if (arr.Count >= GetCacheLimit(ai.cacheTag)) {
                            destroy = true;
                        } else {
                            cachedList = arr;
                        }
                    } else {
                        cachedList = new NoOrderArray<CacheEntry>();
                        prefabCaches_.Add(ai.instanceId, cachedList);
                    }

                    RemoveInstance(ai);
                } else {
                    destroy = true;
                }
                        
                if (destroy) {
                    Destroy(cache.instance);
                } else {
                    var entry = new CacheEntry();
                    entry.gameObject = cache.instance;
                    entry.idleTimer = 0;
                    // New entries start with an idle count of zero; the invalidator in Start ages
                    // them from there.
                    cachedList.Add(entry);
                }

                reclaimPending_.RemoveAtIndex(i);
            }
                
            yield return delay;
        }

        reclaimStarted_ = false;
    }

    class PrefabCache
    {
        public GameObject instance;
        public float wait;
    }
        
    class ActiveInstance
    {
        public GameObject gameObject;
        public int instanceId;
        public int cacheTag;
    }
        
    class CacheEntry
    {
        public GameObject gameObject;
        public int idleTimer;
    }
}
