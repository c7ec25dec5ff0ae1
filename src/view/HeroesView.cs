/*
 * Shows the basic group's heroes (the player's hero and its rivals) and the pet on the scene's
 * /Entities/Hero, /Entities/OtherHero and /Entities/Pet objects, placed from the camera's render
 * state as GroupView places bodies. Each object's Animator gets the controller the select-stage
 * screen uses for that hero. A hero's acts go to its Animator, its shouts to its voice and its
 * chat to the bubble over it, and it blinks while it is invincible; the player's hero also plays
 * the sounds of its acts and of the stage's hero incidents.
 */
using System.Collections.Generic;
using UnityEngine;
using logic;
using phys;
using Text = UnityEngine.UI.Text;
using Transform = UnityEngine.Transform;

namespace view
{
    public class HeroesView : View
    {
        /// <summary>
        /// Pet controllers, picked by the player's hero type, so the pet matches the hero the
        /// player chose.
        /// </summary>
        private static readonly string[] PetNames = { "Pet-Chick", "Pet-DiaSword", "Pet-GrayCat", "Pet-FatChicken", "Pet-FlowerPot" };
        /// <summary>
        /// One generator shared by all heroes, used to choose among a shout's voices.
        /// </summary>
        private static readonly System.Random VoiceRandom = new System.Random();
        /// <summary>
        /// Half of one blink period, in seconds.
        /// </summary>
        private const float BlinkSec = 0.1f;

        private Stage _stage;
        private List<HeroView> _heroViews = new List<HeroView>();

