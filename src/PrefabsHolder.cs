/*
 * Exposes the prefabs assigned in the inspector as a static dictionary keyed by name; it is built
 * in Start, and GetPrefabs returns null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabsHolder : MonoBehaviour
{
  public List<GameObject> Prefabs = new List<GameObject>();

  Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

  static PrefabsHolder instance = null;

  // Use this for initialization
  void Start()
  {
    foreach (GameObject prefab in Prefabs)
    {
      // A duplicate name makes Dictionary.Add throw, which ends Start before the instance is set.
      _prefabs.Add(prefab.name, prefab);
    }
    instance = this;
  }

  // Update is called once per frame
  void Update()
  {
  }

  public static Dictionary<string, GameObject> GetPrefabs()
  {
    if (instance == null)
    {
      return null;
    }
    return instance._prefabs;
  }
}
