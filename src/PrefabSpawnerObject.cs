using System;
using UnityEngine;

// What PrefabSpawner makes: a prefab, the name and parent of the copy, and its local position and scale.
[Serializable]
public class PrefabSpawnerObject
{
	public GameObject prefab;
	public string name;
	public Transform parent;
	public Vector3 position = Vector3.zero;
	public Vector3 scale = Vector3.one;
}
