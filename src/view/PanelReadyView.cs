/*
 * Shows a signpost pointing at another entity, using one static object shared by every instance,
 * so each reset reuses and rebinds the same signpost. Reset creates it on first use, makes it
 * visible and sets its icon, while release only hides it.
 */
using UnityEngine;
using logic;
using misc;

namespace view {
public class PanelReadyView : EquipmentView {
    private static GameObject _panelReady = null;
    private static RectTransform _messageBubble = null;
    private static SpriteRenderer _targetSprite = null;

    public override void reset(ViewParent viewParent, Equipment body, Platform platform) {
        base.reset(viewParent, body, platform);

        _spriteFile = string.Empty;
        loadGameObject();
        base.reset(_panelReady);
        _viewParent = viewParent;

        _obj.SetActive(true);

        setup();
    }

    public override void release() {
        _obj.SetActive(false);
    }

    private void setup()
    {
        // A body that is not a PanelReady returns early, leaving whatever icon the shared signpost
        // showed before.
        logic.PanelReady panel = _body as logic.PanelReady;
        if (panel == null)
        {
            return;
        }

        string type = panel.TargetType;
        string name = panel.TargetName;

        Sprite targetIconSprite = ViewHelper.getEntityIcon(type, name, true);
        _targetSprite.sprite = targetIconSprite;
    }

    private void loadGameObject() {
        if (_panelReady != null) {
            return;
        }
        _panelReady = GameObject.Instantiate(PrefabsHolder.GetPrefabs()["Signpost"]);

        // Cached so setup can swap the icon without searching the hierarchy on each reset.
        _targetSprite = _panelReady.transform.Find("Back/Target").GetComponent<SpriteRenderer>();

        _panelReady.SetActive(false);
        _panelReady.transform.SetParent(GameObject.Find("/Entities").transform);
    }
}

} // end namespace
