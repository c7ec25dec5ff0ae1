/*
 * Views ordinary equipment by taking a scene object from a pool shared by every instance and
 * binding it to the view parent, while release hides the object and returns it to that pool.
 */
using UnityEngine;
using logic;
using misc;

namespace view {
public class NormalEquipmentView : EquipmentView {
    private static ObjectPool<GameObject> _gameObjectPool = null;

    public override void reset(ViewParent viewParent, Equipment body, Platform platform) {
        base.reset(viewParent, body, platform);

        _spriteFile = "stagedata/equipments/" + body.Name;
        // The pool is built lazily on the first reset, so every later reset reuses it.
        loadGameObjects();

        GameObject obj = _gameObjectPool.getObject();
        base.reset(obj, viewParent);
    }

    public override void release() {
        _obj.SetActive(false);
        _gameObjectPool.releaseObject(obj);
    }

    private void loadGameObjects() {
        if (_gameObjectPool != null) {
            return;
        }
        _gameObjectPool = new ObjectPool<GameObject>(() => {
            GameObject obj = GameObject.Instantiate(PrefabsHolder.GetPrefabs()["BasicEntity"]);
            obj.name = "Equipment";
            obj.SetActive(false);
            obj.transform.SetParent(GameObject.Find("/Entities").transform);
            return obj;
        });

        // Asks the pool to pre-create ten hidden objects under "/Entities".
        _gameObjectPool.reserve(10);
    }
}

} // end namespace
