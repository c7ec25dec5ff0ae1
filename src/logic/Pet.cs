/*
 * Moves the pet each step toward a point offset from the hero and relays attack commands to its
 * weapon holder. The offset depends on context. In the village it flips with the hero's walking
 * direction. On a stage it is the hero-specific prepared offset while the current weapon is ready
 * and prepared, the hero-specific running offset while the hero runs, and the waiting offset
 * otherwise. update eases the position with SmoothDamp, using tighter damping when a weapon is
 * prepared, adds a small bob, sets facing in the village and then updates the current weapon. A
 * successful attack raises a one-shot trigger that the first read of AttackTrigger consumes.
 */
using phys;
using System;
using UnityEngine;

namespace logic
{
    /// <summary>
    /// 펫 로직 모델 클래스
    /// </summary>
    public class Pet : Entity
    {
        /// <summary>
        /// Damping times for SmoothDamp; the much shorter prepared value makes the pet close in on
        /// its battle position quickly.
        /// </summary>
        static readonly float normalDampTime = 0.2f;
        static readonly float preparedDampTime = 0.04f;

        /// <summary>
        /// The village offsets mirror each other in x, so the pet stays behind the hero whichever
        /// way it walks.
        /// </summary>
        static readonly Vector2 villageDisplacementRight = new Vector2(-0.4f, 0.9f);	// 타운
        static readonly Vector2 villageDisplacementLeft = new Vector2(0.4f, 0.9f);      // 타운

        static readonly Vector2 stageDisplacementWaiting = new Vector2(-0.6f, 0.9f);    // 달리기 없이
        static readonly Vector2 stageDisplacementRunning = new Vector2(0f, 0.9f);       // 달리기
        static readonly Vector2 stageDisplacementRunning_ForDiaSword = new Vector2(0.2f, 0.9f);       // 달리기 for DiaSword
        static readonly Vector2 stageDisplacementRunning_ForGrayCat = new Vector2(0.2f, 0.9f);       // 달리기 for GrayCat
        static readonly Vector2 stageDisplacementRunning_ForFatChicken = new Vector2(0.3f, 0.9f);       // 달리기 for FatChicken
        static readonly Vector2 stageDisplacementRunning_ForFlowerPot = new Vector2(0.2f, 0.9f);       // 달리기 for FlowerPot

        static readonly Vector2 stageDisplacementPrepared = new Vector2(1.3f, 0f);      // 전투준비
        static readonly Vector2 stageDisplacementPrepared_ForDiaSword = new Vector2(1.4f, 0.2f);      // 전투준비 for DiaSword
        static readonly Vector2 stageDisplacementPrepared_ForGrayCat = new Vector2(0.6f, 0.3f);      // 전투준비 for GrayCat
        static readonly Vector2 stageDisplacementPrepared_ForFatChicken = new Vector2(0.8f, 0.3f);      // 전투준비 for FatChicken
        static readonly Vector2 stageDisplacementPrepared_ForFlowerPot = new Vector2(0.6f, 0.2f);      // 전투준비 for FlowerPot

        /// <summary>
        /// Target offset for the current step; setupDisplacement rewrites it before every movement
        /// step except the reset step.
        /// </summary>
        Vector2 _displacementFromHero;
        /// <summary>
        /// Both are chosen once from the hero type; the generic prepared and running values apply
        /// to any hero type the switch does not match.
        /// </summary>
        Vector2 _preparedDisplacementFromHero;
        Vector2 _runningDisplacementFromHero;
        /// <summary>
        /// SmoothDamp velocity carried between steps, one component per axis.
        /// </summary>
        Vector2 _vel;

        bool _isVillage;
        bool _attackTrigger;
        WeaponHolder _weaponHolder;

		public Pet(Platform platform)
        {
            reset(platform, ID.pet, Common.heroRadius);
            setPosZ(ZOrder.pet);
            this._weaponHolder = new WeaponHolder(platform);
            this._attackTrigger = false;
            this.IsLeft = false;

            // The platform type decides village or stage behaviour for this pet's whole life.
            _isVillage = this._platform is Village;
            if (_isVillage)
            {
                _displacementFromHero = villageDisplacementRight;
            }
            else
            {
                _displacementFromHero = stageDisplacementWaiting;
            }
            _preparedDisplacementFromHero = stageDisplacementPrepared;
            _runningDisplacementFromHero = stageDisplacementRunning;

            //  _preparedDisplacementFromHero와 _runningDisplacementFromHero는 Hero에 따라 다르다.
            switch(_platform.Hero.heroType)
            {
                case BaseHero.HeroType.SG:
                    _preparedDisplacementFromHero = stageDisplacementPrepared_ForGrayCat;
                    _runningDisplacementFromHero = stageDisplacementRunning_ForGrayCat;
                    break;
                case BaseHero.HeroType.DT:
                    _preparedDisplacementFromHero = stageDisplacementPrepared_ForDiaSword;
                    _runningDisplacementFromHero = stageDisplacementRunning_ForDiaSword;
                    break;
                case BaseHero.HeroType.TK:
                    _preparedDisplacementFromHero = stageDisplacementPrepared_ForFatChicken;
                    _runningDisplacementFromHero = stageDisplacementRunning_ForFatChicken;
                    break;
                case BaseHero.HeroType.PH:
                    _preparedDisplacementFromHero = stageDisplacementPrepared_ForFlowerPot;
                    _runningDisplacementFromHero = stageDisplacementRunning_ForFlowerPot;
                    break;
            }
        }

