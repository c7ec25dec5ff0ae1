/*
 * Gathers sprites from several inspector lists into one static dictionary, keying each sprite by a
 * folder-like prefix for its list plus its name. It is built in Start, and GetSprites returns null
 * until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritesHolder : MonoBehaviour
{
  [Header("interfacedata")]
  public List<Sprite> interfacedataRoot = new List<Sprite>();

  [Header("stagedata")]
  public List<Sprite> stagedataRoot = new List<Sprite>();
  public List<Sprite> stagedataLanes = new List<Sprite>();
  public List<Sprite> stagedataWalls = new List<Sprite>();
  public List<Sprite> stagedataEntities = new List<Sprite>();
  public List<Sprite> stagedataItems = new List<Sprite>();
  public List<Sprite> stagedataEquipments = new List<Sprite>();

  [Header("backgrounddata")]
  public List<Sprite> backgrounddataRoot = new List<Sprite>();

  /// <summary>
  /// Keys look like "stagedata/lanes/" plus the sprite name, so the same name can appear under
  /// different prefixes.
  /// </summary>
  Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

  static SpritesHolder instance = null;

  // Use this for initialization
  void Start()
  {
    // A duplicate key within one prefix makes Add throw, which ends Start before the instance is
    // set and leaves GetSprites returning null.
    foreach (Sprite sprite in interfacedataRoot)
    {
      Sprites.Add("interfacedata/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataRoot)
    {
      Sprites.Add("stagedata/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataLanes)
    {
      Sprites.Add("stagedata/lanes/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataWalls)
    {
      Sprites.Add("stagedata/walls/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataEntities)
    {
      Sprites.Add("stagedata/entities/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataItems)
    {
      Sprites.Add("stagedata/items/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in stagedataEquipments)
    {
      Sprites.Add("stagedata/equipments/" + sprite.name, sprite);
    }
    foreach (Sprite sprite in backgrounddataRoot)
    {
      Sprites.Add("backgrounddata/" + sprite.name, sprite);
    }
    instance = this;
  }

  // Update is called once per frame
  void Update()
  {
  }

  public static Dictionary<string, Sprite> GetSprites()
  {
    if (instance == null)
    {
      return null;
    }
    return instance.Sprites;
  }
}
