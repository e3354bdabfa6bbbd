/*
 * Static helpers used across the game: number and time formatting, weighted and plain random
 * picks, timers built on GameTimer, logging through Debug.logger, reflection-based field copying
 * and colour conversion. Each method stands alone and keeps no state between calls. The extension
 * methods on int and IEnumerable are called as number.ZeroPadding(3) or list.Shuffle().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Jalriren.Core;
using Jalriren.LocalDebug;
using Jalriren.VO;


namespace Jalriren.Util {
    public static class Utils
    {
        private static Jalriren.LocalDebug.Logger logger;

        /// <summary>
        /// Prepends zeros until the text reaches size characters, e.g. 7 with size 3 gives "007";
        /// longer numbers come back unchanged.
        /// </summary>
        public static string ZeroPadding(this int number, uint size)
        {
            var str = number.ToString("D");
            for (; str.Length < size; str = "0" + str) { }
            return str;
        }

        /// <summary>
        /// The arguments may come in either order, and the smaller one becomes the floor. Example
        /// (3, 1): nMax 3, nMin 1, and a value of 0.5 gives floor(0.5 * 3) + 1 = 2.
        /// </summary>
        public static int RandomInt(int nInt1, int nInt2)
        {
            var nMax = nInt1 <= nInt2 ? nInt2 : nInt1;
            var nMin = nInt1 >= nInt2 ? nInt2 : nInt1;

            var num = (int)(Math.Floor(UnityEngine.Random.value * (nMax - nMin + 1)) + nMin);
            return num;
        }

        /// <summary>
        /// Keys are integer strings and values are their weights. Example {"1":2, "2":3}: the total
        /// is 5, and a roll of 3 passes key 1 (3 - 2 = 1) and stops at key 2 (1 - 3 &lt; 0),
        /// returning 2. An empty dictionary falls through to -1.
        /// </summary>
        public static int RandomPick(Dictionary<string, int> dict) {
            var probTotal = dict.Values.Sum();
            var aRandVal = UnityEngine.Random.Range(0, probTotal);
            foreach (var aKvp in dict) {
                if ((aRandVal -= aKvp.Value) < 0) {
                    return int.Parse(aKvp.Key);
                }
            }
            return -1;
        }

        /// <summary>
        /// A lazy Fisher–Yates shuffle: each step yields a random pick from the unvisited tail and
        /// moves the current element into the freed spot, so no element repeats. The source is
        /// copied when enumeration begins, and each enumeration gives a new order.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            var buffer = source.ToList();
            for (int i = 0; i < buffer.Count; i++)
            {
                int j = UnityEngine.Random.Range(i, buffer.Count);
                yield return buffer[j];
                buffer[j] = buffer[i];
            }
        }

        /// <summary>
        /// Calls the callback once after the given seconds; the returned GameTimer can cancel it or
        /// fire it early.
        /// </summary>
        public static GameTimer OneShotTimer(float seconds, Action callback)
        {
            return new GameTimer(seconds, callback, false);
        }

        public static GameTimer PeriodicTimer(float seconds, Action callback)
        {
            return new GameTimer(seconds, callback, true);
        }

        /// <summary>
        /// Milliseconds since the game started, taken from Time.time and truncated toward zero.
        /// </summary>
        public static int GetTimer()
        {
            return (int)(Time.time * 1000);
        }

        public enum LogLevel { INFO, WARN, ERROR }
        /// <summary>
        /// Maps the level to Debug.logger's Log, LogWarning or LogError, tagging warnings and
        /// errors with a fixed label.
        /// </summary>
        public static void Log(object msg, LogLevel level = LogLevel.INFO, bool doNotShowOnPanel = false)
        {
            switch (level)
            {
            case LogLevel.INFO:
                Debug.logger.Log(msg);
                break;
            case LogLevel.WARN:
                Debug.logger.LogWarning("Warning", msg);
                break;
            case LogLevel.ERROR:
                Debug.logger.LogError("Error", msg);
                break;
            }
        }

        public static void LogWarning(object msg, bool doNotShowOnPanel = false)
        {
            Log(msg, LogLevel.WARN, doNotShowOnPanel);
        }

        public static void LogError(object msg, bool doNotShowOnPanel = false)
        {
            Log(msg, LogLevel.ERROR, doNotShowOnPanel);
        }

        /// <summary>
        /// For each name, reads a public instance field of src, or a public property when no such
        /// field exists, and writes the value to the public field of the same name on dest. Each
        /// name passed must exist on both objects.
        /// </summary>
        public static void CopyField(object dest, object src, IEnumerable<string> attrs)
        {
            var destType = dest.GetType();
            var srcType  = src.GetType();

            const BindingFlags f = BindingFlags.Public | BindingFlags.Instance;

            foreach (var attr in attrs)
            {
                var destField = destType.GetField(attr, f);
                var srcField  = srcType.GetField(attr, f);
                var srcProp   = srcType.GetProperty(attr, f);

                if (srcField != null)
                {
                    destField.SetValue(dest, srcField.GetValue(src));
                }
                else
                {
                    destField.SetValue(dest, srcProp.GetValue(src, null));
                }
            }
        }

        /// <summary>
        /// Builds the string from the lowest digit upward, putting a comma before the 4th, 7th and
        /// later every-third digits. Example 1234567 builds "7", "67", "567", "4,567" and so on to
        /// "1,234,567". Zero is handled separately because the loop would not run.
        /// </summary>
        public static string ConvertIntegerToCommaString(this int number)
        {
            int keta = 0;
            string num_str = string.Empty;
            if (number == 0)
            {
                num_str = 0.ToString();
            }
            else
            {
                int num_100000000 = number;

                while (0 < num_100000000)
                {
                    if ((keta % 3) == 0 && keta != 0)
                    {
                        num_str = (num_100000000 % 10).ToString() + "," + num_str;
                    }
                    else
                    {
                        num_str = (num_100000000 % 10).ToString() + num_str;
                    }
                    keta++;
                    num_100000000 = (int)(num_100000000 / 10);
                }
            }
            return num_str;
        }

        /// <summary>
        /// Puts each character on its own line with no trailing newline, and draws long-vowel
        /// marks, hyphens and underscores as "|". For example, "AB-" becomes "A\nB\n|".
        /// </summary>
        public static string ConvertVerticalText(string label)
        {
            string varticalLabel = string.Empty;
            int currentCharNum = 1;
            label.ForEach(delegate(char a) {
                string str  = a.ToString();
                if (str == "ー" || str == "-" || str == "_" || str == "＿") {
                    str = "|";
                }

                if (currentCharNum != label.Length)
                {
                    varticalLabel = varticalLabel + str + "\n";
                }
                else
                {
                    varticalLabel += str;
                }
                currentCharNum++;
            });

            return varticalLabel;
        }

        /// <summary>
        /// With hour_min true, which is the default, the result is hours and minutes whatever sec
        /// is. Only hour_min false together with sec under 3600 switches to minutes and seconds.
        /// Example: 3725 s gives 1 hour and (3725 - 3600) / 60 = 2 minutes, so "01:02", or the
        /// labelled form when is_abbreviation is false.
        /// </summary>
        public static string ConvertSecToTimeString(float        sec,
                                                   bool         hour_min        = true,
                                                   bool         is_abbreviation = true)
        {
            string time = string.Empty;

            int hour   = 0;
            int min    = 0;
            string h = string.Empty;
            string m = string.Empty;

            if (sec >= 3600 || hour_min)
            {
                hour = (int)sec / 60 / 60;
                min  = ((int)sec - hour * 60 * 60) / 60;
                h    = "時間";
                m    = "分";
            }
            else
            {
                // In this branch hour holds whole minutes and min holds the leftover seconds, e.g.
                // 125 s gives "02:05".
                hour = (int)sec / 60;
                min  = (int)sec - hour * 60;
                h    = "分";
                m    = "秒";
            }

            var str_hour = hour.ToString("D2");
            var str_min  = min.ToString("D2");

            if (is_abbreviation)
            {
                time = str_hour + ":" + str_min;
            }
            else
            {
                time = str_hour + h + str_min + m;
            }

            return time;
        }

        /// <summary>
        /// Reads the value as 0xRRGGBBAA, shifting each byte down to the low end. For example,
        /// 0xFF8000FF gives r 255, g 128, b 0, a 255, so Color(1, about 0.502, 0, 1).
        /// </summary>
        public static Color ConvertHexToColor(uint color32)
        {
            uint r = color32 >> 24;
            uint g = (color32 << 8) >> 24;
            uint b = (color32 << 16) >> 24;
            uint a = (color32 << 24) >> 24;
            Color color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
            return color;
        }

        /// <summary>
        /// Expects "year/month/day hour:minute" split by a single space; anything after the minute
        /// is ignored and the seconds are set to 0. Compared with local DateTime.Now, a gap of a
        /// day or more reports days, otherwise whole hours, otherwise a fixed under-an-hour text.
        /// </summary>
        public static string DiffPastTime(string a_pastTime)
        {
            var splits = a_pastTime.Split(' ');
            var ymds   = splits[0].Split('/').Select(s => int.Parse(s)).ToArray();
            var hms    = splits[1].Split(':').Select(s => int.Parse(s)).ToArray();
            var past   = new DateTime(ymds[0], ymds[1], ymds[2], hms[0], hms[1], 0);
            var diff   = DateTime.Now.Subtract(past);

            if (diff.Days > 0)
            {
                return diff.Days + "日前";
            }
            else if (diff.Hours > 0)
            {
                return diff.Hours + "時間前";
            }
            else
            {
                return "1時間以内";
            }
        }

        /// <summary>
        /// Uses the same date format as DiffPastTime but counts forward: days, else hours with
        /// minutes, else minutes. It returns an empty string when under a minute remains, when the
        /// time has passed, or when the input is null or empty.
        /// </summary>
        public static string DiffFutureTime(string a_futureTime)
        {
            if (string.IsNullOrEmpty(a_futureTime))
            {
                return string.Empty;
            }

            var splits = a_futureTime.Split(' ');
            var ymds = splits[0].Split('/').Select(s => int.Parse(s)).ToArray();
            var hms = splits[1].Split(':').Select(s => int.Parse(s)).ToArray();
            var future = new DateTime(ymds[0], ymds[1], ymds[2], hms[0], hms[1], 0);
            var diff = future.Subtract(DateTime.Now);

            if (diff.Days > 0)
            {
                return "あと" +  diff.Days + "日";
            }
            else if (diff.Hours > 0)
            {
                return "あと" + diff.Hours +"時間"+ diff.Minutes+"分";
            }
            else if (diff.Minutes > 0)
            {
                return "あと" + diff.Minutes + "分";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
