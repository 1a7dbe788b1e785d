using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Instances of effect prefabs, reused. An effect returns itself by deactivating its object (see
/// SelfDeActivate); one that stays attached under another object is not reused.
/// </summary>
public static class PoolSpawner
{
    private static Dictionary<GameObject, List<GameObject>> m_Pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Spawn(GameObject prefab)
    {
        List<GameObject> pool;
        if (!m_Pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            m_Pools[prefab] = pool;
        }
        // Destroyed instances (those that went with a scene) are dropped.
        pool.RemoveAll(go => go == null);
        foreach (GameObject go in pool)
        {
            if (!go.activeSelf && go.transform.parent == null)
            {
                go.SetActive(true);
                return go;
            }
        }
        GameObject inst = Object.Instantiate(prefab);
        inst.SetActive(true);
        pool.Add(inst);
        return inst;
    }
}