        public void setAttackReady()
        {
            this._weaponHolder.setReady();
        }

        public void setAttackHold()
        {
            this._weaponHolder.setHold();
        }

        public void addWeapon(Weapon weapon)
        {
            this._weaponHolder.addWeapon(weapon);
        }

        public void changeWeapon()
        {
            this._weaponHolder.change();
        }

        /// <summary>
        /// Only a successful weapon attack raises the trigger; attacks refused on hold, on cooldown
        /// or by an unusable weapon leave it untouched.
        /// </summary>
        public bool attack()
        {
            bool ret = this._weaponHolder.attack();
            if (ret)
            {
                AttackTrigger = true;
            }

            return ret;
        }

        public float getAttackReach()
        {
            return this._weaponHolder.getCurrentReach();
        }

        public bool IsLeft { get; private set; }
        /// <summary>
        /// The getter clears the flag, so it returns true at most once per raised trigger; read it
        /// once per step.
        /// </summary>
        public bool AttackTrigger {
            get
            {
                if (this._attackTrigger)
                {
                    this._attackTrigger = false;
                    return true;
                }

                return false;
            }
            set
            {
                this._attackTrigger = value;
            }
        }

        public override void release()
        {
        }

        /// <summary>
        /// 로직
        /// </summary>
        /// <param name="seq"></param>
        public override void update(uint seq)
        {
            // The previous position is kept so the village facing check can compare the old and
            // new x.
            float x = this.Transform.position.x;
            float y = this.Transform.position.y;

            Hero hero = _platform.Hero;
            Vector2 heroPos = hero.Transform.position;

            //	리셋
            if (seq == 1u)
            {
                // On sequence 1 the pet jumps straight to its offset instead of gliding from where
                // it was.
                resetPos();
                return;
            }

            // setup displaycement
            setupDisplacement();

            //  서서히 이동
            float dampTime = normalDampTime;
            // Prepared needs a ready holder and a usable weapon that reports IsPrepared.
            if (this._weaponHolder.isPrepared())
            {
                dampTime = preparedDampTime;
            }
            // Each axis eases separately toward the hero position plus the offset, with no speed
            // cap and the fixed step as delta time.
            float x2 = Mathf.SmoothDamp(x, heroPos.x + _displacementFromHero.x, ref _vel.x, dampTime, Mathf.Infinity, Common.fixedDeltaTime);
            float y2 = Mathf.SmoothDamp(y, heroPos.y + _displacementFromHero.y, ref _vel.y, dampTime, Mathf.Infinity, Common.fixedDeltaTime);

            // 살짝 위아래 움직임
            if (_isVillage || !this._weaponHolder.isPrepared())
            {
                // A bob of amplitude 0.015 driven by the sequence; it is skipped on a stage while
                // prepared, so the pet holds still at its attack position.
                y2 += misc.Math.Sin((int)seq * 4) * 0.015f;
            }

            //  반영
            setPosX(x2);
            setPosY(y2);

            //  방향 전환
            if (_isVillage)
            {
                // Threshold of 1.1 divided by discreteRatio: facing flips only when one step moves
                // the pet further than that, so small drifts do not make it flicker.
                float th = 1f / Common.discreteRatio + 0.1f / Common.discreteRatio;
                if (x2 > x + th)
                {
                    this.IsLeft = false;
                }
                else if (x > x2 + th)
                {
                    this.IsLeft = true;
                }
            }

            //  웨폰 업데이트
            _weaponHolder.update(seq);
        }

        /// <summary>
        /// Places the pet exactly at its current offset and leaves the SmoothDamp velocity as it
        /// is.
        /// </summary>
        public void resetPos()
        {
            Hero hero = _platform.Hero;
            Vector2 heroPos = hero.Transform.position;
            setPosX(heroPos.x + _displacementFromHero.x);
            setPosY(heroPos.y + _displacementFromHero.y);
        }

        /// <summary>
        /// DisplaycementFromHero 설정
        /// </summary>
        private void setupDisplacement()
        {
            if (_isVillage)
            {
                // Only walking changes the village offset; any other act state keeps the last
                // offset, so the pet stays on its side.
                if (_platform.Hero.CurrentActState == BaseHero.ActState.WALK_LEFT)
                {
                    _displacementFromHero = villageDisplacementLeft;
                }
                else if (_platform.Hero.CurrentActState == BaseHero.ActState.WALK_RIGHT)
                {
                    _displacementFromHero = villageDisplacementRight;
                }
            }
            else if (_weaponHolder.isPrepared())
            {
                _displacementFromHero = _preparedDisplacementFromHero;
            }
            else if (_platform.Hero.isRunningState())
            {
                _displacementFromHero = _runningDisplacementFromHero;
            }
            else
            {
                _displacementFromHero = stageDisplacementWaiting;
            }
        }
    }
}
