/*
 * Keeps two static maps: each prefab's list of inactive copies, and each copy's prefab. Spawn
 * takes the most recently recycled copy of the prefab, or instantiates a new one and records its
 * prefab; Recycle deactivates a recorded copy and adds it to its prefab's list. Only copies made
 * through Spawn can be pooled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of a prefab: Recycle puts a copy away inactive, Spawn hands it out again before
/// making a new one.
/// </summary>
public static class ObjectPoolExtensions
{
    static Dictionary<Component, List<Component>> pools = new Dictionary<Component, List<Component>>();
    /// <summary>
    /// Entries are never removed, so a copy is recognised on every later Recycle, however often it
    /// is reused.
    /// </summary>
    static Dictionary<Component, Component> prefabOf = new Dictionary<Component, Component>();

    public static T Spawn<T>(T prefab, Transform parent) where T : Component
    {
        return Spawn(prefab, parent, Vector3.zero);
    }

    public static T Spawn<T>(T prefab, Transform parent, Vector3 localPosition) where T : Component
    {
        List<Component> pool;
        T spawned;
        if (pools.TryGetValue(prefab, out pool) && pool.Count > 0)
        {
            spawned = (T)pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            spawned.transform.parent = parent;
        }
        else
        {
            spawned = Object.Instantiate(prefab, parent);
            prefabOf[spawned] = prefab;
        }
        spawned.transform.localPosition = localPosition;
        spawned.gameObject.SetActive(true);
        return spawned;
    }

    public static void Recycle<T>(this T spawned) where T : Component
    {
        Component prefab;
        if (!prefabOf.TryGetValue(spawned, out prefab))
        {
            // A component that Spawn did not instantiate has no recorded prefab and is destroyed
            // instead of pooled.
            Object.Destroy(spawned.gameObject);
            return;
        }
        spawned.gameObject.SetActive(false);
        if (!pools.ContainsKey(prefab))
        {
            pools[prefab] = new List<Component>();
        }
        pools[prefab].Add(spawned);
    }
}
