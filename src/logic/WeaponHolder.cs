/*
 * Keeps a pet's weapons in order, with one current index and a ready flag set from outside. attack
 * and isPrepared use the current weapon only when the holder is ready and the weapon is usable,
 * while getCurrentReach ignores the flag. update runs the current weapon regardless of either
 * condition, and change moves on to the next usable weapon, wrapping around.
 */
using System.Collections.Generic;
using UnityEngine;

namespace logic
{
    class WeaponHolder
    {
        List<Weapon> _weapons = new List<Weapon>();
        int _currentIdx;
        bool _isReady;

        public WeaponHolder(Platform platform)
        {
        }

        public void addWeapon(Weapon weapon)
        {
            _weapons.Add(weapon);
        }

        /// <summary>
        /// 웨폰 교체
        /// </summary>
        public void change()
        {
            // Example: with three weapons at index 2, the search checks 0 and then 1, and if
            // neither is usable it stops back at 2. An empty list leaves the index at zero without
            // entering the loop.
            int idx = _currentIdx + 1;
            if (idx >= _weapons.Count)
            {
                idx = 0;
            }
            for (; idx != _currentIdx; idx = (idx + 1) % _weapons.Count)
            {
                Weapon weapon = _weapons[idx];
                if (weapon.IsUsable)
                {
                    break;
                }
            }

            _currentIdx = idx;
        }

        /// <summary>
        /// 웨폰 업데이트
        /// </summary>
        /// <param name="seq"></param>
        public void update(uint seq)
        {
            // Runs even when the holder is on hold or the weapon is unusable, so a sword keeps
            // scanning and updating IsPrepared.
            if (_weapons.Count <= _currentIdx)
            {
                return;
            }

            Weapon current = _weapons[_currentIdx];
            current.update(seq);
        }

        /// <summary>
        /// 웨폰 공격 준비 완료
        /// </summary>
        public void setReady()
        {
            _isReady = true;
        }

        /// <summary>
        /// 웨폰 공격 준비 실패
        /// </summary>
        public void setHold()
        {
            _isReady = false;
        }

        /// <summary>
        /// 공격
        /// </summary>
        /// <returns></returns>
        public bool attack()
        {
            Weapon current = getCurrentReadyWeapon();
            if (current == null)
            {
                return false;
            }

            return current.attack();
        }

        /// <summary>
        /// Reach is 0 when there is no usable current weapon.
        /// </summary>
        public float getCurrentReach()
        {
            Weapon current = getCurrentUsableWeapon();
            if (current == null) return 0;

            return current.Reach;
        }

        public bool isPrepared()
        {
            Weapon current = getCurrentReadyWeapon();
            if (current == null)
            {
                return false;
            }

            return current.IsPrepared;
        }

        /// <summary>
        /// Returns null while on hold; otherwise it returns the usable current weapon, or null.
        /// </summary>
        private Weapon getCurrentReadyWeapon()
        {
            if (!_isReady)
            {
                return null;
            }
            return getCurrentUsableWeapon();
        }

        private Weapon getCurrentUsableWeapon()
        {
            if (_weapons.Count <= _currentIdx)
            {
                return null;
            }

            Weapon current = _weapons[_currentIdx];
            if (!current.IsUsable)
            {
                return null;
            }

            return current;
        }
    }
}
