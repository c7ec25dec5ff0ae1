/*
 * A melee weapon that tests monsters around a fixed sword point in front of the hero. Between
 * strikes, update scans for vulnerable monsters: one within 1.1 times the reach marks the sword
 * prepared, and one within the reach makes the pet attack. That call passes through the pet and
 * its holder into this class's attack. attack opens a strike window of attackLogicFrameCount steps
 * plus a cooldown, and during the window every step applies hits tagged with the same attack id. A
 * landed hit clears the cooldown, spawns an effect and costs one durability, and the sword becomes
 * unusable at zero unless durability is set infinite.
 */
using phys;
using UnityEngine;
using System.Collections.Generic;

namespace logic
{
    public class Sword : Weapon
    {
        int _durability;
        int _power;
        float _failCoolTime;
        uint _seqAttackEnd;
        uint _seqCoolingTimeEnd;
        int _currentAttackID;

        public Sword(Stage stage) : base(stage)
        {
        }

        /// <summary>
        /// Until this runs, IsUsable keeps its default of false and the holder skips the sword; it
        /// also zeroes the timers and the attack id.
        /// </summary>
        public void setup(int durability, float reach, int power, float failCoolTime)
        {
            this._durability = durability;
            this.Reach = reach;
            if (Settings.infinitePower)
            {
                this._power = int.MaxValue;
            }
            else
            {
                this._power = power;
            }
            this._failCoolTime = failCoolTime;
            this.IsUsable = true; // default
            this._seqAttackEnd = 0;
            this._seqCoolingTimeEnd = 0;
            this._currentAttackID = 0;
        }

        public override void update(uint seq)
        {
            //  마무리
            if (seq < _seqAttackEnd)
            {
                // Inside the strike window every step re-checks hits, so monsters that move into
                // range later in the window are still struck.
                checkHitMonsters();
            }
            else
            {
                // 레이비 공격
                attackAutoCheck();
            }

            //  쿨타임
            if (_seqCoolingTimeEnd > 0 && seq > _seqCoolingTimeEnd)
            {
                _seqCoolingTimeEnd = 0;
            }
        }

        public override bool attack()
        {
            // 비활성 상태
            if (!this.IsUsable)
            {
                return false;
            }

            // 쿨타임
            if (_seqCoolingTimeEnd > _stage.CurrentState.Sequence)
            {
                // A cooldown still running refuses the strike; a hit earlier clears it, so only a
                // strike that missed waits out failCoolTime.
                return false;
            }

            // 시작
            this._seqAttackEnd = this._stage.CurrentState.Sequence + Common.attackLogicFrameCount;
            // Example: a failCoolTime of 0.5 seconds with a 0.02 second step gives 25 steps of
            // cooldown, counted from the start of the strike.
            this._seqCoolingTimeEnd = this._stage.CurrentState.Sequence + (uint)(_failCoolTime / Common.fixedDeltaTime);
            // The id rises with each strike and goes to gotHit with every hit of that strike, so
            // all steps of one window share it.
            _currentAttackID++;

            // Hits are checked at once on the starting step, not only on the steps that follow.
            checkHitMonsters();

            return true;
        }

