/*
 * Exposes the materials assigned in the inspector as a static dictionary keyed by name; it is
 * built in Start, and GetMaterials returns null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialsHolder : MonoBehaviour
{
  public List<Material> Materials = new List<Material>();

  Dictionary<string, Material> _materials = new Dictionary<string, Material>();

  static MaterialsHolder instance = null;

  // Use this for initialization
  void Start()
  {
    foreach (Material material in Materials)
    {
      // A duplicate name makes Dictionary.Add throw, which ends Start before the instance is set.
      _materials.Add(material.name, material);
    }
    instance = this;
  }

  // Update is called once per frame
  void Update()
  {
  }

  public static Dictionary<string, Material> GetMaterials()
  {
    if (instance == null)
    {
      return null;
    }
    return instance._materials;
  }
}
