/*
 * Keeps inactive copies of pooledObject under this object, made up to pooledAmount on Start;
 * GetPooledGameObject returns the first inactive copy, adding one when all are active. The copy
 * comes back still inactive, so the same one is returned again until the caller activates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleObjectPooler : MonoBehaviour
{
    public GameObject pooledObject;
    public int pooledAmount = 5;
    List<GameObject> pooledObjects = new List<GameObject>();

    void Start()
    {
        for (int i = pooledObjects.Count; i < pooledAmount; i++)
        {
            AddPooledObject();
        }
    }

    GameObject AddPooledObject()
    {
        GameObject obj = Instantiate(pooledObject);
        obj.transform.SetParent(transform);
        obj.SetActive(false);
        pooledObjects.Add(obj);
        return obj;
    }

    public GameObject GetPooledGameObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (!pooledObjects[i].activeSelf)
            {
                return pooledObjects[i];
            }
        }
        return AddPooledObject();
    }
}