        void attackAutoCheck()
        {
            Hero hero = _stage.Hero;
            Pet pet = _stage.Pet;
            uint heroUnitPos = (uint)hero.CurrentUnitPos;
            // Scans every body in the entity group, skipping anything that is not a vulnerable
            // monster.
            Dictionary<uint, Body>.Enumerator en = _stage.getGroup(GID.entity).Bodies.GetEnumerator();
            bool prepared = false;
            bool attack = false;
            while (en.MoveNext())
            {
                Body body = en.Current.Value;
                if (!typeof(Monster).IsAssignableFrom(body.GetType()))
                {
                    continue;
                }

                // 몬스터 공격 유무
                Monster monster = (Monster)body;
                if(!monster.isVulnerable())
                {
                    continue;
                }

                // 유닛포스 체크
                uint monsterUnitPos = (uint)monster.CurrentUnitPos;
                // Ground monsters must be from the hero's unit position up to three ahead, so a
                // hero at 5 accepts 5 to 8; flying monsters skip this lane check.
                if (!typeof(FlyingMonster).IsAssignableFrom(body.GetType()))
                {
                    if (heroUnitPos > monsterUnitPos || heroUnitPos + 3 < monsterUnitPos)
                    {
                        continue;
                    }
                }

                // 위치 체크
                Vector3 swordPos = hero.Transform.position + Common.swordLocalPos;

                // y-축 체크
                if(monster.Transform.position.y > swordPos.y + 0.5f) continue;
                if(monster.Transform.position.y < swordPos.y - 0.5f) continue;

                // Distance is measured in 2D around the sword point, after a vertical band of 0.5
                // either way.
                float distance = Vector2.Distance((Vector2)monster.Transform.position, (Vector2)swordPos);

                // Example: with reach 2, a distance below 2.2 marks the sword prepared and one
                // below 2.0 attacks; the scan stops at the first monster close enough to attack.
                if (distance < this.Reach * 1.1f)
                {
                    prepared = true;
                }

                // attack
                if (distance < this.Reach * 1f)
                {
                    prepared = true;
                    attack = true;
                    break;
                }
            }

            // Recomputed on every scan outside a strike window; during a window it keeps its last
            // value.
            this.IsPrepared = prepared;
            if (attack)
            {
                // This reaches the sword's attack only when the holder is ready, and the cooldown
                // may still refuse it.
                pet.attack();
            }
        }

        void checkHitMonsters()
        {
            Hero hero = _stage.Hero;
            uint heroUnitPos = (uint)hero.CurrentUnitPos;
            Dictionary<uint, Body>.Enumerator en = _stage.getGroup(GID.entity).Bodies.GetEnumerator();
            bool hit = false;
            Vector3 result = Vector3.zero;
            while (en.MoveNext())
            {
                Body body = en.Current.Value;
                if (!typeof(Monster).IsAssignableFrom(body.GetType()))
                {
                    continue;
                }

                // 몬스터 공격 유무
                Monster monster = (Monster)body;
                if (!monster.isVulnerable())
                {
                    continue;
                }

                // hit 유닛포스 체크
                uint monsterUnitPos = (uint)monster.CurrentUnitPos;
                // Hit checks apply the lane rule to flying monsters too and use a wider vertical
                // band of 0.6.
                if (heroUnitPos > monsterUnitPos || heroUnitPos + 3 < monsterUnitPos)
                {
                    continue;
                }

                // 위치 체크
                Vector3 swordPos = hero.Transform.position + Common.swordLocalPos;

                // y - 축 체크
                if(monster.Transform.position.y > swordPos.y + 0.6f) continue;
                if(monster.Transform.position.y < swordPos.y - 0.6f) continue;

                // 거리 체크
                float distance = Vector2.Distance((Vector2)monster.Transform.position, (Vector2)swordPos);
                // Every monster within reach in this scan gets gotHit; the effect position uses
                // the last one hit.
                if (distance < Reach && monster.gotHit(_power, _currentAttackID))
                {
                    hit = true;
                    result = monster.Transform.position;
                    _seqCoolingTimeEnd = 0;
                }
            }

            if (hit)
            {
                Vector3 swordEffectPos = _stage.Hero.Transform.position + Common.swordLocalPos + new Vector3(Reach, 0f, 0f);
                // The effect x is the hit monster's x, clamped between the sword point and one
                // reach ahead of it; with the sword point at 1, reach 2 and a monster at 4, it
                // lands at 3.
                swordEffectPos.x = Mathf.Clamp(result.x, swordEffectPos.x - Reach, swordEffectPos.x);
                _stage.EffectManager.addEffect("SwordHitEffect", swordEffectPos);

                // One durability is lost per scan that hit anything, however many monsters it hit.
                _durability--;
                if (_durability <= 0 && !Settings.infiniteDurability)
                {
                    IsUsable = false;
                }
            }
        }
    }
}
