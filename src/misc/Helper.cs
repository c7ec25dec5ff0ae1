/*
 * Small static helpers for input, colour, time and hero names, each standing alone with no shared
 * state. The time helpers count from the DateTime epoch (year 1), not the Unix epoch.
 * GetUtcSecFromUnixTimestamp converts Unix seconds onto that same scale, so its result can be
 * compared directly with GetUtcSec.
 */
namespace misc
{
    using System;
    using UnityEngine;

    public static class Helper
    {
        /// <summary>
        /// Returns true when any touch began this frame. Only on devices without touch support does
        /// a left mouse press this frame count instead, so editor and desktop runs still react.
        /// </summary>
        public static bool IsTouchedInThisFrame()
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    Touch touch = Input.touches[i];
                    if (touch.phase == TouchPhase.Began)
                    {
                        return true;
                    }
                }
            }
            if (!Input.touchSupported && Input.GetMouseButtonDown(0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts six hex digits, optionally after a "#" and then a "0x" prefix; for example
        /// "#FF8000" gives (255,128,0,255). Alpha is always opaque, any other length throws, and a
        /// non-hex digit makes byte.Parse throw a FormatException.
        /// </summary>
        public static Color32 ParseHexColor(string hexstring)
        {
            if (hexstring.StartsWith("#"))
            {
                hexstring = hexstring.Substring(1);
            }
            if (hexstring.StartsWith("0x"))
            {
                hexstring = hexstring.Substring(2);
            }
            if (hexstring.Length != 6)
            {
                throw new Exception(string.Format("{0} is not a valid color string.", hexstring));
            }
            byte r = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 0xff);
        }

        public static uint Color32ToUInt(Color32 color)
        {
            // Packs the channels as ARGB with alpha in the top byte, so (r 0x12, g 0x34, b 0x56, a
            // 0xFF) becomes 0xFF123456. The shifts run on int, and the cast keeps the bit pattern
            // even when alpha sets the sign bit.
            return (uint) ((((color.a << 24) | (color.r << 16)) | (color.g << 8)) | color.b);
        }

        /// <summary>
        /// The input is treated as hundredths of a second: 12345 gives 123 seconds and 2 minutes,
        /// formatted as "2:03:45". Minutes wrap at 60.
        /// </summary>
        public static string GetTimerTime(int mstime)
        {
            int totalSeconds = mstime / 100;
            int totalMinutes = totalSeconds / 60;
            return string.Format("{0:D1}:{1:D2}:{2:D2}", totalMinutes % 60, totalSeconds % 60, mstime % 100);
        }

        public static long GetUtcMSec()
        {
            // DateTime ticks are 100 ns, so dividing by 10,000 gives milliseconds since year 1
            // rather than since the Unix epoch.
            return (DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
        }

        public static long GetUtcSec()
        {
            // Dividing by ten million ticks gives whole seconds since year 1.
            return (DateTime.UtcNow.Ticks / 0x989680L);
        }

        public static long GetUtcSecFromUnixTimestamp(long unixTimestamp)
        {
            // Starts from the Unix epoch, adds the Unix seconds as ticks and divides back to
            // seconds since year 1, so an input of 0 returns the epoch's own second count.
            DateTime time = new DateTime(0x7b2, 1, 1);
            long num = unixTimestamp * 0x989680L;
            return (new DateTime(time.Ticks + num).Ticks / 0x989680L);
        }

        public static string GetUtcDateTime()
        {
            // The text format follows the current culture.
            return DateTime.UtcNow.ToString();
        }

        public static string GetHeroName(logic.BaseHero.HeroType type)
        {
            string name;
            switch (type)
            {
                case logic.BaseHero.HeroType.SG:
                {
                    name = "SG";
                    break;
                }
                case logic.BaseHero.HeroType.TK:
                {
                    name = "TK";
                    break;
                }
                case logic.BaseHero.HeroType.PH:
                {
                    name = "PH";
                    break;
                }
                case logic.BaseHero.HeroType.DT:
                // Any hero type not matched above, including values outside the enum, falls back
                // to "DT".
                default:
                {
                    name = "DT";
                    break;
                }
            }
            return name;
        }
    }
}
