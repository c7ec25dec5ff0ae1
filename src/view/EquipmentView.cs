/*
 * Builds views for Equipment bodies. Create chooses a view class by the body's Name, falling back
 * to NormalEquipmentView, and then calls the three-argument reset, which only records the body and
 * platform. The shadow and animation hooks read that body and the EntityView fields _obj and
 * _viewParent, so those must be set before the hooks run.
 */
using UnityEngine;
using logic;

namespace view
{
    public class EquipmentView : EntityView
    {
        protected Equipment _body;
        protected Platform  _platform;

        public static EquipmentView Create(ViewParent viewParent, Equipment body, Platform platform)
        {
            string name = body.Name;
            EquipmentView ret = null;
            // Names are matched exactly, so any other name, including a case variant, gets
            // NormalEquipmentView.
            switch (name)
            {
                case "HeartTree":
                    ret = new HeartTreeView();
                break;
                case "VillageChest":
                    ret = new VillageChestView();
                break;
                case "PortalGate":
                    ret = new PortalGateView();
                break;
                case "PanelReady":
                    ret = new PanelReadyView();
                break;
                case "HelpSignpost":
                    ret = new HelpSignpostView();
                break;
                default:
                    ret = new NormalEquipmentView();
                    break;
            }

            ret.reset(viewParent, body, platform);
            return ret;
        }

        public virtual void reset(ViewParent viewParent, Equipment body, Platform platform)
        {
            _body = body;
            _platform = platform;
        }
        
        protected override void setShadow()
        {
            // Does nothing unless the GameObject has a second child. Otherwise the shadow goes
            // Radius below the centre, for example (0, -0.5, 0.1) for Radius 0.5, and shows only
            // when the body's Shadow is true.
            if (_obj.transform.childCount < 2)
            {
                return;
            }
            Transform child1                = _obj.transform.GetChild(1);
            SpriteRenderer spr              = child1.gameObject.GetComponent<SpriteRenderer>();
            child1.localPosition            = new Vector3(0, -_body.Radius + 0f, 0.1f);
            spr.sprite                      = SpritesPool.loadSprite("stagedata/entities/shadow-ETC");
            spr.enabled                     = _body.Shadow;
        }
        
        protected override void setAnimation()
        {
            Animator anim = _obj.GetComponent<Animator>();
            RuntimeAnimatorController ctrl;

            // The controller is looked up by the body's Name, and a missing name leaves none,
            // which disables the animator. The animator also stays disabled while the parent is
            // paused, so a view created during a pause starts still.
            if (AnimatorsHolder.GetRuntimeAnimatorControllers().TryGetValue(_body.Name, out ctrl))
            {
                anim.runtimeAnimatorController = ctrl;
            }
            else
            {
                anim.runtimeAnimatorController = null;
            }

            if (anim.runtimeAnimatorController != null && _viewParent.IsPaused == false)
            {
                anim.enabled = true;
                anim.speed   = 1f;
            }
            else
            {
                anim.enabled = false;
            }
        }
    }
}
