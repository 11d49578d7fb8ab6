/*
 * Instantiates prefabs described by PrefabSpawnerObject entries, then names, parents and places
 * each one. It returns each instance with its resolved name. The list overload spawns the entries
 * in input order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct PrefabSpawnerResult
{
    public string name;
    public GameObject gameObject;

    public PrefabSpawnerResult(string name, GameObject gameObject)
    {
        this.name = name;
        this.gameObject = gameObject;
    }
}

public class PrefabSpawner
{
    public static PrefabSpawnerResult Spawn(PrefabSpawnerObject spawnObject)
    {
        GameObject instance = UnityEngine.Object.Instantiate<GameObject>(spawnObject.prefab);
        Transform transform = instance.transform;
        string instanceName = spawnObject.name;
        // A null or empty name keeps the instance's default name, and that default is still
        // reported in the result.
        if (instanceName != null && instanceName != string.Empty)
        {
            instance.name = instanceName;
        }
        else
        {
            instanceName = instance.name;
        }
        if (spawnObject.parent != null)
        {
            // The parent is set before local position and scale, so those values are relative to
            // the parent.
            transform.parent = spawnObject.parent;
        }
        transform.localPosition = spawnObject.position;
        transform.localScale = spawnObject.scale;
        return new PrefabSpawnerResult(instanceName, instance);
    }

    public static List<PrefabSpawnerResult> Spawn(List<PrefabSpawnerObject> objects)
    {
        List<PrefabSpawnerResult> list = new List<PrefabSpawnerResult>(objects.Count);
        foreach (PrefabSpawnerObject spawnObject in objects)
        {
            list.Add(PrefabSpawner.Spawn(spawnObject));
        }
        return list;
    }
}
