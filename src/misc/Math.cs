/*
 * Precomputed sine and cosine tables sampled every logic.Common.fixedDeltaTime radians, so an
 * argument i stands for i times that step. build must run once, after fixedDeltaTime is set and
 * before Sin, Cos or Count are used. Until then _count is zero and Sin or Cos divide by zero.
 */
namespace misc
{
    using System;
    using UnityEngine;

    public static class Math
    {
        private static float[] _sin;
        private static float[] _cos;
        private static int _count;
        /// <summary>
        /// Convert.ToUInt32 with base 2 parses the binary text, so each mask holds the value its
        /// name spells.
        /// </summary>
        public static readonly uint bin_11111111 = Convert.ToUInt32("11111111", 2);
        public static readonly uint bin_01111111 = Convert.ToUInt32("01111111", 2);
        public static readonly uint bin_00111111 = Convert.ToUInt32("00111111", 2);
        public static readonly uint bin_00011111 = Convert.ToUInt32("00011111", 2);
        public static readonly uint bin_00001000 = Convert.ToUInt32("00001000", 2);
        public static readonly uint bin_00000100 = Convert.ToUInt32("00000100", 2);
        public static readonly uint bin_00000010 = Convert.ToUInt32("00000010", 2);
        public static readonly uint bin_00000001 = Convert.ToUInt32("00000001", 2);

        public static void build()
        {
            // The entry count covers one turn of 2π; with a step of 0.02 this truncates 314.16 to
            // 314 entries.
            _count = (int) (6.2831855f / logic.Common.fixedDeltaTime);
            _sin = new float[_count];
            _cos = new float[_count];
            for (int i = 0; i < _count; i++)
            {
                _sin[i] = Mathf.Sin(logic.Common.fixedDeltaTime * i);
                _cos[i] = Mathf.Cos(logic.Common.fixedDeltaTime * i);
            }
        }

        public static float Sin(int radianSeq)
        {
            // The index wraps modulo the table size, so 400 with 314 entries reads entry 86. A
            // negative argument leaves a negative remainder and an invalid index, so callers must
            // pass non-negative steps.
            int index = radianSeq % _count;
            return _sin[index];
        }

        public static float Cos(int radianSeq)
        {
            int index = radianSeq % _count;
            return _cos[index];
        }

        public static int Count
        {
            get
            {
                return _count;
            }
        }
    }
}