        public HeroesView(ViewParent parent, Stage stage)
            : base(parent, stage)
        {
            _stage = stage;
            // Heroes and the pet are taken once, from the basic group's bodies present when this
            // view is built.
            foreach (Body body in stage.getGroup(GID.basic).Bodies.Values)
            {
                if (body is BaseHero || body is Pet)
                {
                    // Each view gets the player's hero type; only the pet's controller uses it.
                    _heroViews.Add(new HeroView(body, stage.Hero.heroType));
                }
            }

            // The stage's hero incidents are registered once, here, and only play sounds.
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.PUSHBYMONSTER, a => play(SoundManager.Instance().soundPushByMonster));
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.HITBYOBSTACLE, onHitByObstacle);
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.BURN, a => play(SoundManager.Instance().soundBurning));
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.OVERTHEBOTTOMMARGIN, a => play(SoundManager.Instance().soundOverTheBottomMargin));
            stage.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.HEROLAND, a => play(SoundManager.Instance().soundJumpDownShort));
        }

        public override void viewUpdate(float dt)
        {
            foreach (HeroView heroView in _heroViews)
            {
                // Each view's place is read by its body id from the render state of the basic
                // group.
                var place = _stage.Camera.StateForRender.getTransformById(GID.basic, heroView.BodyId);
                var tr = heroView.obj.transform;
                tr.position = place.position;
                tr.rotation = place.rotation;
                tr.localScale = place.scale;
                heroView.viewUpdate(dt);
            }
        }

        public override void releaseGameObjects()
        {
            foreach (HeroView heroView in _heroViews)
            {
                heroView.release();
            }
            _heroViews.Clear();
        }

        // Attribute 1 is a banana peel; a poop (2) plays its own sound in ObstacleView.
        private void onHitByObstacle(int attribute)
        {
            // 0 is a trap; any value other than 0 and 1 plays nothing here.
            if (attribute == 0) play(SoundManager.Instance().soundHitByTrap);
            else if (attribute == 1) play(SoundManager.Instance().soundHitByBanana);
        }

        private static void play(SoundManager.SoundType sound)
        {
            SoundManager.Instance().play(sound);
        }

        /// <summary>
        /// One scene object for one hero or for the pet, found by name rather than made.
        /// </summary>
        private class HeroView : GroupItemView
        {
            private Body _body;
            private BaseHero _hero;
            private Animator _animator;
            private Transform _chat;
            private HeroBehaviour _blinker;
            private BaseHero.HeroState _heroState;

            public HeroView(Body body, BaseHero.HeroType playerType)
            {
                _body = body;
                _hero = body as BaseHero;
                // The player's Hero uses "Hero" and the Pet uses "Pet"; every other hero uses the
                // one "/Entities/OtherHero" object.
                string name = body is Hero ? "Hero" : body is Pet ? "Pet" : "OtherHero";
                reset(GameObject.Find("/Entities/" + name));
                // The object is switched on here and switched off again in release.
                _obj.SetActive(true);

                _animator = _obj.GetComponent<Animator>();
                // A hero's key is "Hero-" plus its type; the pet's key comes from PetNames, so a
                // player type of 2 gives "Pet-GrayCat".
                _animator.runtimeAnimatorController = AnimatorsHolder.GetRuntimeAnimatorControllers()[
                    _hero != null ? "Hero-" + _hero.heroType : PetNames[(int)playerType]];
                // The pet stops here, with no chat, blinking or hero callbacks; viewUpdate returns
                // early for it too.
                if (_hero == null) return;

                _chat = _obj.transform.Find("Chat");
                _chat.gameObject.SetActive(false);
                _blinker = _obj.GetComponent<HeroBehaviour>();
                // The starting state is recorded so that viewUpdate reacts only to later changes.
                _heroState = _hero.CurrentHeroState;
                _hero.pushFuncActed(onActed);
                _hero.setFuncShout(onShout);
                _hero.setFuncChat(onChat);
            }

            public BodyId BodyId
            {
                get { return _body.BodyId; }
            }

            public override void viewUpdate(float dt)
            {
                if (_hero == null) return;
                // Animation speed follows the hero every frame, even when its state is unchanged.
                _animator.speed = _hero.getAnimationSpeedRate();

                if (_hero.CurrentHeroState == _heroState) return;
                _heroState = _hero.CurrentHeroState;
                if (_heroState == BaseHero.HeroState.INVINCIBLE)
                {
                    // The count is the invincible time divided by 2 * BlinkSec, truncated; 1.5 s
                    // would give 1.5 / 0.2 = 7.5, so 7.
                    _blinker.Blink((int)(Common.heroInvincibleSec / (BlinkSec * 2f)), BlinkSec, BlinkSec);
                }
                else
                {
                    _blinker.StopBlink();
                }
            }

            public override void release()
            {
                // _blinker is null for the pet.
                if (_blinker != null) _blinker.StopBlink();
                _obj.SetActive(false);
                base.release();
            }

            private void onActed(BaseHero.ActState act)
            {
                // The Animator gets the "act" trigger with the act's number in "state".
                _animator.SetTrigger("act");
                _animator.SetInteger("state", (int)act);
                // Only the player's hero plays act sounds; acts not listed below play nothing.
                if (!(_hero is Hero)) return;

                switch (act)
                {
                    case BaseHero.ActState.JUMP_UP: play(SoundManager.Instance().soundJumpUp); break;
                    case BaseHero.ActState.JUMP_DOWN: play(SoundManager.Instance().soundJumpDown); break;
                    case BaseHero.ActState.FALL_DOWN: play(SoundManager.Instance().soundFallDown); break;
                    case BaseHero.ActState.DEAD: play(SoundManager.Instance().soundGameOver); break;
                }
            }

            // Heroes without recorded voices (TK, PH) stay silent.
            private void onShout(BaseHero.HeroShout shout)
            {
                // The voice lists are picked by hero type, then by shout, and one voice is chosen
                // at random.
                List<SoundManager.SoundType> voices = SoundManager.Instance().soundHeroShout[(int)_hero.heroType][(int)shout];
                if (voices.Count > 0) play(voices[VoiceRandom.Next(voices.Count)]);
            }

            // An empty text hides the bubble; a width above 0 sizes it.
            private void onChat(string text, float width)
            {
                // The text is set even while hidden.
                _chat.gameObject.SetActive(!string.IsNullOrEmpty(text));
                _chat.Find("Text").GetComponent<Text>().text = text;
                if (width > 0)
                {
                    RectTransform rt = _chat.GetComponent<RectTransform>();
                    // Only the width changes; the bubble keeps its height.
                    rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
                }
            }
        }
    }
}
